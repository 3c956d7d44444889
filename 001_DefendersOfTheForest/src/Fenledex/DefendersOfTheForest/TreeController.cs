/*
 * Runs the in-game menu for a tree slot and owns the animal placed on it. Start looks up the game,
 * the sibling detector and the GUI resources. While this tree is the world's selected tree, OnGUI
 * shows a ring of animal buttons for an empty tree, or upgrade and remove buttons for an occupied
 * one. Buying an animal creates it through the world, gives it this tree and the detector, and
 * spends Hope; removing it clears the detector and destroys the object. ProduceSeed spawns seed
 * objects linked back to this tree.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class TreeController : MonoBehaviour
	{
		
		
		GUISkin mySkin;
		
		
		
		/// <summary>
		/// Null while the tree is empty; OnGUI chooses between the two menus based on this.
		/// </summary>
		IUnit unit;
		
		public DetectorController Detector
		{
			get { return detector; }
		}
		/// <summary>
		/// Reads from the unit, so it is only valid while an animal is placed.
		/// </summary>
		public int UpgradeLevel
		{
			get
			{
				return unit.CurrentUpgradeLevel;
			}
		}
		
		public UnitTypes AnimalType
		{
			get
			{
				return myAnimalType;
			}
		}
		GameObject animalObject;
		
		WorldController world;
		
		UnitTypes myAnimalType;
		
		Vector3 guiPos;
		
		DetectorController detector;
		
		Texture2D upgradeTex;
		Texture2D destroyTex;
		
		Level level;
		
		Vector2 buttonSize;
		
		GameController game;
		
		// seed stuff
		GameObject seedBP;
		
		
		Vector2 screenOffset;
		
		float rotationAngle;
		
		/// <summary>
		/// Screen-space shift that keeps the menu on screen near the edges. EmptyGUI sets it and
		/// AnimalGUI reuses it. A shift stays in place until another edge case overwrites it.
		/// </summary>
		Vector3 offset;
		
		void Awake()
		{
			world = GameObject.Find("World").GetComponent<WorldController>();
		}
		
		// Use this for initialization
		void Start ()
		{
			// Square buttons whose sides are 8% of the screen width, for example 80 px on a screen
			// 1000 px wide.
			buttonSize.x = Screen.width*0.08f;
			buttonSize.y = Screen.width*0.08f;
			
			
			mySkin = Resources.Load("GUI/mySkin") as GUISkin;
			level = LevelManager.CurrentLevel;
			
			game = GameObject.Find("Game").GetComponent<GameController>();
			
			// The detector is a sibling object named detector under the tree's parent.
			detector = transform.parent.FindChild("detector").GetComponent<DetectorController>();
			
			upgradeTex = Resources.Load("Textures/upgrade") as Texture2D ;
			destroyTex = Resources.Load("Textures/destroy") as Texture2D ;
			
			seedBP = Resources.Load("Prefabs/seedPrefab") as GameObject;
			
			offset = Vector3.zero;
		}
		
		public void SetSelected(bool selected)
		{
			// The detector's mesh shows the range only while the tree is selected.
			detector.GetComponent<MeshRenderer>().enabled = selected;
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
		
		void EmptyGUI()
		{
			GUI.backgroundColor = Color.clear;
			
			Vector2 featherOffset = new Vector2(12,0);
			
			
			
			float nAnimals = LevelManager.CurrentLevel.AllowedAnimals.Count;
			
			// 6.28 approximates 2π, so the buttons are spread evenly round a circle. With 4
			// allowed animals they sit 1.57 radians (90°) apart, starting at angle 0 on the right.
			rotationAngle = 6.28f/nAnimals;
			
			if(world.SelectedTree == this)
			{
				// WorldToScreenPoint counts y up from the bottom while GUI rects count y down from
				// the top, hence the Screen.height minus terms below.
				guiPos = Camera.main.WorldToScreenPoint(transform.position);
				
				
				// keep the buttons on screen
				if(guiPos.x < Screen.width*0.1f && LevelManager.CurrentLevel.AllowedAnimals.Count > 1 )
				{
					
					// The left-edge shift applies only when more than one animal is allowed.
					offset.x = Screen.width * 0.1f; 		
					
				}
				else if (guiPos.x > Screen.width*0.9f)
				{
					offset.x = -Screen.width * 0.1f; 	
				}
				
				
				// This is the tree's GUI y. In the top quarter a negative offset.y, subtracted
				// below, moves the ring down by 10% of the screen height.
				if(Screen.height - guiPos.y < Screen.height*(0.25f))
				{
					offset.y = -Screen.height * 0.1f;
				}
				if(Screen.height - guiPos.y > Screen.height*(0.75f) )
				{
					offset.y = Screen.height * 0.1f;
				}
				// end
				
				int itr = 0;
				
				// Icons sit on iconRadius and the cost labels on labelRadius, twice as far out.
				float iconRadius = Screen.width/16.4f;
				float labelRadius = Screen.width/8.2f ;
				float angle = 0;
				foreach(UnitTypes type in LevelManager.CurrentLevel.AllowedAnimals)
				{
					angle = rotationAngle * itr;
					
					
					// On a screen 1640 px wide iconRadius is 100, so the first button at angle 0
					// sits 100 px right of the tree, less the 12 px feather offset.
					Rect buttonRect = new Rect(offset.x + guiPos.x + iconRadius*Mathf.Cos( angle ) - featherOffset.x  ,(Screen.height)- (offset.y+guiPos.y + iconRadius*Mathf.Sin(angle) - featherOffset.y),
					                         buttonSize.x, buttonSize.y);
					
					Rect buttonLabelOffset = new Rect(offset.x + guiPos.x + labelRadius*Mathf.Cos( angle ) - featherOffset.x+Screen.width*0.025f  ,(Screen.height)- (offset.y + guiPos.y + labelRadius*Mathf.Sin(angle) - featherOffset.y-Screen.width*0.03f),
					                         buttonSize.x, buttonSize.y);
					
					
					// The price of placing an animal is the cost at upgrade level 0.
					int requiredSeeds = (int)level.upgradeLevels[0][type][UnitPropertyTypes.UP_Cost];
					
					

					
					
					// With too little Hope the controls are drawn disabled, so the button cannot
					// be clicked.
					GUI.enabled = game.Hope >= requiredSeeds;
					GUI.Label(buttonLabelOffset,requiredSeeds.ToString() ,mySkin.customStyles[2]);
					
					
					if(game.Hope < requiredSeeds)
					{
						
						GUI.DrawTexture(buttonRect,ResourceManager.AnimalIconsGrayscale[type]);
					}
					else
					{
						GUI.DrawTexture(buttonRect,ResourceManager.AnimalIcons[type]);
					}
			
					if(GUI.Button(buttonRect,string.Empty))
					{
						
						// Block here if already paused
						if(game.IsOnMenus)
						{
							// Returning skips the rest of the ring for this frame.
							return;
						}
						//otherwise
						myAnimalType = type;
						
						// fresh start
						world.SelectedTree = null;
						
						animalObject = world.CreateAnimal(this,type,0);
						
						IUnit itrUnit = animalObject.GetComponent<AnimalProxy>().GetUnit();
					
						// Setting Tree positions the animal and loads its stats before the
						// detector is given the unit.
						itrUnit.Tree = this;
						
						unit = itrUnit;
						
						detector.SetUnit(unit);
						
						// Hope is spent only after the animal is created and wired to the
						// detector.
						game.Hope -= requiredSeeds;
					}
					
					itr++;
				}
			}
		}
		
		void AnimalGUI()
		{
			GUI.backgroundColor = Color.clear;
			// The upgrade button appears only below the last level in the table: with 3 levels
			// (indices 0 to 2) it disappears at level 2, because && skips drawing the button.
			if(UpgradeLevel < LevelManager.CurrentLevel.upgradeLevels.Count-1 && 
			   GUI.Button(new Rect( guiPos.x + 15,Screen.height - guiPos.y - 15,20,20),upgradeTex))
			{
					// Block here if already paused
				if(game.IsPaused)
				{
					return;
				}
				
				Upgrade();
			}
			
			// The remove button is drawn as the animal's icon with the destroy texture on top.
			bool buttonClick = GUI.Button(new Rect( offset.x + guiPos.x + 15 ,Screen.height - (offset.y + guiPos.y) + 7,64 ,64) ,
			                              ResourceManager.AnimalIcons[unit.UnitType]);
			
			GUI.DrawTexture(new Rect( offset.x + guiPos.x + 15 ,Screen.height - (offset.y + guiPos.y) + 7,64,64) , destroyTex);
			if(buttonClick)
			{
				// Block here if already paused
				if(game.IsPaused)
				{
					return;
				}
				
				ShooAnimal();
			}
		}
		
		void Upgrade()
		{
			unit.Upgrade();
		}
		
		void ShooAnimal()
		{
			// Clearing unit switches OnGUI back to the empty ring, and the detector is told so it
			// no longer reports to the removed animal.
			unit = null;
			
			detector.SetUnit(null);
			
			
			Destroy(animalObject);
		
			world.animalsOnTree.Remove(this);
		}
		
		void OnGUI()
		{
			GUI.skin = mySkin;
			
			GUI.backgroundColor = Color.blue;
			
			if(world.SelectedTree == this)
			{
				if(unit == null)
				{
					EmptyGUI();
				}
				else
				{
					AnimalGUI();
				}
			}
		}
		
		
		// Called by Spirit Eagle Animation clip
		public void ProduceSeed()
		{
			// The seed appears 5 units above the tree and is linked back to this tree.
			GameObject seedObj = GameObject.Instantiate(seedBP, transform.position + Vector3.up*5.0f , Quaternion.identity ) as GameObject ;
			
			SeedController seed = seedObj.GetComponent<SeedController>();
			seed.Tree = this;
			
			if(HedeSettings.Sound)
				world.PlaySound("seed");
		}
		
		public void SeedPickedUp()
		{
			// Each picked-up seed adds one to game.Seeds, while placing animals spends Hope.
			game.Seeds++;
		}
	}
}
