/*
 * A floating hope pickup: each frame it rises 0.10 world units, and 1.5 seconds after Start it
 * adds its stored amount to the GameController on the Game object and destroys itself.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest{
	public class HopeController : MonoBehaviour
	{
		private int hope;
		
		void Start(){
			Invoke("DestroyMe",1.5f);
		}
		
		
		void Update(){
			Vector3 tempPos = transform.position;
			tempPos.y += 0.10f;
			transform.position = tempPos;
		}
		
		/// <summary>
		/// Must be called before the 1.5-second timer runs DestroyMe, or the amount added is 0.
		/// </summary>
		public void SetHope(int amount){
			hope = amount;
		}
		
		private void DestroyMe(){
			
			GameObject.Find("Game").GetComponent<GameController>().Hope +=  hope;
			Destroy(gameObject);
			
		}
		
		private void GoToBar(){
			Rect r = GameObject.Find("GUI").GetComponent<GUIController>().HopeArea;
			Vector3 dest = Camera.main.ScreenToWorldPoint(new Vector3(r.x - 1000,r.y-100,0));
			transform.position = Vector3.MoveTowards(transform.position, dest, Time.deltaTime * 10);
			if(transform.position == dest){
				GameObject.Find("Game").GetComponent<GameController>().Hope += hope;
				Destroy(gameObject);
			}
		}
	}
}
