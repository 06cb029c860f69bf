/*
 * Tracks a set of menu panels by their description strings, plus the one panel treated as active.
 * Zenject calls Construct, which fills the panel list from children when it is empty and then runs
 * Init, optionally opening the first panel. Activating a panel can close the current one; it then
 * looks up the panel's MenuSet in the settings by description, initializes the panel and, if that
 * set names a dialog with steps, starts that dialog. Panels report back through PanelClosed, which
 * clears the active reference and hides the blocker. Every lookup by description takes the first
 * match and yields null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Template;
using Zenject;
using UnityEngine;

namespace Template.Helpers
{
    public class MenuManager : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool autoOpenFirstPanel;
            public Sprite defaultBackground;

            /// <summary>
            /// Both lookups match on description and return null when nothing matches, which
            /// callers treat as no configuration.
            /// </summary>
            public MenuPanel.MenuSet ReturnMenuSet(string description) => menuSets.FirstOrDefault(set => set.description == description);
            public MenuDialog.Settings ReturnMenuDialogSettings(string description) => menuDialogSets.FirstOrDefault(set => set.description == description);

            public List<MenuPanel.MenuSet> menuSets = new List<MenuPanel.MenuSet>();
            public List<MenuDialog.Settings> menuDialogSets = new List<MenuDialog.Settings>();
        }
        public GameObject menuBlocker;

        public List<MenuPanel> menuPanels = new List<MenuPanel>();
        /// <summary>
        /// The panel last opened through ActivatePanel or named by SetActivePanel; it is cleared
        /// when that panel closes.
        /// </summary>
        MenuPanel activePanel;

        Settings settings;
        AudioManager audioManager;

        [Inject]
        public void Construct(Settings settings, AudioManager audioManager)
        {
            this.settings = settings;
            this.audioManager = audioManager;
            // The panel list must be filled before Init so that auto-opening the first panel can
            // find it.
            CheckReferences();
            Init();
        }

        public void Init()
        {
            gameObject.SetActive(true);

            // open first panel if not emptys
            if (settings.autoOpenFirstPanel)
            {
                if (menuPanels.Any())
                    ActivatePanel(menuPanels[0].description, false, true);
            }
        }

        public void ActivatePanel(string description, bool closePreviousPanel, bool activateBlocker)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            if (menuPanel == null)
            {
                Debug.LogWarning(description + " MenuPanel not found");
                return;
            }

            // Closing the previous panel calls back into PanelClosed, which hides the blocker, so
            // the blocker is turned on only afterwards. If the previous panel is the one being
            // activated, it is closed and then reopened by Init.
            if (closePreviousPanel)
            {
                if (activePanel != null)
                    activePanel.ClosePanel();
            }

            activePanel = menuPanel;
            InitMenuPanel(activePanel);

            if (activateBlocker)
            {
                ShowMenuBlocker(true);
            }
        }

        public void ActivatePanel(MenuPanel menuPanel, bool closePreviousPanel, bool activateBlocker)
        {
            if (menuPanel == null)
            {
                Debug.LogWarning("MenuPanel not found");
                return;
            }

            if (closePreviousPanel)
            {
                if (activePanel != null)
                    activePanel.ClosePanel();
            }

            activePanel = menuPanel;
            InitMenuPanel(activePanel);

            if (activateBlocker)
            {
                ShowMenuBlocker(true);
            }
        }

        public bool IsPanelActive(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            if (menuPanel == null)
            {
                Debug.LogWarning(description + " MenuPanel not found");
                return false;
            }

            return menuPanel.gameObject.activeInHierarchy;
        }

        public bool IsPanelActive(MenuPanel menuPanel)
        {
            if (menuPanel == null)
            {
                Debug.LogWarning("MenuPanel not found");
                return false;
            }

            return menuPanel.gameObject.activeInHierarchy;
        }

        public void DeActivatePanel(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            if (menuPanel == null)
            {
                Debug.LogWarning(description + " MenuPanel not found");
                return;
            }

            // This overload closes only a panel that is active in the hierarchy, while the
            // MenuPanel overload closes it unconditionally.
            if (IsPanelActive(menuPanel))
            {
                menuPanel.ClosePanel();
                if (activePanel == menuPanel)
                    activePanel = null;
            }
        }

        public void DeActivatePanel(MenuPanel menuPanel)
        {
            if (menuPanel == null)
            {
                Debug.LogWarning("MenuPanel not found");
                return;
            }

            menuPanel.ClosePanel();
            if (activePanel == menuPanel)
                activePanel = null;
        }

        void InitMenuPanel(MenuPanel menuPanel)
        {
            var menuSet = settings.ReturnMenuSet(menuPanel.description);

            // A panel with no matching MenuSet is still made visible and keeps whatever content it
            // already had.
            menuPanel.Init(menuSet);

            if (menuSet != null)
                InitMenuDialog(menuPanel, menuSet);
        }

        void InitMenuDialog(MenuPanel menuPanel, MenuPanel.MenuSet menuSet)
        {
            if (!String.IsNullOrEmpty(menuSet.menuDialog))
            {
                var menuDialogSettings = settings.ReturnMenuDialogSettings(menuSet.menuDialog);
                if (menuDialogSettings != null)
                {
                    // A dialog starts only when the set names one, the named dialog settings exist
                    // and they hold at least one step, so the dialog always has a step 0 to show.
                    if (menuDialogSettings.dialogSteps.Any())
                    {
                        menuPanel.InitDialog(menuDialogSettings);
                    }
                }
            }
        }

        public void ClosePanel(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            ClosePanel(menuPanel);
        }

        public void ClosePanel(MenuPanel menuPanel)
        {
            if (menuPanel != null)
                menuPanel.ClosePanel();
        }

        public void CloseActivePanel()
        {
            if (activePanel != null)
                activePanel.ClosePanel();
        }

        public void PanelClosed(MenuPanel menuPanel)
        {
            if (activePanel == menuPanel)
            {
                activePanel = null;
            }

            // The blocker is hidden whenever any panel closes, not only the active one.
            ShowMenuBlocker(false);
        }

        public void SetActivePanel(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);

            if (menuPanel != null)
            {
                // Marks the panel as active without initializing or showing it.
                activePanel = menuPanel;
            }
        }

        public void ShowMenuBlocker(bool enable)
        {
            if (menuBlocker != null)
                menuBlocker.SetActive(enable);
        }

        public void PlayDefaultUIButtonSound()
        {
            audioManager.PlayDefaulUIClick(0, true);
        }

        public void PlaySound(AudioClip audioClip)
        {
            if (audioManager != null && audioClip != null)
                audioManager.PlayUIClip(audioClip, false);
        }

        public MenuPanelItem ReturnMenuPanelItem(string menuDescription, string itemDescription)
        {
            var panel = ReturnMenuPanel(menuDescription);
            if (panel != null)
                return ReturnMenuPanelItem(panel, itemDescription);

            return null;
        }

        public MenuPanelItem ReturnMenuPanelItem(MenuPanel menuPanel, string description)
        {
            return menuPanel.menuPanelItems.FirstOrDefault(item => item.description == description);
        }

        public MenuPanel ReturnMenuPanel(string description)
        {
            return menuPanels.FirstOrDefault(menuPanel => menuPanel.description == description);
        }

        public T ReturnMenuPanelItemComponent<T>(T component, string menuPanel, string menuItem)
        {
            var item = ReturnMenuPanelItem(menuPanel, menuItem);
            // Searches the item and its children, inactive ones included. The given component is
            // returned only when the panel or item is not found; a found item lacking T yields
            // default.
            if (item != null)
                return item.GetComponentInChildren<T>(true);
            else
                return component;
        }

        public void ExitGame()
        {
            Debug.Log("Application ending after " + Time.time + " seconds");
            // Application.Quit has no effect when running in the Unity Editor.
            Application.Quit();
        }

        void CheckReferences()
        {
            // An inspector-assigned list is kept; only an empty list is replaced by every
            // MenuPanel under this object, inactive ones included.
            if (!menuPanels.Any())
                menuPanels = GetComponentsInChildren<MenuPanel>(true).ToList();
        }
    }
}
