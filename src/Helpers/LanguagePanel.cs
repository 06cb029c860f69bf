/*
 * Construct stores the injected services. Init must then run before any click, because it stores
 * the scene manager that ButtonClicked reports to and builds the items from
 * localization.settings.languages under itemParent. Each item carries its language's key and
 * display name as a pair, and a click reads the key back from that pair. The key then goes to both
 * Localization and dataManager.settings, so the texts and the content use the same language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Lists the languages, one LanguageItem each. A click switches the texts and the content
    /// language and reports "LanguageSelected" to the scene manager given in Init.
    /// </summary>
    public class LanguagePanel : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject itemPrefab;
        }

        public Transform itemParent;

        Settings settings;
        Localization localization;
        DataManager dataManager;
        LanguageItem.Factory languageItemFactory;
        ISceneManager sceneManager;
        List<LanguageItem> items = new List<LanguageItem>();

        [Inject]
        public void Construct(Settings settings, Localization localization, DataManager dataManager, LanguageItem.Factory languageItemFactory)
        {
            this.settings = settings;
            this.localization = localization;
            this.dataManager = dataManager;
            this.languageItemFactory = languageItemFactory;
        }

        /// <summary>
        /// Rebuilds the items, so the list always matches the localization settings.
        /// </summary>
        public void Init(ISceneManager sceneManager)
        {
            this.sceneManager = sceneManager;

            // Clearing the old items and emptying the list first means a second Init holds only
            // the new items, not a duplicate of each language.
            foreach (LanguageItem item in items)
                item.Clear();
            items.Clear();

            foreach (Localization.Language language in localization.settings.languages)
            {
                LanguageItem item = languageItemFactory.Create();
                // Passing false keeps the prefab's local layout under itemParent.
                item.transform.SetParent(itemParent, false);
                item.name = "language-" + language.key;
                // The key is what a click passes on, and the name is what the player reads. For
                // example, a language with key "en" gives an object named "language-en".
                item.UpdateContent(new KeyValuePair<string, string>(language.key, language.name));
                items.Add(item);
            }
        }

        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void ButtonClicked(LanguageItem languageItem)
        {
            if (settings.debugOn) Debug.Log("Language selected: " + languageItem.keyValuePair.Key);

            // If no texts file exists for this key, SetLanguage logs a warning and keeps the
            // previous texts, while the next line still stores the key.
            localization.SetLanguage(languageItem.keyValuePair.Key);
            dataManager.settings.language = languageItem.keyValuePair.Key;
            // The panel is hidden before the event goes out, so a handler reacting to
            // "LanguageSelected" finds it already closed.
            ShowPanel(false);
            sceneManager.PlayerEvent("LanguageSelected");
        }
    }
}
