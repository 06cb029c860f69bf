/*
 * Drives the level selection screen. Init gathers Unit and Level components under rows and applies
 * demo restrictions; InitLevels and UpdateLevels then pair levels by index with content data and
 * saved progress, and LevelButtonClicked either forwards an unlocked level to the scene state
 * manager or shows an unlock panel, with UnlockLevel spending coins and saving. Levels are matched
 * to data purely by their order under rows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

using Template.Helpers;
using Template.WhoIs;

namespace Template.WhoIs
{
    public class LevelManager : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;

            public int unlockLevelCoins;
            public int levelsPerUnit;
            public string baseUnitTitleLocaleKey;
            public StringSets localeKeys = new StringSets();

            public List<SpriteSet> completionSets = new List<SpriteSet>();
            public SpriteSet ReturnCompletionSet(string description)
            {
                return completionSets.FirstOrDefault(item=> item.description == description);
            }
        }

        public List<Transform> rows = new List<Transform>();
        public GameObject interactionBlocker;

        public List<Unit> units = new List<Unit>();
        public List<Level> levels = new List<Level>();

        public Settings settings = new Settings();

        private LoginManager loginManager;
        private SceneStateManager sceneStateManager;
        private Localization localization;
        private GameManager gameManager;

        [Inject]
        public void Construct(Settings settings, LoginManager loginManager, SceneStateManager sceneStateManager, Localization localization, GameManager gameManager)
        {
            this.settings = settings;
            this.loginManager = loginManager;
            this.sceneStateManager = sceneStateManager;
            this.localization = localization;
            this.gameManager = gameManager;
        }

        public void Init()
        {
            units = Tools.ChildListMonoBehaviours<Unit>(rows);
            levels = Tools.ChildListMonoBehaviours<Level>(rows);
            CheckDemo();
        }

        /// <summary>
        /// In demo mode, disables each unit whose zero-based index is missing from demoUnits; with
        /// demoUnits {0, 1} only the first two units stay enabled.
        /// </summary>
        private void CheckDemo()
        {
            if (gameManager.settings.demo)
            {
                for (int i = 0; i < units.Count; i++)
                {
                    if (!gameManager.settings.demoUnits.Contains(i))
                        units[i].enable = false;
                }
            }
        }

        /// <summary>
        /// Units get 1-based numbers for their GUI. Levels beyond levelDatas.Count keep whatever
        /// levelData they already had, and the lookups below read levelData on every level.
        /// </summary>
        public void InitLevels(List<LevelData> levelDatas)
        {
            for (int i = 0; i < units.Count; i++)
            {
                units[i].Init();
                units[i].UpdateGUI(i + 1);
            }
            for (int i = 0; i < levels.Count; i++)
            {
                if(i < levelDatas.Count)
                    levels[i].levelData = levelDatas[i];
            }
        }

        /// <summary>
        /// A level without a saved entry gets a default built from its index: with levelsPerUnit 5,
        /// index 7 passes 1 and 8 as the first two arguments, with status incomplete. A
        /// levelsPerUnit of 0 throws DivideByZeroException once a default is needed.
        /// </summary>
        public void UpdateLevels(UserSavedData userSavedData)
        {
            for (int i = 0; i < levels.Count; i++)
            {
                if (i < userSavedData.levels.Count)
                    levels[i].levelSavedData = userSavedData.levels[i];
                else
                    levels[i].levelSavedData = new LevelSavedData(i / settings.levelsPerUnit, i + 1, LevelStatus.incomplete.ToString(), true, null);
            }
        }

        public void UpdateLevelGUI()
        {            
            foreach (Level level in levels)
            {
                if(level!=null)
                    level.UpdateGUI();
            }
        }

        /// <summary>
        /// For a locked level, interaction is blocked first, then the checks run in order:
        /// unfinished standard levels in its unit, then too few coins, each giving an OK-only
        /// panel; only when both pass is a confirm panel shown with the unit id and unlock cost
        /// filled into the text.
        /// </summary>
        public void LevelButtonClicked(Level level)
        {
            if(level.levelSavedData.locked)
            {
                SetInteraction(false);

                if (UnitStandardLevelsIncomplete(level))
                    level.unit.ShowConfirmPanel(UnlockPanelMode.ok, localization.Txt("unlock-standard"), level);
                else if (loginManager.activeUserData.coins < settings.unlockLevelCoins)
                    level.unit.ShowConfirmPanel(UnlockPanelMode.ok, localization.Txt("unlock-coins"), level);
                else
                    level.unit.ShowConfirmPanel(UnlockPanelMode.confirm, string.Format(localization.Txt("unlock-confirm"), level.levelData.unitId.ToString(), settings.unlockLevelCoins.ToString()), level);
            }                
            else
                sceneStateManager.PlayerEvent("levelButtonClicked", new object[] { level });
        }
        /// <summary>
        /// True when any standard level in the same unit has the saved status string "incomplete";
        /// statuses are compared as enum names.
        /// </summary>
        private bool UnitStandardLevelsIncomplete(Level level)
        {
            foreach (Level curLevel in ReturnLevelsByUnitId(level.levelData.unitId, LevelType.standard))
            {
                if (level != null)
                {
                    if (curLevel.levelSavedData.status == LevelStatus.incomplete.ToString())
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The blocker is shown to disable interaction and hidden to enable it; with no blocker
        /// assigned nothing happens.
        /// </summary>
        public void SetInteraction(bool enable)
        {
            if(interactionBlocker != null)
                interactionBlocker.SetActive(!enable);

        }
        /// <summary>
        /// Does not check the coin balance itself; LevelButtonClicked only offers the confirm panel
        /// when coins reach the cost. User data is saved before the state returns to level
        /// selection.
        /// </summary>
        public void UnlockLevel(Level level)
        {
            loginManager.activeUserData.coins -= settings.unlockLevelCoins;
            level.levelSavedData.locked = false;
            loginManager.SaveUserSavedData(loginManager.activeUserData);
            sceneStateManager.ChangeState(SceneStates.levelSelection);
        }
        public Level ReturnLevelByContentId(int levelId)
        {
            return levels.FirstOrDefault(item => item.levelData.contentId == levelId);
        }
        public Level ReturnLevelById(int levelId)
        {
            return levels.FirstOrDefault(item => item.levelData.contentId == levelId);
        }

        /// <summary>
        /// Compares the level type as its enum name; Distinct drops repeated references to the same
        /// Level.
        /// </summary>
        public List<Level> ReturnLevelsByUnitId(int unitId, LevelType levelType)
        {
            return levels.Where(item => item.levelData.unitId == unitId && item.levelData.type == levelType.ToString()).Distinct().ToList();
        }
    }
}
