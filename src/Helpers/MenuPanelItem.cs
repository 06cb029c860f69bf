/*
 * One text and image element of a menu panel. Construct, called by Zenject, finds the first text,
 * UI image and sprite renderer on this object or its children. Init stores a Settings and pushes
 * its text and sprite to them, while UpdateText and UpdateSprite change what is shown without
 * touching the stored settings.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class MenuPanelItem : MonoBehaviour
    {
        [System.Serializable]
        public class Settings : Info
        {
            [TextArea]
            public string text;
            public Sprite sprite;

            public Settings() { }
            /// <summary>
            /// Builds settings from code; the parameterless constructor keeps the default field
            /// values.
            /// </summary>
            public Settings(string text, Sprite sprite)
            {
                this.text = text;
                this.sprite = sprite;
            }
        }

        public string description;
        [HideInInspector]
        public Settings settings;

        TextMeshProUGUI textMesh;
        Image image;
        SpriteRenderer spriteRenderer;


        [Inject]
        public void Construct()
        {
            CheckReferences();
        }
        public void Init(Settings settings)
        {
            this.settings = settings;
            UpdateContent();
        }

        public void UpdateContent()
        {
            UpdateTextMesh(textMesh, settings.text);
            UpdateSprite(settings.sprite);
        }

        public void UpdateText(string txt, bool typeWriterEffect)
        {
            // With the effect on, the object is disabled and re-enabled around the text change, so
            // OnEnable handlers on it and its active children run again with the new text.
            if (typeWriterEffect)
                gameObject.SetActive(false);

            UpdateTextMesh(textMesh, txt);

            if (typeWriterEffect)
                gameObject.SetActive(true);
        }

        public void UpdateSprite(Sprite sprite)
        {
            UpdateImage(sprite);
        }

        void UpdateTextMesh(TextMeshProUGUI textMesh, string txt)
        {
            if (textMesh == null)
                return;

            textMesh.text = txt;
        }

        void UpdateImage(Sprite sprite)
        {
            // A null sprite leaves both targets unchanged; when the object has both an Image and a
            // SpriteRenderer, both get the sprite.
            if (sprite == null) return;

            if (image != null)
                image.sprite = sprite;

            if (spriteRenderer != null)
                spriteRenderer.sprite = sprite;
        }

        void CheckReferences()
        {
            // Inactive children count too, as in the panel's own lookups, since the panel may be
            // hidden when this runs.
            if (textMesh == null)
                textMesh = GetComponentInChildren<TextMeshProUGUI>(true);

            if (image == null)
                image = GetComponentInChildren<Image>(true);

            if (spriteRenderer == null)
                spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
        }
    }
}
