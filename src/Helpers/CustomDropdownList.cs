using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Template.Helpers
{
    /// <summary>
    /// A list of text entries with one selected. A click on an entry raises onValueChanged with its
    /// index; the remove button raises onRemoveItem with the selected entry's index. Selecting is
    /// left to the listener, through SelectItem.
    /// </summary>
    public class CustomDropdownList : MonoBehaviour
    {
        public CustomDropdownItem itemPrefab;
        public Transform itemParent;
        public TextMeshProUGUI selectedTxt;
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public UnityEvent<int> onRemoveItem = new UnityEvent<int>();

        public CustomDropdownItem selectedItem;

        List<CustomDropdownItem> items = new List<CustomDropdownItem>();

        public void ClearItems()
        {
            foreach (CustomDropdownItem item in items)
                Destroy(item.gameObject);
            items.Clear();
            selectedItem = null;
        }

        public void AddItems(List<CustomDropdownItem.Settings> newItems)
        {
            foreach (CustomDropdownItem.Settings settings in newItems)
            {
                CustomDropdownItem item = Instantiate(itemPrefab, itemParent);
                item.name = name + "Item" + items.Count;
                item.Init(settings, items.Count, this);
                items.Add(item);
            }
        }

        /// <summary>
        /// An index outside the list selects the first entry.
        /// </summary>
        public void SelectItem(int index)
        {
            selectedItem = index >= 0 && index < items.Count ? items[index] : (items.Count > 0 ? items[0] : null);
            foreach (CustomDropdownItem item in items)
                item.ShowSelected(item == selectedItem);
            selectedTxt.UpdateText(selectedItem != null ? selectedItem.settings.text : "");
        }

        public void ItemClicked(int index)
        {
            onValueChanged.Invoke(index);
        }

        public void RemoveButtonClicked()
        {
            if (selectedItem != null)
                onRemoveItem.Invoke(items.IndexOf(selectedItem));
        }
    }
}
