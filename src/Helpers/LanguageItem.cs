/*
 * A list entry for one language. UpdateContent stores a key/value pair and shows its value as the
 * label, a click hands this entry back to the injected LanguagePanel, and Clear destroys the
 * entry's game object. Factory lets Zenject create entries with their dependencies injected.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using TMPro;

namespace Template.Helpers
{
    public class LanguageItem : MonoBehaviour
    {
        public TextMeshProUGUI mainTxt;
        public KeyValuePair<string, string> keyValuePair;
        LanguagePanel languagePanel;

        [Inject]
        public void Construct(LanguagePanel languagePanel)
        {
            this.languagePanel = languagePanel;
        }

        public void UpdateContent(KeyValuePair<string, string> keyValuePair)
        {
            this.keyValuePair = keyValuePair;
            mainTxt.text = keyValuePair.Value;
        }

        public void ButtonClicked()
        {
            if (languagePanel != null)
                languagePanel.ButtonClicked(this);
        }


        public void Clear()
        {
            Destroy(this.gameObject);
        }

        public class Factory : PlaceholderFactory<LanguageItem> { }
    }
}
