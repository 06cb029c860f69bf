/*
 * Runs the new-user form. It checks the typed username as it changes, shows the OK button only for
 * an acceptable name, and on OK continues through a configured NextAction. The input fields are
 * collected from inputFieldParent's children at injection time. CheckInputText keeps the public
 * username field (trimmed text) and the OK button in step. OkButtonClicked refuses names the
 * LoginManager already knows, and otherwise passes the test-user toggle to the next action before
 * invoking it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using Template.Helpers;
using Zenject;
using System;

namespace Template.WhoIs
{
    public class NewUserPanel : MonoBehaviour
    {

        // inspector variables
        public Button okButton;
        public Button cancelButton;
        public Transform inputFieldParent;
        public TMP_InputField usernameInputField;
        public Toggle testUserData;
        public TextMeshProUGUI feedbackTxt;

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public int inputFieldMinChars;
            public string clickSfx;
            public string userNameNotValidLocale;
            /// <summary>
            /// Both are localization keys, not display text.
            /// </summary>
            public string userNameLenthLocale;
        }

        public Settings settings = new Settings();

        // cached var
        NextAction nextAction;
        bool okButtonClosesPanel;
        /// <summary>
        /// Filled in CheckReferences from the children of inputFieldParent.
        /// </summary>
        List<TMP_InputField> inputFields = new List<TMP_InputField>();

        public string username;

        //cached references
        private LoginManager loginManager;
        private AudioManager audioManager;
        private Localization localization;

        [Inject]
        public void Construct(Settings settings, LoginManager loginManager, AudioManager audioManager, Localization localization)
        {
            this.settings = settings;

            this.loginManager = loginManager;
            this.audioManager = audioManager;
            this.localization = localization;

            // Collects the input fields as soon as dependencies arrive, before any clearing or
            // validation uses them.
            CheckReferences();
        }

        public void SetNextAction(NextAction nextAction, bool okButtonClosesPanel = true)
        {
            this.nextAction = nextAction;
            // Closing on OK is the default; callers pass false to keep the panel open while the
            // next action runs.
            this.okButtonClosesPanel = okButtonClosesPanel;
        }

        public void ShowPanel(bool enable, bool clear = true)
        {
            gameObject.SetActive(enable);
            if (clear)
            {
                ClearInputFields(true);
                // Runs after clearing, because clearing revalidates and could otherwise leave
                // stale feedback.
                UpdateFeedbackText("");
            }
        }

        public void ClearInputFields(bool checkInputTxt = true)
        {
            foreach (TMP_InputField inputField in inputFields)
            {
                if (inputField != null)
                {
                    inputField.text = "";
                }
            }
            if (checkInputTxt)
            {
                CheckInputText();
            }
        }
        public void InputFieldValueChanged(string description)
        {
            CheckInputText();
        }

        void CheckInputText()
        {
            username = usernameInputField.text.Trim();

            // A name needs more than inputFieldMinChars characters after trimming, so a minimum of
            // 2 means at least 3 characters, and it must also pass the filename check.
            bool usernameOk = InputFieldLenghtOk(usernameInputField) && Template.Helpers.Tools.IsValidFilename(username, true);
            ShowOkButton(usernameOk);
            // An empty name hides OK but leaves the feedback text as it is.
            if (username.Length > 0)
            {
                // When both checks fail, the invalid-name message wins over the length message.
                UpdateFeedbackText(usernameOk ? "" : localization.Txt(!Template.Helpers.Tools.IsValidFilename(username, true) ? settings.userNameNotValidLocale : settings.userNameLenthLocale));
            }
        }

        bool CheckInputFields()
        {
            bool allOk = true;

            foreach (TMP_InputField inputField in inputFields)
            {
                if (inputField != null)
                {
                    if (!InputFieldLenghtOk(inputField))
                    {
                        allOk = false;
                        break;
                    }
                }
            }
            return allOk;
        }

        bool InputFieldLenghtOk(TMP_InputField inputField)
        {
            // Strictly greater than, so a name exactly inputFieldMinChars long is rejected.
            return inputField.text.Trim().Length > settings.inputFieldMinChars;
        }


        public void ShowOkButton(bool enable)
        {
            if (okButton != null)
            {
                okButton.gameObject.SetActive(enable);
            }
        }

        public void OkButtonClicked()
        {
            audioManager.PlayDefaulUIClick();
            if (!loginManager.UserExists(username))
            {
                if (okButtonClosesPanel)
                {
                    // Closed without clearing, since the next action reads the username.
                    ShowPanel(false, false);
                }
                if (nextAction != null)
                {
                    // The test-user toggle travels to the next action through its boolValue.
                    nextAction.boolValue = testUserData.isOn;
                    nextAction.InvokeAction();
                }
            }
            else
            {
                string txt = "Username: " + username + " already exists";
                Debug.LogWarning(txt);
                UpdateFeedbackText(txt);
                // Clearing revalidates with an empty name, which hides OK but leaves feedback
                // untouched, so the "already exists" text stays visible.
                ClearInputFields(true);
            }
        }

        /// <summary>
        /// The argument is ignored; the next action runs again with the current toggle state.
        /// </summary>
        public void NewUserCompleted(bool dummy)
        {
            if (settings.debugOn)
            {
                Debug.Log("New user: " + username + " completed");
            }
            if (nextAction != null)
            {
                nextAction.boolValue = testUserData.isOn;
                nextAction.InvokeAction();
            }
        }

        public void CancelButtonClicked()
        {
            audioManager.PlayDefaulUIClick();
            ClearInputFields(true);
            ShowPanel(false);
        }

        public void UpdateFeedbackText(string txt)
        {
            if (feedbackTxt != null)
            {
                feedbackTxt.text = txt; 
            }
        }

        void CheckReferences()
        {
            inputFields = inputFieldParent.ReturnChildListMonoBehaviour<TMP_InputField>();
        }
    }
}
