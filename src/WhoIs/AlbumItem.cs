/*
 * One album slot that shows either an empty placeholder with a localized "complete unit" prompt
 * or, once filled, the unit's localized title and sprite. Album calls Init to bind the data and
 * state, then Show to reveal the slot with a fade.
 */
using TMPro;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
namespace Template.WhoIs
{
    public class AlbumItem : MonoBehaviour
    {
        public Image slotImage;
        public TextMeshProUGUI slotText;
        public Image contentImage;
        public TextMeshProUGUI contentText;
        public Sprite slotSprite;
        [HideInInspector]
        public BackgroundItem backgroundItem;
        private AlbumItemState currentState = AlbumItemState.empty;
        private Localization localization;
        private LevelManager levelManager;
        [Inject]
        public void Construct(Localization localization, LevelManager levelManager)
        {
            this.localization = localization;
            this.levelManager = levelManager;
        }
        /// <summary>
        /// Filled slots take the item's localized title and sprite. Empty slots get a prompt built
        /// by formatting the unit-title key pattern with unitId and then localizing the result.
        /// </summary>
        public void Init(BackgroundItem backgroundItem, AlbumItemState albumItemState, int unitId)
        {
            this.backgroundItem = backgroundItem;
            SetStatus(albumItemState);
            if (albumItemState == AlbumItemState.filled)
            {
                Tools.UpdateText(contentText, localization.Txt(backgroundItem.titleKey));
                Tools.UpdateSprite(contentImage, backgroundItem.sprite);
            }
            else
            {
                UpdateSlotText(localization.Txt(string.Format(levelManager.settings.baseUnitTitleLocaleKey, unitId)));
            }
        }
        public void SetStatus(AlbumItemState albumItemState)
        {
            // Empty activates only the slot image and filled only the content image.
            // ForceUpdateCanvases rebuilds the layout at once, so the swap is in place before the
            // slot is revealed.
            currentState = albumItemState;
            slotImage.gameObject.SetActive(currentState == AlbumItemState.empty);
            contentImage.gameObject.SetActive(currentState == AlbumItemState.filled);
            Canvas.ForceUpdateCanvases();
        }
        public void UpdateSlotText(string unit)
        {
            Tools.UpdateText(slotText, string.Format(localization.Txt("complete-unit"), unit));
        }
        /// <summary>
        /// Hiding just deactivates the object. Showing fades the element that matches the current
        /// state to full alpha over itemShowDuration seconds.
        /// </summary>
        public void Show(bool enable, float itemShowDuration = 0.3f)
        {
            gameObject.SetActive(enable);
            if (enable)
            {
                if (currentState == AlbumItemState.empty)
                {
                    slotText.CrossFadeAlphaFixed(1f, itemShowDuration, true);
                }
                else if (currentState == AlbumItemState.filled)
                {
                    contentImage.CrossFadeAlphaFixed(1f, itemShowDuration, true);
                }
            }
        }
        /// <summary>
        /// Reads backgroundItem, so Init must have run first.
        /// </summary>
        public override string ToString()
        {
            return backgroundItem.id.ToString();
        }
    }
}
