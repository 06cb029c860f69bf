using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// Small shared helpers for UI updates, data files, lists and checks.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Characters that no common file system takes in a file name.
        /// </summary>
        static readonly char[] invalidFilenameChars = "<>:\"/\\|?*".ToCharArray();

        /// <summary>
        /// A missing text mesh is skipped, so optional labels need no checks at the call.
        /// </summary>
        public static void UpdateText(this TextMeshProUGUI textMesh, string txt)
        {
            if (textMesh != null)
                textMesh.text = txt;
        }

        public static void UpdateSprite(this Image image, Sprite sprite)
        {
            if (image != null)
                image.sprite = sprite;
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Deep copy through a JSON round trip; only serialized fields are copied.
        /// </summary>
        public static T CloneJson<T>(this T source)
        {
            if (source == null)
                return default;
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }

        public static void DebugState(StateFlow stateFlow, string label, Enum state)
        {
            Debug.Log(label + " " + stateFlow + ": " + state);
        }

        /// <summary>
        /// The components found under each parent in turn, inactive ones included, in hierarchy
        /// order.
        /// </summary>
        public static List<T> ChildListMonoBehaviours<T>(List<Transform> parents) where T : MonoBehaviour
        {
            return parents.Where(parent => parent != null).SelectMany(parent => parent.ReturnChildListMonoBehaviour<T>()).ToList();
        }

        public static List<T> ReturnChildListMonoBehaviour<T>(this Transform parent) where T : MonoBehaviour
        {
            return parent.GetComponentsInChildren<T>(true).ToList();
        }

        public static bool IsMobilePlatform(RuntimePlatform platform)
        {
            return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        }

        /// <summary>
        /// With portable set, characters that any common file system refuses count as invalid,
        /// not only those of the running one. An empty name is invalid.
        /// </summary>
        public static bool IsValidFilename(string filename, bool portable)
        {
            if (string.IsNullOrEmpty(filename))
                return false;
            var invalid = portable ? invalidFilenameChars.Concat(Path.GetInvalidFileNameChars()) : Path.GetInvalidFileNameChars();
            return filename.IndexOfAny(invalid.ToArray()) < 0 && !filename.Any(char.IsControl);
        }

        /// <summary>
        /// Path is relative to the Resources folder, without extension; null when it is missing.
        /// </summary>
        public static Sprite LoadResourceSprite(string path)
        {
            Sprite sprite = Resources.Load<Sprite>(path);
            if (sprite == null)
                Debug.LogWarning("Sprite not found: " + path);
            return sprite;
        }

        /// <summary>
        /// Reads a JSON file, from the Resources folder or from disk, into a new object of the
        /// model's type. When the file is missing or unreadable the given model is returned, with a
        /// warning if warnIfMissing is set.
        /// </summary>
        public static T LoadDataModelFromJsonFile<T>(T dataModel, string filePath, bool fromResources, bool warnIfMissing)
        {
            string json = fromResources ? Resources.Load<TextAsset>(filePath)?.text : (File.Exists(filePath) ? File.ReadAllText(filePath) : null);
            if (json == null)
            {
                if (warnIfMissing)
                    Debug.LogWarning("Data file not found: " + filePath);
                return dataModel;
            }
            try
            {
                T loaded = JsonConvert.DeserializeObject<T>(json);
                return loaded != null ? loaded : dataModel;
            }
            catch (JsonException e)
            {
                Debug.LogWarning("Data file " + filePath + " not readable: " + e.Message);
                return dataModel;
            }
        }

        /// <summary>
        /// A graphic whose colour alpha is 0 would stay unseen however its cross-fade alpha goes, so
        /// the colour alpha is set to 1 first and the fade alone decides.
        /// </summary>
        public static void CrossFadeAlphaFixed(this Graphic graphic, float alpha, float duration, bool ignoreTimeScale)
        {
            graphic.color = graphic.color.SetColorAlpha(1f);
            graphic.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
        }

        public static Color SetColorAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        public static T RandomOption<T>(this List<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Count randomly chosen items; keepOrder leaves them in the list's order, else they come
        /// in random order. Count is capped at the list size.
        /// </summary>
        public static List<T> ReturnRandomSubList<T>(this List<T> list, int count, bool keepOrder)
        {
            var indexes = Enumerable.Range(0, list.Count).OrderBy(index => UnityEngine.Random.Range(0f, 1f)).Take(count);
            if (keepOrder)
                indexes = indexes.OrderBy(index => index);
            return indexes.Select(index => list[index]).ToList();
        }
    }
}
