/*
 * Construct stores the settings and the pop-up factory. CreatePopUpAndReturn makes a fresh pop-up
 * for each call and parents it under the caller's transform. It then hands it the collectible type
 * and value and returns it. The manager keeps no reference to it.
 */
using System;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Makes the short-lived pop-ups that show a collected value, such as seconds won or lost.
    /// </summary>
    public class PopUpManager
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject popUpPrefab;
        }

        Settings settings;
        CollectiblePopUp.Factory popUpFactory;

        [Inject]
        public void Construct(Settings settings, CollectiblePopUp.Factory popUpFactory)
        {
            this.settings = settings;
            this.popUpFactory = popUpFactory;
        }

        public CollectiblePopUp CreatePopUpAndReturn(Transform parent, CollectibleType collectibleType, int value)
        {
            CollectiblePopUp popUp = popUpFactory.Create();
            // Passing false keeps the prefab's local layout relative to the given parent.
            popUp.transform.SetParent(parent, false);
            popUp.Init(collectibleType, value);
            if (settings.debugOn) Debug.Log("PopUp " + collectibleType + ": " + value);
            return popUp;
        }
    }
}
