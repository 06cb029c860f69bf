/*
 * Drives a paged album of unit postcards shown inside a flippable book. Pages are numbered from
 * zero, and each page covers the one-based background item ids starting at page * itemsPerPages +
 * 1. A page-button click locks both buttons, records the turn direction, hides the items and asks
 * autoFlip to turn the page. PageFlipped then moves the index by one, and SetActivePage rebuilds
 * the page through a coroutine that reveals the items one by one. Only at the end of that
 * coroutine is the direction cleared and the buttons re-enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Template.Helpers;
namespace Template.WhoIs
{
    public class Album : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public int itemsPerPages;
            public float itemShowDelay;
            public float itemShowDuration;
            public AudioClip flippingSound;
        }
        /// <summary>
        /// itemsPerPages must be non-zero, because CountTotalPages divides by it.
        /// </summary>
        public Settings settings = new Settings();
        private int totalPages = 1;
        public enum PageSide { none, left, right };
        public GameObject itemParent;
        public TextMeshProUGUI pageTxt;
        public Button prevPageButton;
        public Button nextPageButton;
        public List<AlbumItem> albumItems = new List<AlbumItem>();
        public Book book;
        public AutoFlip autoFlip;
        public int activePageIndex = 0;
        public int[] activeContentIds;
        /// <summary>
        /// Set to left or right by a page-button handler before the flip, read by PageFlipped, and
        /// reset to none when the page's items finish showing.
        /// </summary>
        PageSide pageSide = PageSide.none;
        PostcardPanel postcardPanel;
        ContentManager contentManager;
        LoginManager loginManager;
        SceneStateManager sceneStateManager;
        Localization localization;
        AudioManager audioManager;

        [Inject]
        public void Construct(PostcardPanel postcardPanel, ContentManager contentManager, LoginManager loginManager, SceneStateManager sceneStateManager, Localization localization, AudioManager audioManager)
        {
            this.postcardPanel = postcardPanel;
            this.contentManager = contentManager;
            this.loginManager = loginManager;
            this.sceneStateManager = sceneStateManager;
            this.localization = localization;
            this.audioManager = audioManager;
        }
        #region Methods
        /// <summary>
        /// Resets the book to its first page, hides every item and locks both buttons, then builds
        /// the page at the current activePageIndex. The buttons come back only when the reveal
        /// sequence ends.
        /// </summary>
        public void InitAlbum()
        {
            totalPages = CountTotalPages();
            book.currentPage = 0;
            ShowAlbumItems(false);
            SetButtons(false, false);
            SetActivePage(activePageIndex);

        }
        /// <summary>
        /// Ceiling division of the item count by the page size: 10 items at 4 per page give 10 / 4
        /// = 2 full pages, plus 1 for the remainder of 2, so 3 pages.
        /// </summary>
        public int CountTotalPages()
        {
            return (postcardPanel.backgroundItems.Count / settings.itemsPerPages) + ((postcardPanel.backgroundItems.Count % settings.itemsPerPages > 0) ? 1 : 0);
        }
        /// <summary>
        /// activePageIndex is stored first because SetActiveContentIds reads the field rather than
        /// its argument.
        /// </summary>
        public void SetActivePage(int pageIndex)
        {
            activePageIndex = pageIndex;
            activeContentIds = SetActiveContentIds(pageIndex);
            UpdateAlbumItems(activeContentIds);
            UpdatePageText(pageIndex, totalPages);
        }
        /// <summary>
        /// Fills a four-entry array with consecutive one-based ids, so page 1 at 4 per page yields
        /// 5, 6, 7, 8. When the first id lies past the last background item, the array stays all
        /// zeros. Ids beyond the item count are still written and are filtered out in
        /// UpdateAlbumItemsSeq.
        /// </summary>
        private int[] SetActiveContentIds(int page)
        {
            int[] pageContentIds = new int[4];
            int firstIdOnPage = (activePageIndex * settings.itemsPerPages) + 1;
            if (firstIdOnPage <= postcardPanel.backgroundItems.Count)
            {
                int index = 0;
                for (int i = firstIdOnPage; i < firstIdOnPage + settings.itemsPerPages; i++)
                {
                    pageContentIds[index++] = i;
                }
            }
            return pageContentIds;
        }
        private void UpdateAlbumItems(int[] contentIds)
        {
            MainThreadDispatcher.StartCoroutine(UpdateAlbumItemsSeq(contentIds));
        }
        /// <summary>
        /// Pairs slot i with contentIds[i]. A slot is initialised and shown only when its id is
        /// within the background item count and the user's data has levels for that unit; otherwise
        /// it is hidden. Completed units are shown filled and the rest empty. Each slot waits
        /// itemShowDelay before the next one, so 4 slots at 0.1 s take about 0.4 s before the
        /// buttons unlock.
        /// </summary>
        IEnumerator UpdateAlbumItemsSeq(int[] contentIds)
        {
            for (int i = 0; i < albumItems.Count; i++)
            {
                int contentId = contentIds[i];
                bool hasItem = contentId <= postcardPanel.backgroundItems.Count;
                bool unitExist = loginManager.activeUserData.ReturnLevelsByUnitId(contentId) != null;
                if ((hasItem) && (unitExist))
                {
                    albumItems[i].Init(postcardPanel.ReturnBackgroundById(contentId), (loginManager.activeUserData.IsUnitCompleted(contentId)) ? AlbumItemState.filled : AlbumItemState.empty, contentId);
                }
                albumItems[i].Show((hasItem) && (unitExist), settings.itemShowDuration);
                yield return new WaitForSeconds(settings.itemShowDelay);
            }
            pageSide = PageSide.none;
            SetButtons(PrevPageExists(), NextPageExists());
        }
        private void ShowAlbumItems(bool enable)
        {
            foreach (AlbumItem albumItem in albumItems)
            {
                if (albumItem != null)
                {
                    albumItem.Show(enable, settings.itemShowDuration);
                }
            }
        }
        public void UpdatePageText(int activePageIndex, int totalPages)
        {
            pageTxt.text = (activePageIndex + 1).ToString() + " " + localization.Txt("of") + " " + totalPages.ToString();
        }
        /// <summary>
        /// Locking the buttons and hiding the items before the flip keeps a second click from
        /// starting another turn. PageFlipped completes the move.
        /// </summary>
        public void PrevPageButtonClicked()
        {
            if (PrevPageExists())
            {
                PlayFlippingSound();
                SetButtons(false, false);
                pageSide = PageSide.left;
                ShowAlbumItems(false);
                autoFlip.FlipLeftPage();
            }
        }
        public void NextPageButtonClicked()
        {
            if (NextPageExists())
            {
                PlayFlippingSound();
                SetButtons(false, false);
                pageSide = PageSide.right;
                ShowAlbumItems(false);
                autoFlip.FlipRightPage();
            }
        }
        /// <summary>
        /// Steps one page in the direction recorded by the last click, re-checking the bound so the
        /// index stays within 0..totalPages-1. While pageSide is none, nothing changes.
        /// </summary>
        public void PageFlipped()
        {
            if ((pageSide == PageSide.left) && (PrevPageExists()))
            {
                SetActivePage(activePageIndex - 1);
            }
            else if ((pageSide == PageSide.right) && (NextPageExists()))
            {
                SetActivePage(activePageIndex + 1);
            }
        }
        private void SetButtons(bool interactableLeft, bool interactableRight)
        {
            nextPageButton.interactable = interactableRight;
            prevPageButton.interactable = interactableLeft;
        }
        bool PrevPageExists()
        {
            return activePageIndex > 0;
        }
        bool NextPageExists()
        {
            // True while a later page exists. With 3 pages, index 1 gives 3 <= 3 (true) and index
            // 2 gives 4 <= 3 (false).
            return (activePageIndex + 2) <= totalPages;
        }
        public int TotalUnlockedItems()
        {
            return loginManager.activeUserData.levels.Where(x => (x.status != LevelStatus.incomplete.ToString())).ToList().Count;
        }
        public void AlbumItemClicked(int itemIndex)
        {
            if (settings.debugOn) { Debug.Log("Album item: " + itemIndex.ToString() + ", clicked"); }
            // An index at or past the slot count yields null and only logs a warning.
            AlbumItem albumItem = (itemIndex < albumItems.Count) ? albumItems[itemIndex] : null;
            if (albumItem != null)
            {
                sceneStateManager.PlayerEvent("AlbumItemClicked", albumItem);
            }
            else
            {
                Debug.LogWarning("Missing albumItem with index: " + itemIndex.ToString());
            }
        }
        public void PlayFlippingSound()
        {
            audioManager.PlayEffectImmediately(settings.flippingSound, true);
        }
        #endregion Methods
    }
}
