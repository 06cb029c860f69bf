/*
 * Serializable record holding an id, title and description keys, a sprite and an fxItem string.
 */
using System;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.WhoIs
{
    [Serializable]
    public class BackgroundItem
    {
        public int id;
        public string titleKey;
        public string descriptionKey;
        public Sprite sprite;
        public string fxItem;
    }
}
