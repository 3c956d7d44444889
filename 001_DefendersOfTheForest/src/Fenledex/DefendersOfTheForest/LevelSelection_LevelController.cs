/*
 * Draws one level's tile on the level-selection screen each GUI pass, placed horizontally by
 * projecting its own world position to the screen. LevelSelectorGUIController sets Level and
 * LevelNumber after creating the prefab. A locked level shows a padlock and turns GUI.enabled off.
 * An unlocked one shows its number, an invisible button over the tile that stores the level in
 * LevelManager.CurrentLevel and loads the loading scene, and three star slots filled from the
 * score.
 */
using UnityEngine;
using Fenledex.DefendersOfTheForest;
namespace Fenledex.DefendersOfTheForest
{
    public class LevelSelection_LevelController : MonoBehaviour
    {

        private GUISkin mySkin;

        private Level level;

        public int LevelNumber
        {
            get { return levelNumber; }
            set { levelNumber = value; }
        }
        public Level Level
        {
            get { return level; }
            set { level = value; }
        }
        private int levelNumber;

        /// <summary>
        /// Loaded from Resources in Start; each is null if its asset is missing.
        /// </summary>
        Texture2D LockedIcon;
        Texture2D starEnabledIcon;
        Texture2D starDisabledIcon;

        // Use this for initialization
        void Start()
        {
            LockedIcon      =   Resources.Load("Textures/lockedIcon") as Texture2D;
            mySkin          =   Resources.Load("GUI/mySkin") as GUISkin;

            starEnabledIcon     = Resources.Load("Textures/UI/star1") as Texture2D;
            starDisabledIcon    = Resources.Load("Textures/UI/star0") as Texture2D;
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnGUI()
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
            GUI.skin    = mySkin;

            // The displayed number is one-based, so index 0 shows "1".
            string no   = (levelNumber + 1).ToString();

            // Custom style 13 belongs to the shared skin asset, so this per-frame change affects
            // every other use of that style.
            mySkin.customStyles[13].normal.textColor = new Color(0.597f, 0.378f, 0.097f);
            mySkin.customStyles[13].fontSize    = 140;

            if (level.IsLocked)
            {
                GUI.DrawTexture(new Rect(pos.x - Screen.width * 0.06f, Screen.height * 0.32f, Screen.width * 0.14f, Screen.height * 0.2f), LockedIcon);
                // GUI.enabled is global GUI state; LevelSelectorGUIController.OnGUI sets it back
                // to true.
                GUI.enabled = false;   
            }
            else
            {

                GUI.Label(new Rect(pos.x - Screen.width * 0.12f, Screen.height * 0.45f, Screen.width * 0.24f, Screen.height * 0.08f), no, mySkin.customStyles[13]);
                // An untitled button larger than the label, so a click anywhere on the tile
                // selects the level.
                if (GUI.Button(new Rect(pos.x - Screen.width * 0.15f, Screen.height * 0.37f, Screen.width * 0.28f, Screen.height * 0.3f), string.Empty, mySkin.customStyles[13]))
                {
                    if (HedeSettings.Sound)
                        audio.PlayOneShot(SoundPlayer.Sounds["click"]);

                    Singleton.Shutdown();
                    // The level is stored before the scene load starts.
                    LevelManager.CurrentLevel = level;
                    Application.LoadLevel("LevelLoadingScene");

                }


                // Fixed pixel sizes that don't scale with screen resolution.
                float starWidth = 42 + 22f; // in pixels

                float starSpaceBetween = 0;
                // Centres three star slots within 30% of the screen width, then nudges them 18
                // pixels right.
                float startX = (Screen.width * 0.3f - 3 * (starWidth + starSpaceBetween)) / 2;
              

                startX +=18;

                
                
                // Stars appear only for finished levels, and the score is used directly as the
                // filled count: a score of 2 gives two filled stars and one empty one, while a
                // score above 3 draws only filled stars.
                int score = 0;
                if (level.IsFinished)
                    score = level.Score;
               


                int c = 0;
                for ( c = 0; c <score ; c++)
                {
                    
                    Rect rect = new Rect(startX+pos.x - Screen.width * 0.16f + c * (starWidth + starSpaceBetween), Screen.height * 0.60f, starWidth, starWidth);
                    GUI.DrawTexture(rect, starEnabledIcon);
                }
                
                for ( ; c < 3; c++)
                {
                    Rect rect = new Rect(startX + pos.x - Screen.width * 0.16f + c * (starWidth + starSpaceBetween), Screen.height * 0.60f, starWidth, starWidth);
                    GUI.DrawTexture(rect, starDisabledIcon);
                }


            }
        }
    }
}
