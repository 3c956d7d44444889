/*
 * Guide screen with two pages chosen by buttons: a scrollable story text, and a list of defenders,
 * each with an icon, a name and a description. Unit texts come from the Settings/Units text asset,
 * and their keys pick the icons from Textures/iconset. Dragging moves the defender list: the
 * Interaction click events update offset, and ViewUnits adds offset.y to every row. Escape returns
 * to MainMenuScene.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest{
	public class Guide : MonoBehaviour{
		
		/// <summary>
		/// Static, so all Guide instances share the story text, and each Start overwrites it.
		/// </summary>
		private static string storyText;
		private static string enemiesText;
		
		private GUISkin mySkin;
		
		/// <summary>
		/// Starts at -1 before any button is pressed, and OnGUI treats -1 like 0, so the story page
		/// shows first.
		/// </summary>
		private int MenuChoice;
		
		private Font font;
		private Font font2;
		private Font font3;
		
		private Vector2 scrollPosition;
		private Vector2 scrollPosition2;
		private float vScrollBarValue;
		private Dictionary<string, Texture2D> unitIconsForGuide;
		/// <summary>
		/// Keyed by the unit name taken from each [name] header, and Start gives the icon map
		/// exactly the same keys.
		/// </summary>
		private Dictionary<string, string> unitExplanations;
		//for view
		private Vector3 offset;
		private Vector3 initialOffset;
		private Vector3 mousePt;
		private bool isClickDown ;
		private float offsetLimitYMin,offsetLimitYMax;
		
		/// <summary>
		/// The handlers attach to the shared Interaction.Current instance and are removed in
		/// OnDestroy, so a destroyed Guide does not stay subscribed.
		/// </summary>
		void Awake(){
			Interaction.Current.ClickDown += HandleClickDown;
			Interaction.Current.ClickUp += HandleClickUp;
			Interaction.Current.ClickMove += HandleClickMove;
			
		}
		
		/// <summary>
		/// Moves the view by the pointer's displacement since click-down and clamps only y. Example
		/// with a screen height of 800: the limits are -700 and 700, so from offset.y 200, moving
		/// Direction.y from 300 to 100 gives 200 + 200 = 400, and a longer pull stops at 700.
		/// </summary>
		void HandleClickMove (Interaction sender, InteractionEventArgs e)
		{
			if(isClickDown){
				
				Vector3 tempDirection = mousePt - e.Direction;
				
				
				
				offset = initialOffset + tempDirection;
				
				//limit y offset
				if(offset.y > offsetLimitYMax){
					offset.y = offsetLimitYMax;
				}else if(offset.y < offsetLimitYMin){
					offset.y = offsetLimitYMin;
				}
				
				
			}
		}
		
		void HandleClickUp (Interaction sender, InteractionEventArgs e)
		{
			isClickDown = false;
		}
		
		void HandleClickDown (Interaction sender, InteractionEventArgs e)
		{
			isClickDown = true;
			mousePt = e.Direction;
			initialOffset = offset;
		}
		/// <summary>
		/// Units load before icons because the icon loop walks the keys of unitExplanations and
		/// lowercases each name into a Textures/iconset path.
		/// </summary>
		void Start () {
			unitIconsForGuide = new Dictionary<string, Texture2D>();
			unitExplanations = new Dictionary<string, string>();
			
			LoadUnitInfo();
			
			foreach(string key in unitExplanations.Keys){
				unitIconsForGuide.Add(key, ((Texture2D)Resources.Load("Textures/iconset/"+key.ToLower())));
			}
			
			
			offset = initialOffset = Vector3.zero;
			
			MenuChoice = -1;
			
			
			font = ((Font)Resources.Load("Fonts/CapitalisTypOasis"));
			font2 = ((Font)Resources.Load("Fonts/Arrows"));
			font3 = ((Font)Resources.Load("Fonts/CREABBRG"));
			mySkin = ((GUISkin)Resources.Load("GUI/mySkin"));
			LoadStory();
			
			//for view clamp
			offsetLimitYMax = (7 * Screen.height) / 8;
			// The max uses integer division on screen height: 800 gives 700, so y ranges from -700
			// to 700 and starts at 800/4 = 200.
			offsetLimitYMin = -offsetLimitYMax;
			offset.y = Screen.height/4;
		}
		
		
		void OnDestroy(){
			Interaction.Current.ClickDown -= HandleClickDown;
			Interaction.Current.ClickUp -= HandleClickUp;
			Interaction.Current.ClickMove -= HandleClickMove;
		}
		
		void Update(){
			Interaction.Current.Check();
			
		}
		
		void OnGUI(){
			GUI.skin.label.fontSize = 20;
			// The credits line starts at the right screen edge and moves left 50 pixels per second
			// of game time.
			GUI.Label(new Rect(Screen.width - Time.time*50,Screen.height-30,Screen.width*3,1000),"ALL THE MENU COMPONENT YOU SEE IN GAME ARE MADE FROM DEAD WOODS. NO TREES WERE HARMED IN MAKING OF THIS GAME");
			
			GUI.skin.font = font;
			if(MenuChoice == 0 || MenuChoice == -1){
				ViewStory();
			}if(MenuChoice == 1){
				ViewUnits();
			}
			mySkin.customStyles[12].alignment = TextAnchor.MiddleLeft; //labelcsstyle
			GUI.Label(Tools.GetUIRect(5,1,25,12.5f),"GUIDE",mySkin.customStyles[23]);
			
			GUI.Label(Tools.GetUIRect(45,15,50,70)," ");
			if(GUI.Button(Tools.GetUIRect(72, 25, 25, 12.5f), "STORY")){
				if(HedeSettings.Sound == true){
					audio.PlayOneShot(SoundPlayer.Sounds["click"]);
				}
				MenuChoice = 0;
			}
			if(GUI.Button(Tools.GetUIRect(72, 40, 25, 12.5f), "DEFENDERS")){
				if(HedeSettings.Sound == true){
					audio.PlayOneShot(SoundPlayer.Sounds["click"]);
				}
				MenuChoice = 1;
			}
			
			GUI.skin.font = font2;
			mySkin.label.fontSize = 100;
			if(Input.GetKey(KeyCode.Escape)){
				Application.LoadLevel("MainMenuScene");
			}
		}
		
		private void LoadStory(){
			TextAsset txt = ((TextAsset)Resources.Load("Settings/Story"));
			storyText = txt.text;
		}
		
		private void ViewStory(){
			
			GUI.skin = mySkin;
				
			Rect r = Tools.GetUIRect(7.5f,25,60,80);
			GUI.skin.label.wordWrap = true;
			GUI.skin.label.fontSize = 17;
			GUI.Box(Tools.GetUIRect(23, 13, 30, 12), "Story");
			scrollPosition = GUI.BeginScrollView(r, scrollPosition, new Rect(0,0,0,r.height*2));
			mySkin.label.alignment = TextAnchor.UpperLeft;
			GUI.Label(new Rect(0,5,r.width,r.height*2), storyText);
			GUI.EndScrollView ();
					
		}
		
		
		/// <summary>
		/// Format of the units file: a line such as [Owl] starts an entry, and each later line that
		/// is not blank or a comment is added to that entry's text with a newline. Lines before the
		/// first header are dropped because the empty name is not yet a key, and a repeated header
		/// makes Dictionary.Add throw.
		/// </summary>
		private void LoadUnitInfo(){
			TextAsset unitsFile = ((TextAsset)Resources.Load("Settings/Units"));
			byte[] txtBytes = unitsFile.bytes;
			TextReader reader = new StreamReader(new MemoryStream(txtBytes));
			string line;
			string unitName = string.Empty;
			
			while(true){
				//Read a line
				line = reader.ReadLine();
				
				//End of file when line is null
				if(line == null){break;}
				//Skip empty or blank lines
				if(line.Trim().Length == 0){continue;}
				//Skip comments started with //
				if(line.StartsWith("//")){continue;}
				//Trim anywhite space characters
				line = line.Trim();
				//[name] lines start a new unit entry, other lines are appended to it
				if(line[0] == '[' && line[line.Length-1] == ']'){
					// Strips the brackets, so [Owl] becomes Owl.
					unitName = line.Substring(1,line.Length-2);
					unitExplanations.Add(unitName,string.Empty);
				}else if(unitExplanations.ContainsKey(unitName)){
					unitExplanations[unitName] += (line+"\n");
				}
			}
			reader.Close();
		}
		
		/// <summary>
		/// Each row's y is offset.y plus 50 pixels per index plus a ninth of the screen width per
		/// index. With Screen.width 900 and offset.y 200, row 1's name sits at 200 + 50 + 100 =
		/// 350, its icon 20 pixels lower, and icons are (900/60)*4 = 60 pixels square.
		/// </summary>
		private void ViewUnits(){
			GUI.skin = mySkin;
				
			Rect r = Tools.GetUIRect(7.5f,11,60,80);
			
			int i = 0;
			float iconYOffset = 0;
			
			foreach(string key in unitIconsForGuide.Keys){
				mySkin.font = font3;
				mySkin.label.fontSize = 25;
				mySkin.customStyles[26].alignment = TextAnchor.MiddleCenter;
				GUI.Label(new Rect(Screen.width*0.3f,offset.y+iconYOffset+(i*Screen.width)/9,Screen.width/6,Screen.width/12),key,mySkin.customStyles[26]);
				GUI.DrawTexture(new Rect(Screen.width*0.2f,offset.y+iconYOffset+20+(i*Screen.width)/9,(Screen.width/60)*4,(Screen.width/60)*4),unitIconsForGuide[key]);
				mySkin.font = font;			
				mySkin.label.fontSize = 17;
				mySkin.label.alignment = TextAnchor.UpperLeft;
				GUI.Label(new Rect((Screen.width*4.5f)/10,offset.y + iconYOffset +(Screen.width/45)+(i*Screen.width)/9,(Screen.width*0.5f),r.height), unitExplanations[key]);
				
				i++;
				iconYOffset += 50f;
			}
		}
	}
}
