/*
 * Component whose Start and Update methods are empty.
 */
using UnityEngine;
using System.Collections; public class WorldGround : MonoBehaviour {
	
	private void Start () {
		
	}	
	
	private void Update () {
		
	}
}
