using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// One entry of a CustomDropdownList; a click reports its index to the list.
    /// </summary>
    public class CustomDropdownItem : MonoBehaviour
    {
        [System.Serializable]
        public class Settings : Info
        {
            public string text;

            /// <summary>
            /// The text shown is also the entry's description.
            /// </summary>
            public Settings(string text)
            {
                this.text = text;
                description = text;
            }
        }

        public Settings settings;
        public TextMeshProUGUI itemTxt;
        public GameObject selectedMark;

        int index;
        CustomDropdownList dropdownList;

        public void Init(Settings settings, int index, CustomDropdownList dropdownList)
        {
            this.settings = settings;
            this.index = index;
            this.dropdownList = dropdownList;
            itemTxt.UpdateText(settings.text);
            ShowSelected(false);
        }

        public void ShowSelected(bool enable)
        {
            if (selectedMark != null)
                selectedMark.SetActive(enable);
        }

        public void ItemClicked()
        {
            dropdownList.ItemClicked(index);
        }
    }
}
