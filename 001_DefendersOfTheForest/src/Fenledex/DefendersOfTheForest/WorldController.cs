/*
 * Builds the playable level and handles ground clicks. Start loads resources and creates the empty
 * collections, then GenerateWorld creates the ground and the map's decorations and trees. Two
 * collections are shared by the rest of the class: occupiedGrids marks blocked cells, and trees
 * maps cells to their TreeController. Clicks come from the Interaction singleton. A release on a
 * free cell opens a seed button that plants a tree, and a release on a tree cell selects that
 * tree. A repeating invoke makes a random tree produce a seed, at a rate set by the level and
 * halved by the Double Seeds goody.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Fenledex.DefendersOfTheForest
{
	public class WorldController : MonoBehaviour
	{
		/// <summary>
		/// While true, OnGUI draws the seed button over selectedGrid.
		/// </summary>
		private bool showingTileGUI;
		private bool showingBlockedTile;
		private Level level;
		private LevelMap map;
		private GameController game;
		private GUISkin mySkin;
		/// <summary>
		/// Cells blocked by decorations, square tiles or trees. Lookups are linear and duplicates
		/// are allowed.
		/// </summary>
		private List<Vector3> occupiedGrids;
		private AudioSource sound;
		private GameObject hugeGround;
		private GameObject hugeGroundBP;
		private GameObject gridHighlighter;
		private GameObject blockedGrid;
		private Texture2D seedTexture;
		private Vector3 selectedGrid;
		/// <summary>
		/// Each tree can hold one entry, since Dictionary.Add throws when a tree gets a second
		/// animal.
		/// </summary>
		public Dictionary<TreeController, UnitTypes> animalsOnTree;
		/// <summary>
		/// Keyed by exact grid Vector3 values, so a click's computed cell must equal the stored key
		/// exactly to find a tree.
		/// </summary>
		private Dictionary<Vector3, TreeController> trees;
		private TreeController selectedTree;
		private Material emptyGroundMat;
		private AudioSource ambient;
		/// <summary>
		/// Screen rectangles in GUI coordinates, measured from the top. Clicks outside every
		/// rectangle are ignored.
		/// </summary>
		private List<Rect> clickableArea;
		private bool isOnGUI;

		public bool IsOnGUI
		{
			get { return this.isOnGUI; }
			set
			{
				this.isOnGUI = value;
			}
		}

		public TreeController SelectedTree
		{
			get
			{
				return this.selectedTree;
			}

			set
			{
				// Only a different previous tree is deselected, so assigning the same tree again
				// does not flicker its selection.
				if (this.selectedTree != null && this.selectedTree != value)
				{
					this.selectedTree.SetSelected(false);
				}

				this.selectedTree = value;

				if (this.selectedTree != null)
				{
					this.selectedTree.SetSelected(true);
					// Selecting a tree closes the seed button and marks the GUI as in use.
					// Clearing the selection releases it.
					this.SetTileGUIEnabled(false);
					this.isOnGUI = true;
				}
				else
				{
					this.isOnGUI = false;
				}

			}
		}

		private Vector3 clickScreenPos;
		private Vector3 clickWorldPos;
		private Vector3 clickGridPos;

		private void Awake()
		{
			this.level = LevelManager.CurrentLevel;
			this.map = this.level.Map;
			this.game = GameObject.Find("Game").GetComponent<GameController>();

			// These handlers are removed in OnDestroy, so the singleton stops calling into this
			// object once it is destroyed.
			Interaction.Current.ClickDown += HandleClickDown;
			Interaction.Current.ClickUp += HandleClickUp;
			Interaction.Current.ClickMove += HandleClickMove;
		}

		private void OnDestroy()
		{
			Interaction.Current.ClickDown -= HandleClickDown;
			Interaction.Current.ClickUp -= HandleClickUp;
			Interaction.Current.ClickMove -= HandleClickMove;
		}

		private void Start()
		{
			this.isOnGUI = false;
			this.clickableArea = new List<Rect>();
			this.clickableArea.Add(Tools.GetUIRect(0, 20, 100, 73));
			this.clickableArea.Add(Tools.GetUIRect(20, 10, 75, 10));

			this.sound = this.GetComponent<AudioSource>();
			// trees, occupiedGrids and animalsOnTree must exist before GenerateWorld, because its
			// CreateTree calls fill them.
			this.trees = new Dictionary<Vector3, TreeController>();

			this.hugeGroundBP = Resources.Load("Prefabs/Ground") as GameObject;
			this.emptyGroundMat = Resources.Load("Materials/emptyGround") as Material;
			this.mySkin = Resources.Load("GUI/mySkin") as GUISkin;
			this.occupiedGrids = new List<Vector3>();
			this.animalsOnTree = new Dictionary<TreeController, UnitTypes>();
			this.GenerateWorld();
			this.showingTileGUI = false;
			// The highlighter and the blocked-tile plane start 1000 units out on every axis, away
			// from the map, until they are moved.
			this.gridHighlighter = GameObject.Instantiate(Resources.Load("Prefabs/GridHighlighterPrefab"),
				                                          Vector3.one * 1000,
				                                          Quaternion.identity) as GameObject;

			this.blockedGrid = GameObject.CreatePrimitive(PrimitiveType.Plane);
			this.blockedGrid.renderer.material.mainTexture = Resources.Load("Textures/UI/blockedTile") as Texture2D;
			this.blockedGrid.transform.position = Vector3.one * 1000;

			this.seedTexture = Resources.Load("Textures/UI/seed") as Texture2D;
			// (-1, -1, -1) means no cell has been chosen yet.
			this.selectedGrid = Vector3.one * -1;

			Goody goody = CurrencyManager.Current.GetGoodyByName("General", "Double Seeds");
			float multiplier = 1;

			if (goody.GetTotalValue() > 0)
			{
				multiplier = 0.5f;
			}
			// The first seed comes after SeedGrowSpeed seconds in either case. With SeedGrowSpeed
			// 20 and the goody owned, seeds then follow every 10 seconds instead of every 20.
			this.InvokeRepeating("ProduceSeed", level.SeedGrowSpeed, level.SeedGrowSpeed * multiplier);
		}

		private void HandlePan(Interaction sender, InteractionEventArgs e)
		{
			// The drag is measured in world space from the press point, and the camera moves the
			// opposite way from where it stood at the press, at its original height.
			Vector3 worldMove = this.level.Map.ScreenToSpace(e.Direction) -
				this.level.Map.ScreenToSpace(this.firstClickDown);
			Vector3 togo = this.oldCamPos - worldMove;
			togo.y = this.oldCamPos.y;
			Camera.main.transform.position = togo;
		}

		void HandleClickMove(Interaction sender, InteractionEventArgs e)
		{
			this.clickScreenPos = e.Direction;
			this.clickWorldPos = this.level.Map.ScreenToSpace(this.clickScreenPos);
			this.clickGridPos = this.level.Map.SpaceToGrid(this.clickWorldPos);

			// Snaps the highlighter to the centre of the cell under the pointer, raised one unit
			// above the ground.
			this.gridHighlighter.transform.position = this.level.Map.GridToSpace(this.clickGridPos) + Vector3.up;
		}

		void HandleClickUp(Interaction sender, InteractionEventArgs e)
		{
			if (this.game.IsOnMenus || this.game.IsLevelFinished || this.game.IsGameOvar)
			{
				return;
			}

			this.clickScreenPos = e.Direction;
			this.clickWorldPos = this.level.Map.ScreenToSpace(this.clickScreenPos);
			this.clickGridPos = this.level.Map.SpaceToGrid(this.clickWorldPos);

			// If ground is not clicked don't react
			if (!this.IsClickedOnGround(e.Direction))
			{
				return;
			}

			Vector3 rectPos = e.Direction;
			// GUI rectangles count y from the top while screen input counts from the bottom. On an
			// 800-pixel screen, a click at y 100 is tested as 700.
			rectPos.y = Screen.height - rectPos.y;
			bool insideClickableArea = false;

			foreach (Rect rect in this.clickableArea)
			{
				// The results are ORed, so the click counts if any rectangle contains it.
				insideClickableArea |= rect.Contains(rectPos);
			}

			if (!insideClickableArea)
			{
				return;
			}

			// Empty all selected animal
			if (this.selectedTree != null)
			{
				this.SelectedTree = null;
			}

			// if the GUI is open, close it
			if (this.showingTileGUI)
			{
				// A release while the seed button is open only closes it, so the next click can
				// choose a new cell.
				this.SetTileGUIEnabled(false);
			}
			else
			{
				this.selectedGrid = this.level.Map.ScreenToGrid(e.Direction);
				// If the selected grid is free, let user plant trees
				if (this.IsGridAvailable(this.selectedGrid))
				{
					// Free cells open the seed button and tree cells select their tree. Cells
					// blocked by decorations or squares do nothing.
					this.SetTileGUIEnabled(true);
				}
				else if (this.trees.ContainsKey(this.selectedGrid))
				{
					this.SelectedTree = this.trees[this.selectedGrid];
				}
			}
		}


		private Vector3 firstClickDown;
		void HandleClickDown(Interaction sender, InteractionEventArgs e)
		{
			this.firstClickDown = e.Direction;
			this.oldCamPos = Camera.main.transform.position;
		}

		private Vector3 oldCamPos;

		private void Update()
		{
			// Temp: rotate camera
			if (Input.GetKey(KeyCode.PageUp))
			{
				// Turns the camera one degree per frame around the vertical axis through the world
				// origin.
				Camera.main.transform.RotateAround(Vector3.zero, Vector3.up, 1);
			}

			if (Input.GetKey(KeyCode.PageDown))
			{
				Camera.main.transform.RotateAround(Vector3.zero, Vector3.up, -1);
			}
		}

		private void OnGUI()
		{
			GUI.skin = this.mySkin;

			if (this.showingTileGUI)
			{
				Vector3 guiPos = Camera.main.WorldToScreenPoint(this.level.Map.GridToSpace(this.selectedGrid));


				// Show seed button
				if (game.Seeds == 0)
				{
					// GUI.enabled is global GUI state. It is reset to true at the end so other GUI
					// code is not left disabled.
					GUI.enabled = false;
				}

				// A 60 by 60 button is centred on the cell's screen point, with y flipped into GUI
				// coordinates.
				if (GUI.Button(new Rect(guiPos.x - 30, Screen.height - guiPos.y - 30, 60, 60), this.seedTexture))
				{
					this.CreateTree(this.selectedGrid);
					game.Seeds--;
					this.SetTileGUIEnabled(false);
				}
			}

			GUI.enabled = true;
		}

		public void SetTileGUIEnabled(bool enable)
		{
			if (!enable)
			{
				this.showingTileGUI = false;
			}
			else
			{
				this.showingTileGUI = true;
			}
		}

		/// <summary>
		/// The ground object's name "Ground" is what IsClickedOnGround checks for, so renaming it
		/// would block every click.
		/// </summary>
		private void GenerateWorld()
		{
			this.hugeGround = GameObject.Instantiate(this.hugeGroundBP) as GameObject;
			this.hugeGround.renderer.material = this.emptyGroundMat;
			this.hugeGround.transform.localScale = this.map.GridSize;
			this.hugeGround.renderer.castShadows = false;
			this.hugeGround.layer = 13;
			this.hugeGround.name = "Ground";


			Texture tex = Resources.Load("Levels/" + this.level.name + "FullTex") as Texture2D;
			this.hugeGround.renderer.material.mainTexture = tex;
			// A scale of -1 on both axes flips the level texture in both directions.
			this.hugeGround.renderer.material.mainTextureScale = new Vector2(-1, -1);


			// go over all decorated tiles & check what kind they are
			foreach (string layerName in this.map.Layers.Keys)
			{
				Layer layer = this.map.Layers[layerName];
				for (int i = 0; i < this.map.GridHeight; ++i)
				{
					for (int j = 0; j < this.map.GridWidth; ++j)
					{
						// Tiles are indexed by column j and then row i. Grid vectors use x = j, y
						// = 1 and z = i.
						short tileid = layer.Tiles[j, i].Id;
						short type = layer.Tiles[j, i].Type;
						Vector3 grid = new Vector3(j, 1, i); // grid index
						Vector3 pos = this.map.GridToSpace(grid); // World position

						if (type == (short)ObjectTypes.OT_World)
						{
							pos.y = 0;
							string worldStuff = "world_" + tileid.ToString(); // prefab name
							// make a random rotation, if you are not tent or stream
							Quaternion rot = Quaternion.identity;
							// Range with int arguments excludes the maximum, so rotations run from
							// 0 to 179 degrees.
							if (tileid != 2 && tileid != 3 && tileid != 4)
								rot = Quaternion.Euler(0, UnityEngine.Random.Range(0, 180), 0);
							// Make the world noise
							GameObject.Instantiate(Resources.Load("Prefabs/World/" + worldStuff), pos, rot);
							occupiedGrids.Add(grid);
						}
						else if (type == (short)ObjectTypes.OT_Tree)
						{
							// CreateTree also marks the cell occupied. Two layers putting a tree
							// on the same cell would throw on the trees dictionary.
							CreateTree(grid);
						}
						else if (type == (short)ObjectTypes.OT_Square)
						{
							occupiedGrids.Add(grid);
						}
					}
				}
			}
		}

		public GameObject CreateTree(Vector3 gridPos)
		{
			GameObject treeObj =
				GameObject.Instantiate(ResourceManager.UnitPrefabs[0][UnitTypes.U_Tree],
								       Vector3.zero,
								       Quaternion.identity) as GameObject;
			// The TreeController sits on the prefab's "body" child. trees.Add throws if the cell
			// already has a tree.
			this.trees.Add(gridPos, treeObj.transform.FindChild("body").gameObject.GetComponent<TreeController>());

			treeObj.transform.position = this.level.Map.GridToSpace(gridPos);
			this.occupiedGrids.Add(gridPos);

			if (HedeSettings.Sound)
			{
				this.PlaySound("plantseed");
			}

			return treeObj;
		}

		public GameObject CreateAnimal(TreeController tree, UnitTypes animal, int upgradeLevel)
		{
			// Add throws if this tree already has an animal. The returned object is only
			// positioned and scaled here.
			this.animalsOnTree.Add(tree, animal);
			Vector3 animalPos = tree.gameObject.transform.position;

			GameObject animalObj =
				GameObject.Instantiate(ResourceManager.UnitPrefabs[upgradeLevel][animal],
				                       animalPos,
				                       Quaternion.identity) as GameObject;
			animalObj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

			return animalObj;
		}

		public GameObject UpgradeAnimal(TreeController tree, GameObject oldAnimal)
		{
			Vector3 animalPos = oldAnimal.transform.position;
			// The old animal is replaced in place by the prefab for the tree's next upgrade level.
			// Neither animalsOnTree nor the tree's level is changed here.
			UnityEngine.GameObject.Destroy(oldAnimal);
			GameObject animalObj =
				GameObject.Instantiate(ResourceManager.UnitPrefabs[tree.UpgradeLevel + 1][tree.AnimalType],
				                       animalPos,
				                       Quaternion.identity) as GameObject;
			
			return animalObj;
		}

		public bool IsGridAvailable(Vector3 gridPos)
		{
			return !this.occupiedGrids.Contains(gridPos);
		}

		public void PlaySound(string soundName)
		{
			if (HedeSettings.Sound)
				this.sound.PlayOneShot(SoundPlayer.Sounds[soundName]);
		}

		private bool IsClickedOnGround(Vector3 screenPos)
		{
			RaycastHit ground;
			Ray ray = Camera.main.ScreenPointToRay(screenPos);

			// The click counts as being on the ground only when the nearest collider within 1000
			// units is named "Ground". Anything in front of the ground blocks it.
			if (Physics.Raycast(ray, out ground, 1000) && ground.collider.gameObject.name == "Ground")
			{
				return true;
			}

			return false;
		}

		private void ProduceSeed()
		{
			if (this.trees.Count > 0)
			{
				// The int Range excludes the maximum, so with 3 trees the index is 0, 1 or 2, in
				// the dictionary's enumeration order.
				int index = UnityEngine.Random.Range(0, this.trees.Count);
				TreeController tree = this.trees.Values.ElementAt(index);
				tree.ProduceSeed();
			}
		}
	}
}
