/*
 * Loading screen for GameScene: it shows one random tip picture with its matching text, dims the
 * scene light, and shows or hides the AdMob banner by whether ads were removed. Each frame it
 * polls the streaming progress of GameScene, and once that reaches 1 it replaces LOADING with a
 * Start button that loads the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Fenledex.DefendersOfTheForest{
	public class LevelLoadingScene : MonoBehaviour
	{
		
		private GUISkin mySkin;
		private List<Texture2D> tips;
		private List<string> tipTexts;
		private int tipOfTheGame;
		private Font font;
		private float progress;
		private string tipNames;
		
		void Start () {	
			tips = new List<Texture2D>();
			tipTexts = new List<string>();
			tipTexts.Add("By using coins, you upgrade your units.");
			tipTexts.Add("Fast and Slow Button allows you to change game speed.");
			tipTexts.Add("Click trees to select and deploy an animal.");
			tipTexts.Add("Collect gold to purchase upgrades in the Shop.");
			tipTexts.Add("By defeating enemies you can collect Hope and it is used to assign new animals.");
			tipTexts.Add("Each time an enemy passes it will damage you and reduce your total O2 in that particular level. When your O2 runs out you will be failed");
			tipTexts.Add("Swipe to open up Tree Menu,Grid Menu or Remove Animal. ");
			// Loads tip1, tip2 and so on and stops at the first missing texture, so the pictures
			// must be numbered without gaps, and at most 100 are read.
			for(int i =0;i<100;i++){
				Texture2D tip = ((Texture2D)Resources.Load("Textures/Tips/tip"+(i+1)));
				if(tip == null){
					break;				
				}else{
					tips.Add(tip);
				}
			}		
			// The int overload excludes the upper bound, giving 0 to Count-1. The same index picks
			// the text, so there must be at least one picture and no more pictures than the seven
			// texts.
			tipOfTheGame = UnityEngine.Random.Range(0,tips.Count);
			
			GameObject.Find("Directional light").GetComponent<Light>().intensity = 0.3f;
			mySkin = ((GUISkin)Resources.Load("GUI/mySkin"));
			AdMobPlugin admob = GameObject.Find("AdMobPlugin").GetComponent<AdMobPlugin>();
			
			if(CurrencyManager.Current.IsAdsRemoved == false){
				admob.Show();
			}else{
				admob.Hide();
			}
			
			
		}
		void Update(){		
			progress = Application.GetStreamProgressForLevel ("GameScene");
			
		}
		void OnGUI(){
			GUI.skin = mySkin;
			mySkin.label.fontSize = 10;
			GUI.DrawTexture(Tools.GetUIRect(0,0,100,100),tips[tipOfTheGame]);
			GUI.Label(Tools.GetUIRect(48f,45f,30f,45f),tipTexts[tipOfTheGame],mySkin.customStyles[31]);
			
			
			if(progress != 1.0f){
				GUI.Label(Tools.GetUIRect(75,90,20,10),"LOADING...",mySkin.customStyles[17]);
			}else{
				mySkin.button.fontSize = 30;
				if(GUI.Button(Tools.GetUIRect(10,67,30,15),"Start")){
					Application.LoadLevel ("GameScene");
				}
			}
			
			mySkin.customStyles[23].fontSize = 35;
			GUI.Label(Tools.GetUIRect(55f,20f,40f,20f),"TIPS&HINTS",mySkin.customStyles[23]);
		}
	}
}
