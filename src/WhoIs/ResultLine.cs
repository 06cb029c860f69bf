/*
 * Writes a label and a value into the line's two text fields and shows or hides the line; the
 * label and the value are set separately, so either can change without the other.
 */
using TMPro;
using UnityEngine;
using Template.Helpers;

namespace Template.WhoIs
{
    /// <summary>
    /// One labelled value on the results panel, found by description.
    /// </summary>
    public class ResultLine : MonoBehaviour
    {
        public string description;
        public TextMeshProUGUI labelTxt;
        public TextMeshProUGUI valueTxt;

        public void UpdateValue(string value)
        {
            valueTxt.UpdateText(value);
        }

        public void UpdateLabel(string txt)
        {
            labelTxt.UpdateText(txt);
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }
    }
}
