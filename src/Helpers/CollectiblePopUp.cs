using TMPro;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Shows a signed value with its unit, e.g. "+5 s", then removes itself after its life time.
    /// </summary>
    public class CollectiblePopUp : MonoBehaviour
    {
        public TextMeshProUGUI valueTxt;
        public float lifeTime;

        public void Init(CollectibleType collectibleType, int value)
        {
            valueTxt.UpdateText((value > 0 ? "+" : "") + value + (collectibleType == CollectibleType.Time ? " s" : ""));
            Destroy(gameObject, lifeTime);
        }

        public class Factory : PlaceholderFactory<CollectiblePopUp> { }
    }
}
