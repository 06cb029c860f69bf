using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// Moves the selection to the next active selectable when Tab is pressed, in screen order: top
    /// to bottom, then left to right.
    /// </summary>
    public class UITabNavigator : MonoBehaviour
    {
        public List<Selectable> selectables = new List<Selectable>();

        public void SortSelectables()
        {
            selectables = selectables.OrderByDescending(item => item.transform.localPosition.y).ThenBy(item => item.transform.localPosition.x).ToList();
        }

        void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Tab))
                return;

            var active = selectables.Where(item => item != null && item.gameObject.activeInHierarchy && item.interactable).ToList();
            if (active.Any())
                active[(active.IndexOf(Selectable.current) + 1) % active.Count].Select();
        }
    }
}
