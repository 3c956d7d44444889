/*
 * Floating "+N HOPE" label that rises 0.1 units per frame in blue. After three seconds it adds its
 * hope value to the GameController on the object named Game, then destroys itself.
 */
using UnityEngine;
namespace Fenledex.DefendersOfTheForest{
	public class hopeDenemeController : MonoBehaviour {
		Vector3 guiPos ;
		private GUISkin mySkin ;
		public int amount;
		public Font nFont;
		GUIStyle style ;
		Color orgColor ;
		int hope ;
		// Use this for initialization
		void Start () {
			mySkin = Resources.Load("GUI/mySkin") as GUISkin;
			style = mySkin.customStyles [2];
			orgColor = style.normal.textColor;
			style.normal.textColor = Color.blue;
			mySkin.font = nFont;
			mySkin.label.fontSize=20 ;
			this.Invoke("DestroyMe", 3);
		}
		
		// Update is called once per frame
		void Update () {
			guiPos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 20);
			Vector3 tempPos = transform.position;
			tempPos.y += 0.1f;
			transform.position = tempPos ;
		}
		
		public void SetHope(int amount)
		{
			hope = amount;
		}
		void OnGUI(){
			GUI.skin = mySkin ;
			style.normal.textColor = Color.blue;
			// GUI y runs top-down while WorldToScreenPoint runs bottom-up, so y is flipped, then
			// shifted down by Screen.height/20, which is integer division: 1080 gives 54.
			GUI.Label (new Rect (guiPos.x, Screen.height - guiPos.y+Screen.height/20,100,40),
			           "+" + amount.ToString() + " HOPE", style);
			// The style belongs to the loaded skin, so its original color is restored after
			// drawing.
			style.normal.textColor = orgColor;
		}
		void DestroyMe(){
			GameObject.Find("Game").GetComponent<GameController>().Hope += hope;
			Destroy (gameObject);
		}
	}
}
