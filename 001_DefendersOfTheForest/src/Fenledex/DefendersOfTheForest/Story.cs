/*
 * A placeholder story screen with a title label and a Back button that loads MainMenuScene.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest {
	public class Story : MonoBehaviour {
		
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		
		void OnGUI() {
			GUI.Label(new Rect(5, 5, 100, 50), "Story");
			
			if (GUI.Button(new Rect(Screen.width / 10 - 50, Screen.height - 100, 100, 80) , "Back")) {
				Application.LoadLevel("MainMenuScene");
			}
		}
	}
}
