/*
 * A single menu screen identified by its description. Zenject calls Construct, which fills the
 * item list and the dialog reference from children when they are not set. Init applies a MenuSet,
 * setting the background and initializing each item whose description has matching settings, and
 * then shows the panel. ClosePanel hides it and notifies MenuManager, which also routes sounds for
 * the panel and its dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Template;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class MenuPanel : MonoBehaviour
    {
        [Serializable]
        public class MenuSet : Info
        {
            public Sprite background;
            public string menuDialog;
            public AudioClip buttonSound;
            public List<MenuPanelItem.Settings> menuItemSettings = new List<MenuPanelItem.Settings>();

            public MenuPanelItem.Settings ReturnMenuItemSettings(string description) => menuItemSettings.FirstOrDefault(set => set.description == description);
        }

        public string description;
        public List<MenuPanelItem> menuPanelItems = new List<MenuPanelItem>();
        public Image background;
        public MenuDialog menuDialog;
        MenuManager menuManager;

        MenuSet menuSet;

        [Inject]
        public void Construct(MenuManager menuManager)
        {
            this.menuManager = menuManager;
            CheckReferences();
        }

        public void Init(MenuSet set)
        {
            // A null set keeps the previous set and content, but the panel is still shown.
            if (set != null)
            {
                menuSet = set;
                UpdateParts();
            }

            gameObject.SetActive(true);
        }

        public void UpdateMenuItem(string description, string txt, bool typeWriterEffect)
        {
            var menuItem = ReturnMenuItem(description);
            if (menuItem != null)
                menuItem.UpdateText(txt, typeWriterEffect);
        }

        public string ReturnMenuItemTextstring(string description)
        {
            var menuItem = ReturnMenuItem(description);
            // Returns the text from the item's settings, not what it currently displays, so
            // changes made through UpdateMenuItem are not reflected here.
            if (menuItem != null)
                return menuItem.settings.text;
            else
                return null;
        }

        MenuPanelItem ReturnMenuItem(string description)
        {
            return menuPanelItems.FirstOrDefault(item => item.description == description);
        }

        void UpdateParts()
        {
            UpdateImage(background, menuSet.background);
            UpdateTexts();
        }

        void UpdateTexts()
        {
            foreach (var item in menuPanelItems)
            {
                var settings = menuSet.ReturnMenuItemSettings(item.description);
                // Items without matching settings keep their current content.
                if (settings != null)
                    item.Init(settings);
            }
        }

        void UpdateImage(Image image, Sprite sprite)
        {
            // A missing sprite leaves the image's current sprite in place.
            if (image != null && sprite != null)
                image.sprite = sprite;
        }

        public void InitDialog(MenuDialog.Settings menuDialogSettings)
        {
            if (menuDialog != null)
            {
                menuDialog.Init(this, menuDialogSettings);
            }
        }

        public void ClosePanel()
        {
            gameObject.SetActive(false);
            // The manager is told after hiding, so it can clear its active panel and hide the
            // blocker.
            menuManager.PanelClosed(this);
        }

        public void PlaySound(AudioClip audioClip)
        {
            menuManager.PlaySound(audioClip);
        }

        void CheckReferences()
        {
            if (!menuPanelItems.Any())
                menuPanelItems = GetComponentsInChildren<MenuPanelItem>(true).ToList();

            // The first MenuDialog found under the panel, inactive ones included, is used only
            // when none was assigned.
            if (menuDialog == null)
                menuDialog = GetComponentInChildren<MenuDialog>(true);
        }
    }
}
