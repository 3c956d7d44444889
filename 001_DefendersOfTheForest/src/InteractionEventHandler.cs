/*
 * Event signature and payload for Interaction events. The payload carries a vector, a number or
 * both, and each constructor sets any part it is not given to zero.
 */
using UnityEngine;

public delegate void InteractionEventHandler(Interaction sender, InteractionEventArgs e);

public class InteractionEventArgs : System.EventArgs {

	public Vector3 Direction;
	public float Value;


	public InteractionEventArgs(Vector3 sDir) {
		this.Direction = sDir;
		this.Value = 0;
	}

	public InteractionEventArgs(float sValue) {
		this.Direction = Vector3.zero;
		this.Value = sValue;
	}

	public InteractionEventArgs(Vector3 sDir, float sValue) {
		this.Direction = sDir;
		this.Value = sValue;
	}

}
