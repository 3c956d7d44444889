/*
 * Runs one level: it holds the O2, hope and seed counts, sets game speed and pause through
 * Time.timeScale, and draws the game-over, level-cleared and tutorial screens. Awake finds the
 * enemy manager, world, ambient sound, GUI controller and current level. Start sets the starting
 * values from the level and from CurrencyManager goodies. Enemies reaching the base call
 * OnEnemyAttacked2Base, which plays a sound, shakes the camera and lowers O2, ending the game at
 * zero. LevelFinished scores the level, pays out unclaimed coins and saves level progress.
 * GUIController reads the speeds, counts and IsPaused, and its MenuOn setter writes IsPaused and
 * IsOnMenus.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



namespace Fenledex.DefendersOfTheForest
{
	public class GameController : MonoBehaviour
	{

		/// <summary>
		/// One tutorial step: the HUD rectangle to highlight and the text shown beside it.
		/// </summary>
		private struct TutorialData
		{
			public Rect Area;
			public string Text;

			public TutorialData(Rect sArea, string sText)
			{
				Area = sArea;
				Text = sText;
			}
		}

		#region private variables

		// ----------------- message showing
		private Rect boxArea;

		private GUISkin mySkin;
		private WorldController world;
		private Texture2D coinsTex;
		private AudioSource player;
		private AudioSource ambient;
		/// <summary>
		/// Time of the most recent base hit; Shake stops once 0.5 seconds have passed since it, so
		/// each new hit extends the shake.
		/// </summary>
		private float firstTime;
		private float firstTimeGO;
		/// <summary>
		/// Camera position saved before a shake starts, restored when it ends.
		/// </summary>
		private Vector3 campos;
		private AdMobPlugin admob;
		private Texture2D homeicon;
		private Color orgLightColor;
		private float defaultSpeed;
		private float increasedSpeed;
		/// <summary>
		/// Nothing here writes this, so SpeedCoef stays 1.0.
		/// </summary>
		private float speedCoef = 1.0f;
		private bool isTutorial;
		private Texture2D tutorialIndicator;
		private int tutorialIndex;
		private List<TutorialData> tutorials;
		//---- game
		private int o2;
		private int hope;
		private int seeds;
		/// <summary>
		/// Starts at the level's MaxCoins; LevelFinished subtracts the coins picked up to work out
		/// the prize.
		/// </summary>
		private short remainingCoinsToDrop;
		private Interaction interaction;
		private EnemyManagerController enemyManager;
		private bool isPaused;
		private bool isGameOvar;
		private bool isLevelFinished;
		private bool isOnMenus;

		private Level level;
		private GUIController gui;

		/// <summary>
		/// Holds the start time until LevelFinished replaces it with the elapsed time. Both
		/// readings are Time.time, which follows Time.timeScale, so paused stretches add nothing
		/// and sped-up play counts faster.
		/// </summary>
		private float playDuration;
		private int levelPrizeCoins;
		private int totalCoinsGathered;
		#endregion

		#region properties

		public float DefaultGameSpeed
		{
			get { return defaultSpeed; }
		}
		public float IncreasedGameSpeed
		{
			get { return increasedSpeed; }
		}
		/// <summary>
		/// Maximum O2: the mother unit's HP at upgrade level 0 plus the total of the "Start O2"
		/// goody, each truncated to int. Example: 25 HP plus a goody total of 5 gives 30. It is the
		/// starting O2 and the reference for scoring.
		/// </summary>
		int FinalO2
		{
			get
			{
				return (int)level.upgradeLevels[0][UnitTypes.U_Mother][UnitPropertyTypes.UP_HP] + (int)CurrencyManager.Current.GetGoodyByName("General", "Start O2").GetTotalValue();

			}
		}
		public WorldController World
		{
			get { return world; }
		}
		public int O2
		{
			get { return o2; }
		}
		public int Hope
		{
			get { return hope; }
			set { hope = value; }
		}
		public int Seeds
		{
			get { return seeds; }
			set { seeds = value; }
		}
		public int Coins
		{
			get { return CurrencyManager.Current.Coins; }
		}
		public short RemainingCoinsToDrop
		{
			get { return remainingCoinsToDrop; }
			set { remainingCoinsToDrop = value; }
		}
		public Interaction Interaction
		{
			get { return interaction; }
		}
		public int CurrentWave
		{
			get
			{
				return enemyManager.CurrentWave;
			}
		}
		public int TotalWavesCount
		{
			get { return enemyManager.TotalWavesCount; }
		}
		public bool IsLevelFinished
		{
			get { return isLevelFinished; }
		}
		public bool IsGameOvar
		{
			get { return isGameOvar; }
		}
		public float SpeedCoef
		{
			get { return speedCoef; }
		}
		/// <summary>
		/// Unpausing always restores DefaultGameSpeed, not IncreasedGameSpeed, so callers that want
		/// speed-up kept must set the time scale again afterwards, as GUIController does.
		/// </summary>
		public bool IsPaused
		{
			get { return isPaused; }
			set
			{
				isPaused = value;
				if (isPaused)
				{
					Time.timeScale = 0;
				}
				else
				{
					Time.timeScale = DefaultGameSpeed;
				}
			}
		}
		public bool IsOnMenus
		{
			get { return isOnMenus; }
			set { isOnMenus = value; }
		}
		#endregion

		void Awake()
		{
			// Lookups use scene object names, so renaming "EnemyManager", "World", "AmbientSound"
			// or "GUI" breaks them; the settings handler added here is removed in OnDestroy.
			ResourceManager.LevelInit();
			player = GetComponent<AudioSource>();
			enemyManager = GameObject.Find("EnemyManager").GetComponent<EnemyManagerController>();
			world = GameObject.Find("World").GetComponent<WorldController>();

			ambient = GameObject.Find("AmbientSound").GetComponent<AudioSource>();
			gui = GameObject.Find("GUI").GetComponent<GUIController>();
			interaction = global::Interaction.Current;
			level = LevelManager.CurrentLevel;
			HedeSettings.SettingsChangedEvent += OnSettingsChanged;
		}
		void Start()
		{
			defaultSpeed = 1.5f;
			increasedSpeed = 3.0f;
			// Time.timeScale is static and carries over between scenes, and this class sets it to
			// 0 on game over and level end, so it is set again on each level start.
			Time.timeScale = DefaultGameSpeed;
			isOnMenus = false;


			remainingCoinsToDrop = level.MaxCoins;
			GameObject.Find("Game").GetComponent<AudioSource>().mute = !HedeSettings.Music;


			mySkin = Resources.Load("GUI/mySkin") as GUISkin;

			seeds = level.StartSeed;
			hope = level.StartHope;
			Goody goody = CurrencyManager.Current.GetGoodyByName("General", "Start Hope");
			// Example: StartHope 10 and a "Start Hope" goody totalling 5 gives 15 starting hope.
			hope += (int)goody.GetTotalValue();
			o2 = FinalO2;
			isGameOvar = false;
			isLevelFinished = false;
			IsPaused = false;

			// The starting light color is kept so Shake can undo the orange tint that a base hit
			// sets.
			orgLightColor = GameObject.Find("Directional light").GetComponent<Light>().color;


			coinsTex = Resources.Load("Textures/UI/coins") as Texture2D;
			homeicon = Resources.Load("Textures/homeicon") as Texture2D;

			// Reset for each play so it only counts coins picked up in this run.
			level.GainedLastCoins = 0;
			playDuration = Time.time;


			admob = GameObject.Find("AdMobPlugin").GetComponent<AdMobPlugin>();
			if (!CurrencyManager.Current.IsAdsRemoved)
			{
				admob.Show();
			}
			else
			{
				admob.Hide();
			}

			tutorialIndicator = Resources.Load("Textures/UI/tutorial_selection") as Texture2D;
			isTutorial = false;
			tutorials = new List<TutorialData>();
			// Tutorial steps point at rectangles from GUIController.Start.
			tutorials.Add(new TutorialData(gui.LevelsArea, "This shows which level you're playing now"));
			tutorials.Add(new TutorialData(gui.O2Area, "This is the O2 level that your forest can generate.\nEach enemy managed to get into your forest decreases this. Keep it more than zero"));
			tutorials.Add(new TutorialData(gui.CoinsArea, "This shows how many coins you have. You can spend it on shop to buy powerful upgrades"));
		}
		void OnSettingsChanged()
		{
			// Both music and the ambient loop follow the current settings each time they change.
			EnableMusic(HedeSettings.Music);
			if (HedeSettings.Sound)
			{
				ambient.Play();
			}
			else
			{
				ambient.Stop();
			}
		}
		void OnDestroy()
		{
			HedeSettings.SettingsChangedEvent -= OnSettingsChanged;
		}

		public void EnableMusic(bool enable)
		{
			// Picks one of three tracks at random, inGameMusic0 to inGameMusic2, since Range's int
			// maximum is exclusive. Music already playing goes on; with music off or not wanted,
			// the player is stopped.
			if (enable && HedeSettings.Music && !player.isPlaying)
			{
				int index = UnityEngine.Random.Range(0, 3);
				player.PlayOneShot(SoundPlayer.Sounds["inGameMusic" + index.ToString()]);
			}
			else if (!enable || !HedeSettings.Music)
			{
				player.Stop();
			}
		}

		void Update()
		{
			// Polls the shared Interaction object once per frame.
			interaction.Check();
			// E finishes the level and F ends the game at once; each is guarded so it runs only
			// once.
			if (Input.GetKeyDown(KeyCode.E) && !isLevelFinished)
			{
				LevelFinished();
			}

			if (Input.GetKeyDown(KeyCode.F) && !isGameOvar)
			{
				DoGameOvar();
			}

		}
		/// <summary>
		/// The screens are checked on their own, so the tutorial can draw over either end screen.
		/// </summary>
		void OnGUI()
		{
			if (isGameOvar)
			{
				GameOvarGUI();
			}
			if (isLevelFinished)
			{
				LevelFinishedGUI();
			}
			if(isTutorial)
			{
				ShowTutorialGUI();
			}


		}


		void ShowTutorialGUI()
		{
			// Each Next press unpauses the game, and after the last step the tutorial ends. With
			// three steps, presses move the index 0 to 1 to 2, and a press at 2 ends it.
			TutorialData data = tutorials[tutorialIndex];

			GUI.DrawTexture(data.Area, tutorialIndicator);
			GUI.Box(Tools.GetUIRect(20, 20, 60, 60), data.Text);
			bool done = GUI.Button(Tools.GetUIRect(70, 75, 10, 5), "Next");
			if (done)
			{

				if (tutorialIndex + 1 < tutorials.Count)
				{
					tutorialIndex++;
				}
				else
				{
					isTutorial = false;
				}
				IsPaused = false;
			}
		}

		void GameOvarGUI()
		{
			boxArea = Tools.GetUIRect(6, 32, 80, 35);
			GUI.Box(boxArea, string.Empty, mySkin.customStyles[4]);

			// These lines change styles on the shared skin asset, so other screens using styles 5
			// and 6 see the new sizes and color.
			mySkin.customStyles[6].normal.textColor = Color.white;
			mySkin.customStyles[6].fontSize = 60;
			GUI.Label(Tools.GetUIRect(30, 45, 40, 20), "GAME OVER", mySkin.customStyles[6]);
			mySkin.customStyles[5].fontSize = 30;

			if (GUI.Button(Tools.GetUIRect(20, 66, 25, 12.5f), "Play Again", mySkin.customStyles[25]))
			{
				Application.LoadLevel("LevelLoadingScene");
				// DoGameOvar set the light intensity to 0, so it is restored before the reload.
				GameObject.Find("Directional light").GetComponent<Light>().intensity = 1f;
				isLevelFinished = false;
			}
			if (GUI.Button(Tools.GetUIRect(46, 66, 12.5f, 12.5f), homeicon, mySkin.customStyles[25]))
			{
				Application.LoadLevel("MainMenuScene");
			}
			if (GUI.Button(Tools.GetUIRect(60, 66, 25, 12.5f), "Go to Shop", mySkin.customStyles[25]))
			{
				Application.LoadLevel("ShopScene");
			}
		}
		public void OnEnemyAttacked2Base(EnemyController enemy)
		{
			// The sound name is built from the enemy type. Example: E_WoodCutterMachine gives
			// "baseEntered_Chainsaw". Types not listed leave the bare "baseEntered_" prefix.
			string soundName = "baseEntered_";
			switch (enemy.Stats.Type)
			{
				case EnemyTypes.E_LumberJackWithAxe:
				case EnemyTypes.E_LumberJackWithAxeAndHelmet:
				case EnemyTypes.E_LumberJackWithDoubleSaw:
					soundName += "Axe";
					break;
				case EnemyTypes.E_LumberJackWithChainSaw:
				case EnemyTypes.E_LumberJackWithChainSawAndHelmet:
				case EnemyTypes.E_WoodCutterMachine:
					soundName += "Chainsaw";
					break;
				case EnemyTypes.E_LumberJackWithSaw:
				case EnemyTypes.E_LumberJackWithSawAndHelmet:
					soundName += "Saw";
					break;
			}

			world.PlaySound(soundName);

			firstTime = Time.time;
			// Each hit vibrates the device and tints the light orange; Shake restores the saved
			// color.
			Handheld.Vibrate();
			GameObject.Find("Directional light").light.color = new Color(0.828f, 0.507f, 0.101f);
			// Repeated hits during a shake only extend it, through firstTime, instead of stacking a
			// second repeating invoke or saving the shaken camera as its rest position.
			if (!IsInvoking("Shake"))
			{
				campos = Camera.main.transform.position;
				InvokeRepeating("Shake", 0, 0.1f);

			}
			// Example: with 5 O2 and damage 8 the value becomes -3, is set to 0, and the game
			// ends.
			o2 -= enemy.Stats.Damage;
			if (o2 <= 0)
			{
				o2 = 0;
				DoGameOvar();
			}
		}

		/// <summary>
		/// Stops the level: the music stops, time stops, the light goes dark and the tile menu is
		/// closed; OnGUI then draws the game-over screen.
		/// </summary>
		void DoGameOvar()
		{
			isGameOvar = true;
			isOnMenus = true;
			EnableMusic(false);
			world.PlaySound("gameOvar");
			Time.timeScale = 0;
			GameObject.Find("Directional light").GetComponent<Light>().intensity = 0f;
			world.SetTileGUIEnabled(false);
		}

		public void LevelFinished()
		{
			world.SetTileGUIEnabled(false);

			isLevelFinished = true;
			isOnMenus = true;
			EnableMusic(false);
			world.PlaySound("levelFinished");
			playDuration = Time.time - playDuration;
			// Unclaimed coins become the prize. Example: MaxCoins 50 with 20 picked up pays 30; if
			// the result is zero or negative, nothing is paid.
			levelPrizeCoins = remainingCoinsToDrop - totalCoinsGathered;
			if (levelPrizeCoins > 0)
			{
				CurrencyManager.Current.AddCoins(levelPrizeCoins);
			}
			Time.timeScale = 0;
			int score = 0;
			// Score bands use thirds of the maximum O2. With a maximum of 30, no O2 left scores 0,
			// full O2 scores 3, 1 to 19 scores 1 and 20 to 29 scores 2.
			float oneThird = FinalO2 / 3.0f;
			if (o2 == 0)
			{
				score = 0;
			}
			else if (o2 == FinalO2)
			{
				score = 3;
			}
			else if (o2 < oneThird * 2)
			{
				score = 1;
			}
			else
				score = 2;

			// The result is stored on the level, the next level is unlocked if one exists, and all
			// level data is saved.
			level.IsFinished = true;
			level.Score = score;
			level.PlayCount++;
			level.TotalPlayDuration += playDuration;
			if (LevelManager.NextLevel != null)
			{
				LevelManager.NextLevel.IsLocked = false;
			}
			LevelManager.SaveSettings();
		}
		/// <summary>
		/// Called every 0.1 seconds by InvokeRepeating. Each step moves the camera up to one unit
		/// in x and z from wherever it already is, so it wanders until the shake ends and campos is
		/// restored.
		/// </summary>
		public void Shake()
		{
			Vector3 camera = Camera.main.transform.position;
			camera.x += UnityEngine.Random.Range(-1.0f, 1.0f);
			camera.z += UnityEngine.Random.Range(-1.0f, 1.0f);
			Camera.main.transform.position = camera;

			if (Time.time - firstTime > 0.5f)
			{
				CancelInvoke("Shake");
				Camera.main.transform.position = campos;

				GameObject.Find("Directional light").light.color = orgLightColor;
			}
		}


		public void LevelFinishedGUI()
		{


			boxArea = Tools.GetUIRect(6, 32, 80, 35);
			GUI.Box(boxArea, string.Empty, mySkin.customStyles[4]);
			mySkin.customStyles[6].normal.textColor = Color.white;
			mySkin.customStyles[6].fontSize = 50;
			GUI.Label(Tools.GetUIRect(30, 40, 40, 20), "LEVEL CLEARED", mySkin.customStyles[6]);


			if (levelPrizeCoins > 0)
			{
				// The prize label and coin icon appear only when LevelFinished paid out coins.
				GUI.Label(Tools.GetUIRect(30, 47, 26, 20), "+" + levelPrizeCoins, mySkin.customStyles[32]);
				GUI.Label(Tools.GetUIRect(30, 47, 40, 20), coinsTex, mySkin.customStyles[32]);
			}
			mySkin.customStyles[5].fontSize = 30;


			if (GUI.Button(Tools.GetUIRect(60, 66, 25, 12.5f), "Next Level", mySkin.customStyles[25]))
			{
				// A null next level means the last level was cleared. The outro restores the time
				// scale here because LevelFinished set it to 0; on the level-loading path,
				// GameController.Start sets it again when a level starts.
				Level nextLev = LevelManager.SwitchToNextLevel();
				if (nextLev == null)
				{
					Time.timeScale = DefaultGameSpeed;
					Application.LoadLevel("OutroScene");
				}
				else
				{
					Application.LoadLevel("LevelLoadingScene");
				}
			}
			if (GUI.Button(Tools.GetUIRect(20, 66, 25, 12.5f), "Play Again", mySkin.customStyles[25]))
			{
				Application.LoadLevel("LevelLoadingScene");
				GameObject.Find("Directional light").GetComponent<Light>().intensity = 1f;
				isLevelFinished = false;

			}

			if (GUI.Button(Tools.GetUIRect(46, 66, 12.5f, 12.5f), homeicon, mySkin.customStyles[25]))
			{
				Application.LoadLevel("MainMenuScene");
			}
		}

		/// <summary>
		/// The coins go to the wallet and to three counters at once; totalCoinsGathered later
		/// lowers the prize. Example: picking up 5 coins twice adds 10 to each.
		/// </summary>
		public void PickUpCoins(int amount)
		{
			CurrencyManager.Current.AddCoins(amount);
			level.GainedLastCoins += amount;
			level.GainedTotalCoins += amount;
			totalCoinsGathered += amount;
			if (HedeSettings.Sound)
			{
				world.PlaySound("coin");
			}
		}

	}
}
