using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// One effect: starts its spawner with the spawning set of the effect's name.
    /// </summary>
    public class FxItem : MonoBehaviour
    {
        public RandomSpawning randomSpawning;

        /// <summary>
        /// The spawner waits inactive until the set is chosen, since it reads the set in Awake.
        /// </summary>
        public void Play(string fxName)
        {
            name = "fx-" + fxName;
            randomSpawning.settings.selectedSet = fxName;
            randomSpawning.gameObject.SetActive(true);
        }

        public class Factory : PlaceholderFactory<FxItem> { }
    }
}
