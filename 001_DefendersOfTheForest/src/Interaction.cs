using UnityEngine;

/// <summary>
/// Input events for zoom, pan, rotate and click phases; all share one handler signature.
/// </summary>
public interface IInteraction
{	
	event InteractionEventHandler Zoom;
	event InteractionEventHandler Pan;
	event InteractionEventHandler Rotate;
	event InteractionEventHandler Click;
	event InteractionEventHandler ClickDown;
	event InteractionEventHandler ClickUp;
	event InteractionEventHandler ClickMove;
};

public delegate void InteractionEventHandler(Interaction sender, InteractionEventArgs e);
