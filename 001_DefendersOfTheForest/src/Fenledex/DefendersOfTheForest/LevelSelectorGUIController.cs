/*
 * Builds the level-selection screen and lets the player drag it sideways. Start reloads saved
 * progress and creates one tile prefab per level, 19.85 units apart along x, giving each its Level
 * and index. It then moves the camera to the first locked tile. Update polls
 * Interaction.Current.Check every frame, which raises the click events whose handlers Awake
 * subscribes and OnDestroy removes. Dragging pans the camera from its position at press time,
 * clamped to the tile row.
 */
using UnityEngine;
using Fenledex.DefendersOfTheForest;
namespace Fenledex.DefendersOfTheForest
{
    public class LevelSelectorGUIController : MonoBehaviour
    {

        private GameObject LevelBP;


        private Vector3 targetCamPos;
        private Vector3 firstLevelPosition;

        private GUISkin mySkin;
        private GameObject levelLocatedMiddleOfScreen;

        public GUIStyle myStyle3;
        public GUIStyle myStyle4;
        public GUIStyle myStyle5;

        /// <summary>
        /// Static and reset to 0 in each Start; after the loop it equals the number of tiles
        /// created.
        /// </summary>
        public static int levelIndex = 0;

        System.Collections.Generic.List<LevelSelection_LevelController> LevelList;

        Camera cam;
        float minCamPosX;
        float maxCamPosX;

        bool isMouseDown = false;
       
        Vector3 mouseDownPos ;
        Vector3 camPos;

        void Awake()
        {
            cam = Camera.main;
            Interaction.Current.ClickMove += HandleClickMove;
            Interaction.Current.ClickDown += HandleClickDown;
            Interaction.Current.ClickUp += HandleClickUp;


        }


        // Use this for initialization
        void Start()
        {
            // Relies on LevelManager.Init having already set the settings path.
            LevelManager.LoadSettings();
            levelIndex = 0;
            int firstUnfinishedLevelOrder = -1;


            LevelList = new System.Collections.Generic.List<LevelSelection_LevelController>();
            mySkin = Resources.Load("GUI/mySkin") as GUISkin;
            LevelBP = Resources.Load("Prefabs/LevelSelection_SingleLevel") as GameObject;

            for (int c = 0; c < LevelManager.Levels.Count; c++)
            {

                Level level = LevelManager.Levels[c];

                // Tile n sits at x = 19.85 × n, the same spacing the camera position and clamps
                // use.
                var levelTile = Instantiate(LevelBP, new Vector3(19.85f * levelIndex, 1, 16), Quaternion.Euler(90f, 180f, 0f)) as GameObject;
                
                levelTile.GetComponent<LevelSelection_LevelController>().Level = level;
                levelTile.GetComponent<LevelSelection_LevelController>().LevelNumber = levelIndex;
                LevelList.Add(levelTile.GetComponent<LevelSelection_LevelController>());

                
                // Records the first locked level; with levels 0 to 2 unlocked and 3 locked, the
                // camera starts at x = 3 × 19.85 = 59.55.
                if (level.IsLocked && firstUnfinishedLevelOrder == -1)
                    firstUnfinishedLevelOrder = levelIndex;


                levelIndex++;
            }


            // With every level unlocked, the camera falls back to tile 1, which is also the lower
            // drag limit.
            if (firstUnfinishedLevelOrder == -1)
                firstUnfinishedLevelOrder = 1;

            // Camera Pos X = First unfinished level X.
            var camPos = cam.transform.position;
            camPos.x = firstUnfinishedLevelOrder * 19.85f ;
            cam.transform.position = camPos;



        }

        void OnDestroy()
        {
            Interaction.Current.ClickMove -= HandleClickMove;
            Interaction.Current.ClickDown -= HandleClickDown;
            Interaction.Current.ClickUp -= HandleClickUp;
        }

        void HandleClickUp(Interaction sender, InteractionEventArgs e)
        {
            isMouseDown = false;
            mouseDownPos = Vector3.zero;
        }

        void HandleClickDown(Interaction sender, InteractionEventArgs e)
        {
            isMouseDown     = true;
            mouseDownPos    = e.Direction;
            // The camera position is captured at press time so each move is measured from the
            // press, not accumulated.
            camPos          = cam.transform.position;
        }

        void HandleClickMove(Interaction sender, InteractionEventArgs e)
        {
            if (isMouseDown)
            {

                // Pointer travel divided by 10 becomes camera travel in the opposite direction:
                // moving 100 pixels left shifts the camera 10 units right.
                Vector3 dir = (mouseDownPos - e.Direction) / 10f;
                Vector3 newPos = new Vector3(camPos.x + dir.x, camPos.y, camPos.z);
                // Keeps the camera between tile 1 and tile Count-2; for 10 levels that is 19.85 to
                // 158.8.
                if (newPos.x < 19.85f)
                    newPos.x = 19.85f;
                else if (newPos.x > ((LevelManager.Levels.Count - 2) * 19.85f))
                    newPos.x = (LevelManager.Levels.Count - 2) * 19.85f;



                cam.transform.position = newPos;
            }
        }



        // Update is called once per frame
        void Update()
        {
            Interaction.Current.Check();
        }

        void OnGUI()
        {
            GUI.skin = mySkin;

            
            // Changes the alignment of shared custom style 12 on the skin asset.
            mySkin.customStyles[12].alignment = TextAnchor.MiddleLeft;

            GUI.Label(Tools.GetUIRect(5, 1, 38, 19), "SELECT LEVEL", mySkin.customStyles[23]);

            // Checks the held Escape key inside OnGUI and leaves for the main menu.
            if (Input.GetKey(KeyCode.Escape))
                Application.LoadLevel("MainMenuScene");
              
            // Restores GUI.enabled, which a locked tile's OnGUI turns off.
            GUI.enabled = true;


        }
    }
   
}
