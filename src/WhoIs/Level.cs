/*
 * Shows one level button on a level-selection screen and passes clicks on to the LevelManager. The
 * level's static data and saved progress are public fields that callers fill in before calling
 * UpdateGUI. UpdateGUI localizes the label and, for bonus levels, shows the locked or unlocked
 * look. It then sets the completion badge. The two small serializable classes are plain
 * description/text records.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    [System.Serializable]
    public class SelectionButtonText
    {
        public TextMeshProUGUI textMesh;
        public string description;
        public string textKey;
        public string captionText;
    }

    [System.Serializable]
    public class TextDescription
    {

        public TextDescription()
        {
        }

        public TextDescription(string description, string text)
        {
            this.description = description;
            this.text = text;
        }

        public string description;
        public string text;
    }

    public class Level : MonoBehaviour
    {

        // inspector variables
        public TextMeshProUGUI lessonTxt;
        public Button lessonButton;
        public Image statusImage;
        public Image lockImage;
        public GameObject unlockCoins;
        public Unit unit;

        // cached references
        LevelManager levelManager;
        Localization localization;

        public LevelData levelData = new LevelData();
        public LevelSavedData levelSavedData = new LevelSavedData();

        [Inject]
        public void Construct(LevelManager levelManager, Localization localization)
        {
            this.levelManager = levelManager;
            this.localization = localization;
        }

        public void UpdateGUI()
        {
            Template.Helpers.Tools.UpdateText(lessonTxt, localization.Txt(levelData.type));

            // Level types are stored as strings and compared with the enum names.
            if (levelData.type == LevelType.bonus.ToString())
            {
                Template.Helpers.Tools.UpdateSprite(lessonButton.image, levelManager.settings.ReturnCompletionSet(levelSavedData.locked ? "level-bonus-locked" : "level-bonus-unlocked").sprite);
                lockImage.gameObject.SetActive(levelSavedData.locked);
                // While a bonus level is locked, both its lock icon and its coin cost stay
                // visible.
                unlockCoins.SetActive(levelSavedData.locked);
            }
            UpdateStatusImage();
        }

        void UpdateStatusImage()
        {
            // The badge is shown only for completed or completedPerfect status and is hidden for
            // any other status.
            bool lessonCompletedOrPerfect = levelSavedData.status.CheckEnum(new LevelStatus[] { LevelStatus.completed, LevelStatus.completedPerfect });
            statusImage.gameObject.SetActive(lessonCompletedOrPerfect);

            if (lessonCompletedOrPerfect)
            {
                if (levelData.type == LevelType.standard.ToString())
                {
                    // The completed difficulty is used directly as the completion-set key. If no
                    // set matches, the badge keeps whatever sprite it had before.
                    SpriteSet set = levelManager.settings.ReturnCompletionSet(levelSavedData.completedDifficulty);
                    if (set != null)
                    {
                        this.statusImage.sprite = set.sprite;
                    }
                }
            }
        }

        public void LevelButtonClicked()
        {
            this.levelManager.LevelButtonClicked(this);
        }
    }
}
