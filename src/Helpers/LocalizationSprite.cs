using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// An image whose sprite follows the language; each sprite set's description is a language
    /// key. A language with no set keeps the current sprite.
    /// </summary>
    public class LocalizationSprite : MonoBehaviour
    {
        public Image image;
        public List<SpriteSet> languageSprites = new List<SpriteSet>();

        public void UpdateImageByLanguage(string language)
        {
            SpriteSet set = languageSprites.FirstOrDefault(item => item.description == language);
            if (set != null)
                image.UpdateSprite(set.sprite);
        }
    }
}
