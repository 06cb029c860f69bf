/*
 * Manages one unit on the level-selection screen: its localized title, its level buttons and its
 * unlock panel. Injection calls Init, which sets every level button's interactability from the
 * unit's enable flag. When a level is shown for confirmation, it is remembered until ConfirmUnlock
 * or CloseUnlockPanel. Both of those give interaction back to the LevelManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    public class Unit : MonoBehaviour
    {

        // inspector variables
        public bool enable;
        public TextMeshProUGUI unitTxt;
        public UnlockPanel unlockPanel;
        public List<Level> levels = new List<Level>();

        // cached variables
        Level selectedLevel;

        // cached references
        LevelManager levelManager;
        Localization localization;

        [Inject]
        public void Construct(LevelManager levelManager, Localization localization)
        {
            this.levelManager = levelManager;
            this.localization = localization;
            Init();
        }

        public void Init()
        {
            foreach (Level level in levels)
            {
                if (level != null)
                {
                    // A disabled unit shows its levels but none of them can be pressed.
                    level.lessonButton.interactable = enable;
                }
            }
        }

        public void UpdateGUI(int unitId)
        {
            UpdateUnitTxt(localization.Txt(string.Format(levelManager.settings.baseUnitTitleLocaleKey, unitId)));

            if (unlockPanel != null)
            {
                // Runs the unlock panel's OK handler on every refresh.
                unlockPanel.OkButtonClicked();
            }
        }

        public void ShowConfirmPanel(UnlockPanelMode mode, string message, Level level)
        {
            if(mode == UnlockPanelMode.confirm)
            {
                // Only confirm mode records the level, because only a confirmation can lead to
                // ConfirmUnlock.
                selectedLevel = level;
            }
            unlockPanel.UpdatePanel(mode, message, level.levelData.unitId);
        }

        public void CloseUnlockPanel()
        {
            selectedLevel = null;
            levelManager.SetInteraction(true);
        }

        public void ConfirmUnlock(bool accept)
        {
            if (accept)
            {
                // Uses the level recorded by ShowConfirmPanel in confirm mode; the record is not
                // cleared here.
                levelManager.UnlockLevel(selectedLevel);
            }
            levelManager.SetInteraction(true);
        }

        public Level ReturnBonusLevel()
        {
            // Returns null when the unit has no bonus level; every entry in levels must be
            // non-null here.
            return levels.FirstOrDefault(item => item.levelData.type == LevelType.bonus.ToString());
        }

        public void UpdateUnitTxt(string txt)
        {
            Tools.UpdateText(unitTxt, txt);
        }
    }
}
