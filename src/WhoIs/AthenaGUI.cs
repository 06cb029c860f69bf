using UnityEngine.UI;
using Template.Helpers;
using Zenject;

namespace Template.WhoIs
{
    /// <summary>
    /// The image helper; its option can show a preview of the question's helper image.
    /// </summary>
    public class AthenaGUI : HelperGUI
    {
        public Image optionImage;

        DataManager dataManager;

        [Inject]
        public void Construct(DataManager dataManager)
        {
            this.dataManager = dataManager;
        }

        public void UpdateHelperOptionImage(string spriteName)
        {
            optionImage.UpdateSprite(Tools.LoadResourceSprite(dataManager.ReturnFolderPath(PathFolderType.images) + spriteName));
        }
    }
}
