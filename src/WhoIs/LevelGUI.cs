/*
 * Fills the in-level header with the unit title, level type, coin counter and a "current of total"
 * question counter. InitLevelTexts must run first, because it caches the question count that
 * UpdateCurrentQuestionNumberText later prints.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;
using System;

namespace Template.WhoIs
{
    public class LevelGUI : MonoBehaviour
    {

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public bool useUnitNumbers;
            public string unitNumberSeparator;
            public string questionNumberSeparator;
        }

        public Settings settings = new Settings();

        // inspector variables
        public TextMeshProUGUI unitTxt;
        public TextMeshProUGUI lessonTxt;
        public GameObject levelCoinsParent;
        public TextMeshProUGUI levelCoinsValueTxt;
        public TextMeshProUGUI questionNumberTxt;
        public TimerGUI timerGUI;

        // cached variables
        int totalQuestions;

        // cached references
        private Localization localization;
        private LevelManager levelManager;

        [Inject]
        public void Construct(Settings settings, TimerGUI timerGUI, Localization localization, LevelManager levelManager)
        {
            this.settings = settings;

            this.timerGUI = timerGUI;
            this.localization = localization;
            this.levelManager = levelManager;
        }

        public void InitLevelTexts(LevelData levelData)
        {
            // Cached here and read by UpdateCurrentQuestionNumberText; until this runs, the total
            // shows as 0.
            totalQuestions = levelData.questions.Count;

            // For example, with useUnitNumbers on, separator ". " and unitId 3, the text is "3. "
            // followed by the localized text for baseUnitTitleLocaleKey formatted with 3.
            Tools.UpdateText(unitTxt, (settings.useUnitNumbers ? levelData.unitId.ToString() + settings.unitNumberSeparator : "") + localization.Txt(string.Format(levelManager.settings.baseUnitTitleLocaleKey, levelData.unitId)));
            Tools.UpdateText(lessonTxt, localization.Txt(levelData.type));
            // Coins are shown only for standard levels, and the counter restarts at 0 for each
            // level.
            ShowLevelCoins(levelData.type == LevelType.standard.ToString());
            UpdateLevelCoins(0);
        }

        public void UpdateCurrentQuestionNumberText(int currentQuestionNumber)
        {
            // With question 4, separator "/" and 10 questions, this shows "4/10".
            Tools.UpdateText(questionNumberTxt, currentQuestionNumber.ToString() + settings.questionNumberSeparator + totalQuestions.ToString());
        }

        public void ShowLevelCoins(bool enable)
        {
            levelCoinsParent.SetActive(enable);
        }

        public void UpdateLevelCoins(int value)
        {
            levelCoinsValueTxt.text = value.ToString();
        }
    }
}
