/*
 * Drives one selectable option inside a helper widget, with serialized settings that hold a
 * localized title key, flags for visibility and interactability, and named float and text-key
 * variables. ShowButton and SetAvailable change a flag and then refresh the UI. A press is passed
 * on to the parent HelperGUI, which decides what the option does.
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
    public class HelperOption : MonoBehaviour
    {
        [System.Serializable]
        public class Settings
        {
            public string description;
            public string titleTxtKey;
            public string confirmationTxtKey;
            /// <summary>
            /// Controls whether the option's GameObject is active at all.
            /// </summary>
            public bool enable;
            /// <summary>
            /// Controls only whether the button can be pressed; an enabled but unavailable option
            /// is shown greyed out.
            /// </summary>
            public bool available;
            /// <summary>
            /// Both lookups return the first variable whose description matches, or null when none
            /// does.
            /// </summary>
            public HelperOption.HelperOptionVariableFloat ReturnHelperOptionVariableFloat(string description) => helperOptionVariableFloats.FirstOrDefault(variable => variable.description == description);
            public HelperOption.HelperOptionVariableString ReturnHelperOptionVariableTextKey(string description) => helperOptionVariableTextKeys.FirstOrDefault(variable => variable.description == description);
            public List<HelperOption.HelperOptionVariableFloat> helperOptionVariableFloats = new List<HelperOption.HelperOptionVariableFloat>();
            public List<HelperOption.HelperOptionVariableString> helperOptionVariableTextKeys = new List<HelperOption.HelperOptionVariableString>();
        }


        [System.Serializable]
        public class HelperOptionVariableFloat
        {
            public string description;
            public float value;
        }

        [System.Serializable]
        public class HelperOptionVariableString
        {
            public string description;
            public string value;
        }

        //inspector variables
        public Settings settings = new Settings();
        public Button button;
        public TextMeshProUGUI labelTxt;
        public HelperGUI parentGUI;

        // cached references
        Localization localization;

        [Inject]
        public void Construct(Localization localization)
        {
            this.localization = localization;
        }

        public void ShowButton(bool enable)
        {
            settings.enable = enable;
            UpdateUI();
        }
        public void SetAvailable(bool enable)
        {
            settings.available = enable;
            UpdateUI();
        }
        public void UpdateUI()
        {
            // The label is re-localized on every refresh, so a language change shows after the
            // next ShowButton or SetAvailable call.
            gameObject.SetActive(settings.enable);
            if (labelTxt != null)
            {
                Tools.UpdateText(labelTxt, localization.Txt(settings.titleTxtKey));
            }
            if (button != null)
            {
                button.interactable = settings.available;
            }
        }
        public void ButtonTriggered()
        {
            // parentGUI must be assigned in the inspector, since it is not injected.
            this.parentGUI.HelperOptionTriggered(this);
        }
    }
}
