/*
 * Turns raw input into zoom, pan, rotate and click events. Init picks a mobile controller on
 * iPhone or Android and a desktop one elsewhere, storing it in the static Current, which stays
 * null until Init runs. Subclasses implement Check, and the protected Do methods let them raise
 * the events.
 */
using UnityEngine;

public interface IInteraction {

	event InteractionEventHandler Zoom;
	event InteractionEventHandler Pan;
	event InteractionEventHandler Rotate;
	event InteractionEventHandler Click;
	event InteractionEventHandler ClickDown;
	event InteractionEventHandler ClickUp;
	event InteractionEventHandler ClickMove;
	bool IsDown { get; }

	void Check();

}


public abstract class Interaction : IInteraction {

	public static Interaction Current;

	public static void Init() {
		if((Application.platform == RuntimePlatform.IPhonePlayer) ||
			(Application.platform == RuntimePlatform.Android)) {
			Current = new MobileInteractionController();
		}
		else {
			Current = new DesktopInteractionController();
		}	
	}

	public event InteractionEventHandler Zoom;
	public event InteractionEventHandler Pan;
	public event InteractionEventHandler Rotate;
	public event InteractionEventHandler Click;
	public event InteractionEventHandler ClickDown;
	public event InteractionEventHandler ClickUp;
	public event InteractionEventHandler ClickMove;

	/// <summary>
	/// Only this class and its subclasses can write it; outside code reads it through IsDown.
	/// </summary>
	protected bool isDown;

	public abstract void Check();

	/// <summary>
	/// Each Do method raises its event only when a handler is attached, so firing with no
	/// subscribers does nothing.
	/// </summary>
	protected void DoZoom(InteractionEventArgs e) {
		if(Zoom != null) {
			Zoom(this, e);
		}
	}	

	protected void DoPan(InteractionEventArgs e) {
		if(Pan != null) {
			Pan(this, e);
		}
	}	

	protected void DoRotate(InteractionEventArgs e) {
		if(Rotate != null) {
			Rotate(this, e);
		}
	}

	protected void DoClick(InteractionEventArgs e) {
		if(Click != null) {
			Click(this, e);
		}
	}

	protected void DoClickDown(InteractionEventArgs e) {
		if(ClickDown != null) {
			ClickDown(this, e);
		}
	}

	protected void DoClickUp(InteractionEventArgs e) {
		if(ClickUp != null) {
			ClickUp(this, e);
		}
	}

	protected void DoClickMove(InteractionEventArgs e) {
		if(ClickMove != null) {
			ClickMove(this, e);
		}
	}



	public bool IsDown {
		get {
			return this.isDown;
		}
	}


}
