using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// The disclaimer notice on its own menu panel, whose menu set names the dialog that steps
    /// through the notice and closes it after the last step.
    /// </summary>
    public class DisclaimerPanel : MonoBehaviour
    {
        public MenuPanel menuPanel;

        MenuManager.Settings menuSettings;

        [Inject]
        public void Construct(MenuManager.Settings menuSettings)
        {
            this.menuSettings = menuSettings;
        }

        /// <summary>
        /// Opened beside the active menu panel rather than as it, because on the first start the
        /// login panel opens, closing the previous panel, right after the disclaimer.
        /// </summary>
        public void Show(bool enable)
        {
            if (!enable)
            {
                gameObject.SetActive(false);
                return;
            }

            MenuPanel.MenuSet menuSet = menuSettings.ReturnMenuSet(menuPanel.description);
            menuPanel.Init(menuSet);
            if (menuSet != null)
                menuPanel.InitDialog(menuSettings.ReturnMenuDialogSettings(menuSet.menuDialog));
        }
    }
}
