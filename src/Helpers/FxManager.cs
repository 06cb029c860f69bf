/*
 * PlayFx needs Construct to have run first, since it uses the injected settings and factory. It
 * creates an item, parents it, starts it under the given name and records it. ClearFx destroys
 * every recorded item and forgets them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Plays named effects, an FxItem each under the effects parent, and clears them.
    /// </summary>
    public class FxManager : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject fxPrefab;
        }

        public Transform fxParent;

        Settings settings;
        FxItem.Factory fxItemFactory;
        List<FxItem> fxItems = new List<FxItem>();

        [Inject]
        public void Construct(Settings settings, FxItem.Factory fxItemFactory)
        {
            this.settings = settings;
            this.fxItemFactory = fxItemFactory;
        }

        public void PlayFx(string fxItem)
        {
            if (settings.debugOn) Debug.Log("Play fx: " + fxItem);

            FxItem item = fxItemFactory.Create();
            // Passing false keeps the prefab's local position, rotation and scale relative to
            // fxParent rather than its world placement.
            item.transform.SetParent(fxParent, false);
            item.Play(fxItem);
            fxItems.Add(item);
        }

        public void ClearFx()
        {
            foreach (FxItem item in fxItems)
                Destroy(item.gameObject);
            // Emptying the list means a later ClearFx destroys only items played since this call.
            fxItems.Clear();
        }
    }
}
