using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// A sprite found by description.
    /// </summary>
    [System.Serializable]
    public class SpriteSet
    {
        public string description;
        public Sprite sprite;
    }
}
