/*
 * Intro scene: Start sets up Interaction and the saved settings. After 2 seconds the logo starts
 * shaking, and after 2 more seconds GameLoadingScene loads; holding Space loads it at once. Music
 * starts 1 second late, and only when it is enabled.
 */
using System;
using UnityEngine;
namespace Fenledex.DefendersOfTheForest{
	public class IntroController : MonoBehaviour
	{
		private GameObject logo;
		private bool closingCurtains;
		private Vector3 logoEndPosition;
		
		private AudioSource music;
		
		void Start () {	
			Interaction.Init();
			HedeSettings.Init();
			
			logo = GameObject.Find("Logo");
			
			Invoke("CloseCurtains",2f);
			
			if(HedeSettings.Music == true){
				music =  GameObject.Find("Music").GetComponent<AudioSource>();
				music.PlayDelayed(1);
			}
			
		}
		
		void Update(){
			if(Input.GetKey(KeyCode.Space)){
				LoadNextScene();
			}
			if(closingCurtains){
				Vector3 randPos;
				float randRot;
				
				randPos = new Vector3(UnityEngine.Random.Range(-1f,1f),0,UnityEngine.Random.Range(-1f,1f));
				// The int overload excludes the upper bound, so each frame turns the logo by -15
				// to 14 degrees.
				randRot = UnityEngine.Random.Range(-15,15);
				
				logo.transform.position = logo.transform.position+randPos;
				logo.transform.Rotate(Vector3.up,randRot);
			}
		}
		
		private void CloseCurtains(){
			closingCurtains = true;				
			Invoke("LoadNextScene",2.0f);
			
		}
		
		private void LoadNextScene(){
			Application.LoadLevel("GameLoadingScene");
		}
		
	}
}
