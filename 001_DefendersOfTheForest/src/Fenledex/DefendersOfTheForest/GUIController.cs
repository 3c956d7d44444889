/*
 * Draws the in-level HUD and the pause menu with Unity's immediate-mode GUI, and turns Interaction
 * zoom, rotate and pan events into camera moves. Awake looks up the GameController and
 * WorldController by scene object name and subscribes three handlers to Interaction.Current, which
 * OnDestroy removes again. Start loads the saved settings, the skin and textures, and computes the
 * screen rectangles that OnGUI and GameController's tutorial read. Each OnGUI call draws either
 * the pause menu while MenuOn is set, or the HUD with its settings, pause and speed buttons. The
 * MenuOn setter ties menu state to the light, the tile menu and GameController's pause flag, and
 * Update also toggles it from the Escape key.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    public class GUIController : MonoBehaviour
    {
        #region private variables
        /// <summary>
        /// Backing field for MenuOn; Start writes it directly, which skips the setter's light,
        /// pause and tile-menu side effects.
        /// </summary>
        private bool isMenuOn;
        private Rect settingsButtonArea;
        private Texture2D settingsButtonTexture;
        private Rect wavesArea;
        private Rect levelsArea;
        private Rect levelsArea2;
        private Rect o2Area;
        private Texture2D o2Texture;
        private Rect coinsArea;
        private Texture2D coinsTexture;
        private Rect hopeArea;
        private Texture2D hopeTexture;
        private Rect seedArea;
        private Texture2D seedTexture;
        private Rect pauseButtonArea;
        private Rect speedButtonArea;
        /// <summary>
        /// Slot 0 is the pause icon shown while running, slot 1 the play icon shown while paused,
        /// chosen in OnGUI from game.IsPaused.
        /// </summary>
        private Texture2D[] pauseTexture;
        /// <summary>
        /// Indexed by speedUp, so slot 0 is drawn at normal speed and slot 1 while sped up.
        /// </summary>
        private Texture2D[] speedTexture;

        private Texture2D resumeGameTexture;
        private Texture2D checkTexture;
        private Texture2D cancelTexture;
        private Texture2D mainMenuTexture;
        private Texture2D restartGameTexture;
        private Texture2D soundTexture;
        private Texture2D musicTexture;

        private WorldController world;
        /// <summary>
        /// Multiplier on each pan delta before it is rotated into world space and applied.
        /// </summary>
        private int camPanSpeed = 5;
        /// <summary>
        /// Multiplier on each zoom event's value before it is added to the field of view.
        /// </summary>
        private float camZoom = 1;
        /// <summary>
        /// The zoom limits are exclusive bounds on the field of view: a step that would reach or
        /// pass either is dropped whole, not clamped.
        /// </summary>
        private float maxZoom = 80;
        private float minZoom = 30;

        /// <summary>
        /// 0 means normal speed and 1 means sped up; it also indexes speedTexture and is reset to 0
        /// when the menu closes.
        /// </summary>
        private int speedUp = 0;

        private GUISkin mySkin;
        private Camera cam;
        private GameController game;
        /// <summary>
        /// Tracks the camera's field of view; Start sets it to 60 without writing the camera, so
        /// the first accepted zoom step sets the view from 60 plus that step.
        /// </summary>
        private float currentZoom;
        /// <summary>
        /// Together with lastPanFrame this tells whether a pan event continues a drag from the
        /// frame before or starts a new one.
        /// </summary>
        private Vector3 previousPan;
        private int lastPanFrame;

        private Rect pauseMenuArea;
        private Rect resumeButtonArea;
        private Rect soundArea;
        private Rect musicArea;
        private Rect restartLevelArea;
        private Rect backtoMainMenuArea;
        private Rect soundEnableButton;


        #endregion

        #region properties
        public bool MenuOn
        {
            get { return isMenuOn; }
            // Setting this dims the directional light to half while the menu is open and restores
            // it to full on close; opening also closes the tile menu, however the menu is opened.
            // It pauses or resumes the game, so closing the menu sets the time scale back to the
            // default speed and turns speed-up off.
            set
            {
                isMenuOn = value;

                if (isMenuOn)
                {
                    GameObject.Find("Directional light").GetComponent<Light>().intensity = 0.5f;
                    world.SetTileGUIEnabled(false);
                }
                else
                {
                    GameObject.Find("Directional light").GetComponent<Light>().intensity = 1f;
                    speedUp = 0;
                }
                game.IsPaused = isMenuOn;
                game.IsOnMenus = isMenuOn;
            }
        }

        public Rect SettingsButtonArea
        {
            get { return settingsButtonArea; }
        }
        public Rect WavesArea
        {
            get { return wavesArea; }
        }
        public Rect LevelsArea
        {
            get { return levelsArea; }
        }
        public Rect O2Area
        {
            get { return o2Area; }
        }
        public Rect CoinsArea
        {
            get { return coinsArea; }
        }
        public Rect HopeArea
        {
            get { return hopeArea; }
        }
        public Rect SeedArea
        {
            get { return seedArea; }
        }
        public Rect PauseButtonArea
        {
            get { return pauseButtonArea; }
        }
        public Rect SpeedButtonArea
        {
            get { return speedButtonArea; }
        }


        #endregion

        /// <summary>
        /// The handlers are added here and removed in OnDestroy, so Interaction stops calling this
        /// object once it is destroyed.
        /// </summary>
        void Awake()
        {
            game = GameObject.Find("Game").GetComponent<GameController>();
            world = GameObject.Find("World").GetComponent<WorldController>();
            cam = Camera.main;
            Interaction.Current.Zoom += HandleZoom;
            Interaction.Current.Rotate += HandleRotate;
            Interaction.Current.Pan += HandlePan;
        }

        /// <summary>
        /// Ignored while the menu is open or the level is over. With currentZoom 60 and camZoom 1,
        /// a value of -5 gives 55, inside (30, 80), so the view becomes 55; a value of 25 gives 85,
        /// which is rejected, leaving the view at 60.
        /// </summary>
        private void HandleZoom(Interaction sender, InteractionEventArgs e)
        {
            if (MenuOn || game.IsLevelFinished) return;

            float zoom = currentZoom + e.Value * camZoom;
            if (zoom < maxZoom && zoom > minZoom)
            {
                currentZoom = zoom;
                cam.fieldOfView = currentZoom;
            }

        }

        /// <summary>
        /// Orbits the camera around the world origin on the vertical axis by e.Value degrees;
        /// RotateAround also turns the camera so it keeps facing the same way relative to that
        /// point.
        /// </summary>
        private void HandleRotate(Interaction sender, InteractionEventArgs e)
        {
            if (MenuOn || game.IsLevelFinished) return;
            cam.transform.RotateAround(Vector3.zero, Vector3.up, e.Value);
        }

        /// <summary>
        /// The two-dimensional drag direction is laid onto the ground plane (x to x, y to z), then
        /// turned by the camera's yaw so a drag moves relative to the view. Example: with yaw 90
        /// and a delta of (1, 0, 0), the rotation gives (0, 0, -1), and times camPanSpeed 5 the
        /// camera moves (0, 0, -5) in world space.
        /// </summary>
        private void HandlePan(Interaction sender, InteractionEventArgs e)
        {
            if (MenuOn || game.IsLevelFinished) return;

            Vector3 currPan = new Vector3(e.Direction.x, 0f, e.Direction.y);
            // A pan event that does not follow one of the frame before starts a new drag, which
            // moves from where it is pressed.
            if (Time.frameCount != lastPanFrame + 1) previousPan = currPan;
            lastPanFrame = Time.frameCount;
            Vector3 dif = currPan - previousPan;

            Vector3 move = Quaternion.Euler(0f, cam.transform.rotation.eulerAngles.y, 0f) * dif * camPanSpeed;
            cam.transform.Translate(move, Space.World);

            // Pan works on deltas, so the previous position must be stored every frame.
            previousPan = currPan;
        }

        void Start()
        {
            speedUp = 0;
            currentZoom = 60;
            // Saved sound and music settings are loaded here, before MenuGUI reads
            // HedeSettings.Sound and HedeSettings.Music.
            HedeSettings.LoadData();
            isMenuOn = false;

            mySkin = Resources.Load("GUI/mySkin") as GUISkin;

            // Every HUD rectangle is computed once here, so these stay fixed for the object's
            // lifetime; GameController's tutorial reads LevelsArea, O2Area and CoinsArea from
            // them.
            settingsButtonArea = Tools.GetUIRect(85, 85, 8, 14);
            settingsButtonTexture = Resources.Load("Textures/UI/Gear") as Texture2D;

            wavesArea = Tools.GetUIRect(6, 85, 15, 7.5f);
            levelsArea = Tools.GetUIRect(5, 00, 15, 7.5f);
            o2Area = Tools.GetUIRect(27.5f, 00, 15, 7.5f);
            o2Texture = Resources.Load("Textures/UI/O2") as Texture2D;
            coinsArea = Tools.GetUIRect(45, 00, 15, 7.5f);
            coinsTexture = Resources.Load("Textures/UI/coins") as Texture2D;
            hopeArea = Tools.GetUIRect(62.5f, 00, 15, 7.5f);
            hopeTexture = Resources.Load("Textures/UI/hope01") as Texture2D;
            seedArea = Tools.GetUIRect(80, 00, 15, 7.5f);
            seedTexture = Resources.Load("Textures/UI/seed") as Texture2D;
            pauseButtonArea = Tools.GetUIRect(4, 9.5f, 8, 12);
            // The order matters: OnGUI picks slot 1 while paused, so the play texture must go
            // second.
            pauseTexture = new Texture2D[2];
            pauseTexture[0] = Resources.Load("Textures/UI/pause") as Texture2D;
            pauseTexture[1] = Resources.Load("Textures/UI/play") as Texture2D;

            speedButtonArea = Tools.GetUIRect(13, 9.5f, 7, 12);
            speedTexture = new Texture2D[3];
            speedTexture[0] = Resources.Load("Textures/UI/speedUp") as Texture2D;
            speedTexture[1] = Resources.Load("Textures/UI/normalSpeed") as Texture2D;

            resumeGameTexture = Resources.Load("Textures/resumeicon") as Texture2D;
            checkTexture = Resources.Load("Textures/checkicon") as Texture2D;
            cancelTexture = Resources.Load("Textures/cancelicon") as Texture2D;
            mainMenuTexture = Resources.Load("Textures/homeicon") as Texture2D;
            restartGameTexture = Resources.Load("Textures/replayicon") as Texture2D;
            soundTexture = Resources.Load("Textures/soundicon") as Texture2D;
            musicTexture = Resources.Load("Textures/musicicon") as Texture2D;
        }

        void OnDestroy()
        {
            Interaction.Current.Zoom -= HandleZoom;
            Interaction.Current.Rotate -= HandleRotate;
            Interaction.Current.Pan -= HandlePan;
        }

        /// <summary>
        /// While the menu is open only the menu is drawn; after a finished level or game over the
        /// HUD is hidden and GameController's own OnGUI draws those screens.
        /// </summary>
        void OnGUI()
        {
            if(MenuOn)
            {
                MenuGUI();
                return;
            }

            if (game.IsLevelFinished || game.IsGameOvar) return;

            

            // The button is drawn first for input and the gear texture is drawn over it; the click
            // result is kept so the texture still draws on the frame it was pressed.
            bool settingsPressed = GUI.Button(settingsButtonArea, settingsButtonTexture, mySkin.customStyles[29]);
            GUI.DrawTexture(settingsButtonArea, settingsButtonTexture);
            if (settingsPressed)
                MenuOn = true;

            GUI.skin = mySkin;
            GUI.Box(wavesArea, game.CurrentWave + " of " + game.TotalWavesCount, mySkin.customStyles[0]);
            // The level order is zero-based and shown one-based, so order 0 reads "LEVEL 1".
            GUI.Box(levelsArea, "LEVEL " + (LevelManager.CurrentLevel.order + 1).ToString(), mySkin.customStyles[0]);
            // This changes the label font size on the shared skin asset, so the change applies
            // everywhere that skin's label style is used.
            mySkin.label.fontSize = 13;
            GUI.Box(o2Area, new GUIContent(game.O2.ToString(), o2Texture), mySkin.customStyles[0]);
            GUI.Box(coinsArea, new GUIContent(game.Coins.ToString(), coinsTexture), mySkin.customStyles[0]);
            GUI.Box(hopeArea, new GUIContent(game.Hope.ToString(), hopeTexture), mySkin.customStyles[0]);
            GUI.Box(seedArea, new GUIContent(game.Seeds.ToString(), seedTexture), mySkin.customStyles[0]);

            // Read before the button is handled, so on a frame where pause is pressed the old
            // state's icon is drawn.
            int index = game.IsPaused ? 1 : 0;
            bool pausePressed = GUI.Button(pauseButtonArea, string.Empty, mySkin.customStyles[10]);
            GUI.DrawTexture(pauseButtonArea, pauseTexture[index]);
            if (pausePressed)
            {
                // Unpausing through IsPaused restores DefaultGameSpeed (1.5), so when speed-up is
                // on the time scale is raised back to IncreasedGameSpeed (3.0) right after.
                game.IsPaused = !game.IsPaused;
                if ((speedUp == 1) && !game.IsPaused)
                {
                    Time.timeScale = game.IncreasedGameSpeed;
                }
            }

            // Pressing speed while paused first unpauses, which sets 1.5, and then the branch
            // below picks the new speed. From paused at normal speed this ends at 3.0; from paused
            // and sped up it ends at 1.5.
            bool speedPressed = GUI.Button(speedButtonArea, string.Empty, mySkin.customStyles[10]);
            GUI.DrawTexture(speedButtonArea, speedTexture[speedUp]);
            if (speedPressed)
            {
                if (game.IsPaused)
                {
                    game.IsPaused = false;
                }
                if (speedUp == 0)
                {
                    speedUp = 1;
                    Time.timeScale = game.IncreasedGameSpeed;
                }
                else if (speedUp == 1)
                {
                    speedUp = 0;
                    Time.timeScale = game.DefaultGameSpeed;
                }
            }


        }

        /// <summary>
        /// Draws the pause panel. Resume, Restart Level and Back To Main Menu close the menu
        /// through MenuOn. Sound and Music each have a check and a cancel button, and GUI.enabled
        /// greys out the one matching the current setting, so only the button that would change it
        /// can be pressed.
        /// </summary>
        void MenuGUI()
        {
            GUI.skin = mySkin;
            mySkin.customStyles[5].fontSize = 30;


            Rect boxArea = Tools.GetUIRect(21, 11, 60, 78);
            mySkin.button.fontSize = 30;
            GUI.Box(boxArea, string.Empty, mySkin.customStyles[19]);

            GUI.Label(Tools.GetUIRect(36, 2, 30, 15), "PAUSE MENU", mySkin.customStyles[23]);

            mySkin.button.fontSize = 20;

            if (GUI.Button(Tools.GetUIRect(37, 18, 20, 6), "Resume", mySkin.customStyles[5]))
            {
                GameObject.Find("Directional light").GetComponent<Light>().intensity = 1f;
                MenuOn = false ;
            }
            GUI.Label(Tools.GetUIRect(37, 32.5f, 20, 6), "Sound", mySkin.customStyles[20]);
            GUI.Label(Tools.GetUIRect(37, 47, 20, 6), "Music", mySkin.customStyles[20]);
            if (GUI.Button(Tools.GetUIRect(37, 61.5f, 20, 6), "Restart Level", mySkin.customStyles[5]))
            {
                // The lines after the load call still run in this OnGUI call; closing the menu
                // resets the light and brings Time.timeScale up from 0. The time scale is static
                // and outlasts scene loads.
                Application.LoadLevel("LevelLoadingScene");
                GameObject.Find("Directional light").GetComponent<Light>().intensity = 1f;
                MenuOn = false;
            }

            if (GUI.Button(Tools.GetUIRect(37, 76, 20, 6), "Back To Main Menu", mySkin.customStyles[5]))
            {
                Application.LoadLevel("MainMenuScene");
                MenuOn = false;
            }

            GUI.enabled = !HedeSettings.Sound;
            if (GUI.Button(Tools.GetUIRect(48, 32, 10, 7.5f), checkTexture, mySkin.customStyles[14]))
            {
                if (HedeSettings.Sound)
                {
                    audio.PlayOneShot(SoundPlayer.Sounds["click"]);
                }
                HedeSettings.Sound = true;
                // Each change is saved straight away so the choice survives leaving the level.
                HedeSettings.SaveData();
            }

            GUI.enabled = HedeSettings.Sound;
            if (GUI.Button(Tools.GetUIRect(60, 32, 10, 7.5f), cancelTexture, mySkin.customStyles[14]))
            {
                if (HedeSettings.Sound)
                {
                    audio.PlayOneShot(SoundPlayer.Sounds["click"]);
                }
                HedeSettings.Sound = false;
                HedeSettings.SaveData();
            }

            GUI.enabled = !HedeSettings.Music;
            if (GUI.Button(Tools.GetUIRect(48, 45, 10, 7.5f), checkTexture, mySkin.customStyles[14]))
            {
                if (HedeSettings.Sound)
                {
                    audio.PlayOneShot(SoundPlayer.Sounds["click"]);
                }
                HedeSettings.Music = true;
                HedeSettings.SaveData();
                // Mutes the AudioSource on the Game object, which is the source GameController
                // plays its music through.
                game.GetComponent<AudioSource>().mute = !HedeSettings.Music;
            }

            GUI.enabled = HedeSettings.Music;
            if (GUI.Button(Tools.GetUIRect(60, 45, 10, 7.5f), cancelTexture, mySkin.customStyles[14]))
            {
                if (HedeSettings.Sound)
                {
                    audio.PlayOneShot(SoundPlayer.Sounds["click"]);
                }
                HedeSettings.Music = false;
                HedeSettings.SaveData();
                game.GetComponent<AudioSource>().mute = !HedeSettings.Music;
            }
            
            // The icons are drawn after the buttons so they sit on top of them.
            GUI.DrawTexture(Tools.GetUIRect(31, 18, 4, 6), resumeGameTexture);
            GUI.DrawTexture(Tools.GetUIRect(31, 33, 4, 6), soundTexture);
            GUI.DrawTexture(Tools.GetUIRect(31, 47, 6, 9), musicTexture);
            GUI.DrawTexture(Tools.GetUIRect(31, 61.5f, 5, 8), restartGameTexture);
            GUI.DrawTexture(Tools.GetUIRect(31, 76, 4, 6), mainMenuTexture);
        }


        /// <summary>
        /// The earliest Time.time at which Escape is accepted again; GetKey is true on every frame
        /// the key is held, so the one-second gap keeps a single press from toggling many times.
        /// </summary>
        float nextKeyTime = 0.0f;
        // Update is called once per frame
        void Update()
        {
            if (Input.GetKey(KeyCode.Escape) && (Time.time > nextKeyTime))
            {
                nextKeyTime = Time.time + 1.0f;
                
                MenuOn = !MenuOn;
                // When the menu opens, the setter has already disabled the tile menu; when it
                // closes, this line turns it back on.
                world.SetTileGUIEnabled(!MenuOn);
            }
        }
    }
}
