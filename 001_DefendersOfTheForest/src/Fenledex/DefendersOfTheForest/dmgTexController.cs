/*
 * Shows a floating red damage number that rises each frame and destroys itself after one second.
 * The GUI skin is a shared resource, so the style's colour is saved at Start and restored after
 * each draw.
 */
using UnityEngine;
using System.Collections; namespace Fenledex.DefendersOfTheForest
{
	public class dmgTexController : MonoBehaviour
	{
		GUISkin mySkin;
		Vector3 guiPos;
		public int amount;
		
		
		GUIStyle style;
		
		
		public Font nFont;
		Color orgColor;
		
		void Start ()
		{
			mySkin = Resources.Load("GUI/mySkin") as GUISkin;
			style = mySkin.customStyles[2];
			orgColor = style.normal.textColor;
			Invoke ("DestroyMe",  1f);
			style.normal.textColor = Color.red;
			mySkin.font = nFont;
			mySkin.label.fontSize =  15;
			
		}
		void Update () {
			// The label is anchored 15 units above the object. It rises 0.1 units per frame, so
			// its speed depends on frame rate.
			guiPos = Camera.main.WorldToScreenPoint (new Vector3 (transform.position.x, transform.position.y + 15, transform.position.z));
			
			Vector3 tp = transform.position;
			tp.y += 0.1f;
			transform.position = tp;
		}
		
		
		void OnGUI()
		{		
			GUI.skin = mySkin;
			style.normal.textColor = Color.red;
			// The amount is shown prefixed with a minus sign.
			GUI.Label(new Rect(guiPos.x, Screen.height-guiPos.y+Screen.height/20,100, 40), "-" + this.amount, style);
			style.normal.textColor = orgColor;
		}
		
		void DestroyMe()
		{
			Destroy(gameObject);
		}
	}
}
