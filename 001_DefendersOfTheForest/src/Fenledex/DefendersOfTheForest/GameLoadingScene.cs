/*
 * Startup scene that runs the one-time setup of resources, levels, sound and currency and keeps
 * the screen awake. Each frame it polls how far MainMenuScene has streamed and loads it once
 * progress reaches 1, showing a LOADING label meanwhile.
 */
using UnityEngine;
namespace Fenledex.DefendersOfTheForest{
	public class GameLoadingScene : MonoBehaviour{
	
		private GUISkin mySkin;
		private float progress;
		private string tilesSourcePath;
		private string tilesTargetPath;
		
		void Start () {	
			mySkin = ((GUISkin)Resources.Load("GUI/mySkin"));
			mySkin.customStyles[6].normal.textColor = Color.black; 
			mySkin = ((GUISkin)Resources.Load("GUI/mySkin"));
			ResourceManager.GeneralInit();
			LevelManager.Init();
			SoundPlayer.Init();		
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			CurrencyManager.Init();
		}
		void Update(){		
			progress = Application.GetStreamProgressForLevel ("MainMenuScene");
			//Load level when everything is ready
			if(progress == 1.0f){
				Application.LoadLevel ("MainMenuScene");
			}
		}
		void OnGUI(){
			GUI.skin = mySkin;
			GUI.Label(Tools.GetUIRect(75,90,20,10),"LOADING...",mySkin.customStyles[17]);
				}
	}
}
