/*
 * CreateAvatars destroys the old items, then makes one item through the factory for each avatar
 * from AvatarManager, parented under itemParent. An item's click comes back as AvatarSelected,
 * which stores the avatar, hides the panel and runs the action given to SetNextAction, if one was
 * set. The action is read only at the moment of the click, so SetNextAction can be called at any
 * time before it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// Lets a new player pick an avatar, an AvatarItem each; the pick becomes selectedAvatar, the
    /// panel closes and the next action runs.
    /// </summary>
    public class AvatarPanel : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject avatarItemPrefab;
        }

        public Transform itemParent;
        public AvatarOptions.Avatar selectedAvatar;

        NextAction nextAction;
        Settings settings;
        AvatarManager avatarManager;
        AvatarItem.Factory avatarItemFactory;
        List<AvatarItem> items = new List<AvatarItem>();

        [Inject]
        public void Construct(Settings settings, AvatarManager avatarManager, AvatarItem.Factory avatarItemFactory)
        {
            this.settings = settings;
            this.avatarManager = avatarManager;
            this.avatarItemFactory = avatarItemFactory;
        }

        public void SetNextAction(NextAction nextAction)
        {
            this.nextAction = nextAction;
        }

        /// <summary>
        /// Rebuilds the items and clears the last pick.
        /// </summary>
        public void CreateAvatars()
        {
            // The old items are destroyed before new ones are made, so calling this again does not
            // pile up items, and the list is cleared so that it holds only the new ones.
            foreach (AvatarItem item in items)
                Destroy(item.gameObject);
            items.Clear();
            selectedAvatar = null;

            foreach (AvatarOptions.Avatar avatar in avatarManager.ReturnAvatars())
            {
                AvatarItem item = avatarItemFactory.Create();
                // Passing false keeps the item's local layout values instead of its world
                // position, so the item sits where the parent's layout puts it.
                item.transform.SetParent(itemParent, false);
                item.name = "avatar-" + avatar.id;
                item.Init(avatar);
                items.Add(item);
            }
        }

        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void AvatarSelected(AvatarItem avatarItem)
        {
            if (settings.debugOn) Debug.Log("Avatar: " + avatarItem.avatar.name);

            selectedAvatar = avatarItem.avatar;
            ShowPanel(false);
            // With no action set, the pick is only stored and the panel closed.
            if (nextAction != null)
                nextAction.InvokeAction();
        }
    }
}
