/*
 * Each item binds one avatar to a picker entry. Init stores the avatar and shows its name and
 * sprite. ButtonClicked hands the whole item to the injected AvatarPanel, which reads the avatar
 * back from it. Items are built through the nested Factory, which AvatarPanel.CreateAvatars uses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// One avatar to pick; a click reports it to the avatar panel.
    /// </summary>
    public class AvatarItem : MonoBehaviour
    {
        public TextMeshProUGUI nameTxt;
        public Image avatarImage;
        public AvatarOptions.Avatar avatar;

        AvatarPanel avatarPanel;

        [Inject]
        public void Construct(AvatarPanel avatarPanel)
        {
            this.avatarPanel = avatarPanel;
        }

        public void Init(AvatarOptions.Avatar avatar)
        {
            this.avatar = avatar;
            nameTxt.UpdateText(avatar.name);
            avatarImage.UpdateSprite(avatar.sprite);
        }

        public void ButtonClicked()
        {
            avatarPanel.AvatarSelected(this);
        }

        public class Factory : PlaceholderFactory<AvatarItem> { }
    }
}
