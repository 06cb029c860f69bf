/*
 * Pages through a fixed list of child objects one at a time, with a localized page title. Init
 * shows the previous and next buttons only when there is more than one item, hides every item and
 * shows the first. The previous and next handlers move the current index by one and redisplay,
 * while the close handler only hides the whole panel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class InfoPanel : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string titleLocaleKeyVar;
        }

        public TextMeshProUGUI titleTxt;
        public List<GameObject> items = new List<GameObject>();
        public Button prevButton;
        public Button nextButton;
        public Transform itemParent;
        public Settings settings = new Settings();

        /// <summary>
        /// Index into items of the page now on display; after Init with a non-empty list it stays
        /// within 0 to items.Count - 1.
        /// </summary>
        int currenItemIndex = 0;
        GameObject currentItem;
        Localization localization;
        AudioManager audioManager;

        [Inject]
        public void Construct(Localization localization, AudioManager audioManager)
        {
            this.localization = localization;
            this.audioManager = audioManager;
        }

        public void Init()
        {
            CheckButtons();
            HideAllItems();

            currenItemIndex = 0;
            ShowItem(currenItemIndex);
        }

        void HideAllItems()
        {
            foreach (var item in items)
            {
                if (item != null)
                    item.SetActive(false);
            }
        }

        void CheckButtons()
        {
            if (prevButton != null)
                prevButton.gameObject.SetActive(items.Count > 1);

            if (nextButton != null)
                nextButton.gameObject.SetActive(items.Count > 1);
        }

        void ShowItem(int itemIndex)
        {
            HideAllItems();
            // With an empty list all items stay hidden and the title keeps its old text.
            if (currenItemIndex < 0 || currenItemIndex >= items.Count)
                return;

            // The localized template gets the page number counted from 1 as argument 0 and the
            // item count as argument 1; index 2 of 5 items gives 3 and 5.
            UpdateTitleTxt(string.Format(localization.Txt(settings.titleLocaleKeyVar), currenItemIndex + 1, items.Count));
            currentItem = items[currenItemIndex];
            currentItem.SetActive(true);
        }

        public void PreviousButtonClicked()
        {
            // At the first or last page the click is ignored and no sound plays.
            if (currenItemIndex < 1)
                return;

            audioManager.PlayDefaulUIClick(0, true);
            currenItemIndex--;
            ShowItem(currenItemIndex);
        }

        public void NextButtonClicked()
        {
            if (currenItemIndex + 1 >= items.Count)
                return;

            audioManager.PlayDefaulUIClick(0, true);
            currenItemIndex++;
            ShowItem(currenItemIndex);
        }

        public void CloseButtonClicked()
        {
            audioManager.PlayDefaulUIClick(0, true);
            ShowPanel(false);
        }

        void UpdateTitleTxt(string txt)
        {
            if (titleTxt != null)
                Tools.UpdateText(titleTxt, txt);
        }

        public void ShowPanel(bool enable)
        {
            if (settings.debugOn) Debug.Log("Show Info Panel: " + enable);

            gameObject.SetActive(enable);
        }
    }
}
