/*
 * Runs a postcard reveal: a background sprite with a localized title and description is first
 * shown gray and dimmed, then fades into colour, followed by the title, an optional description
 * and the buttons. ResetBackground must run first to pick the item by id and set the gray state.
 * FadeInBackground then runs a timed sequence whose delays are chained so each element appears
 * after the previous one. The gray level is a named float on a per-instance copy of the starting
 * material. The buttons leave the panel through a scene state event inside a level, or by
 * returning to a menu panel outside one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using Zenject;
using UniRx;
using Template.Helpers;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine;

namespace Template.WhoIs
{
    public class PostcardPanel : MonoBehaviour
    {
        public Image backgroundImage;
        public TextMeshProUGUI titleTxt;
        public Image descriptionPanel;
        public TextMeshProUGUI descriptionTxt;
        public GameObject collectionButton;
        public GameObject backButton;
        public ScrollGUI scrollGUI;

        /// <summary>
        /// Read only when back is clicked inside a level, where it picks which player event is
        /// sent.
        /// </summary>
        public bool completedCollectionForFirstTime;

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string spriteBaseName;
            public string materialPropertyName;
            public float ingameColorAlpha;
            public float fadeBackgroundDelay;
            public float fadeColorStepValue;
            public float fadeColorStepDelay;
            public float fadeColorEndDelay;
            public bool showDescriptionOnWin;
            public float descriptionAlpha;
            public float fadeDescriptionDuration;
            public float ButtonShowDelay;
            public float fadeOutAudioFxStep;
            public Material startingMaterial;
            public string collectionPanel;
        }

        /// <summary>
        /// Looked up by id with FirstOrDefault, so with duplicate ids the first entry wins and an
        /// unknown id yields null.
        /// </summary>
        public List<BackgroundItem> backgroundItems = new List<BackgroundItem>();

        public Settings settings = new Settings();

        /// <summary>
        /// Set by ResetBackground. It decides whether the description shows, whether the collection
        /// button is added and where the back button leads.
        /// </summary>
        bool inGame;
        /// <summary>
        /// Null when the requested id is not in backgroundItems; FadeBackground checks this before
        /// playing the item's fx.
        /// </summary>
        BackgroundItem activeBackgroundItem;
        /// <summary>
        /// A copy of settings.startingMaterial, so gray changes made through SetGrayValue affect
        /// only this panel's image and not the shared asset.
        /// </summary>
        Material tempMaterial;

        SceneStateManager sceneStateManager;
        AnimHelper animHelper;
        Localization localization;
        FxManager fxManager;
        MenuManager menuManager;

        [Inject]public void Construct(SceneStateManager sceneStateManager, AnimHelper animHelper, Localization localization, FxManager fxManager, MenuManager menuManager)
        {
            this.sceneStateManager = sceneStateManager;
            this.animHelper = animHelper;
            this.localization = localization;
            this.fxManager = fxManager;
            this.menuManager = menuManager;
            // The material copy is created here so GetGrayValue and SetGrayValue have a material
            // to work on; settings.startingMaterial must already be assigned.
            InitMaterial();
        }

        void InitMaterial()
        {  
            tempMaterial = new Material(settings.startingMaterial);
            backgroundImage.material = tempMaterial;
        }
        
        /// <summary>
        /// Reset background and restore base properties
        /// </summary>
        /// <param name="id">id get from BackPackItem for example</param>
        /// <param name="showCard">set active</param>
        public void ResetBackground(int id, bool showCard = true, bool inGame = true)
        {
            this.inGame = inGame;
            // Everything is hidden first so nothing from an earlier reveal stays visible; with
            // showCard false the panel stays in this hidden state.
            ShowBackground(false);
            ShowTitleText(false);
            ShowDescription(false); 
            HideButtons();           

            if (showCard)
            {
                activeBackgroundItem = ReturnBackgroundById(id);

                if (activeBackgroundItem != null)
                {
                    UpdateBackgroundSprite(activeBackgroundItem.sprite);
                    UpdateTitleText(localization.Txt(activeBackgroundItem.titleKey));
                    UpdateDescriptionText(localization.Txt(activeBackgroundItem.descriptionKey));
                }
                else
                {
                    // Execution continues, so the sprite and texts of the previously shown item
                    // stay in place.
                    Debug.LogWarning("BackgroundItem with id: " + id + " missing");
                }

                // Gray maps to a shader value of 1, and ingameColorAlpha dims the image until the
                // fade-in.
                SetBackgroundColorStateImmediate(ColorState.gray);
                SetBackgroundAlpha(settings.ingameColorAlpha);
                ShowBackground(true);
            }
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void ShowBackground(bool enable)
        {
            if (backgroundImage != null)
                backgroundImage.gameObject.SetActive(enable);
        }

        public void ShowTitleText(bool enable)
        {
            if (titleTxt != null)
                titleTxt.gameObject.SetActive(enable);
        }

        public void ShowDescription(bool enable)
        {
            scrollGUI.ToggleImmediate(enable);
            descriptionTxt.gameObject.SetActive(enable);
        }

        public void UpdateBackgroundSprite(Sprite sprite)
        {
            backgroundImage.UpdateSprite(sprite);
        }
        
        public void SetBackgroundColorStateImmediate(ColorState colorState)
        {
            // Gray maps to 1 and every other state maps to 0.
            SetGrayValue(colorState == ColorState.gray ? 1 : 0);
        }

        public void SetBackgroundAlpha(float alpha)
        {
            // Only alpha changes; the RGB tint is kept.
            backgroundImage.color = backgroundImage.color.SetColorAlpha(alpha);
        }

        public void FadeInBackground()
        {
            StartCoroutine(FadeBackground(settings.fadeBackgroundDelay));
        }

        IEnumerator FadeBackground(float startDelay)
        {
            yield return new WaitForSeconds(startDelay);

            FadeBackgroundSprite(ColorState.colored);

            // This is the time the colour fade needs to step from 1 to 0. For example, a step
            // value of 0.1 with a step delay of 0.05 gives 10 steps × 0.05 = 0.5 s, so the title
            // fades in over the same span.
            float titleTxtDelay = (1f / settings.fadeColorStepValue) * settings.fadeColorStepDelay;
            FadeGraphicWithDelay(0, titleTxt, 1, titleTxtDelay, false);

            animHelper.FadeImage(backgroundImage, 0, 0.1f, true);

            if (activeBackgroundItem != null && !activeBackgroundItem.fxItem.IsNullOrEmpty())
                fxManager.PlayFx(activeBackgroundItem.fxItem);

            // The description waits for the colour fade plus fadeColorEndDelay, for example 0.5 +
            // 0.2 = 0.7 s.
            float descriptionShowDelay = titleTxtDelay + settings.fadeColorEndDelay;

            // Outside a level the description is always shown; inside a level it is shown only if
            // showDescriptionOnWin is set.
            bool showDescription = settings.showDescriptionOnWin || !inGame;

            if (showDescription)
            {
                scrollGUI.Toggle(descriptionShowDelay);                
                FadeGraphicWithDelay(descriptionShowDelay, descriptionTxt, 1, settings.fadeDescriptionDuration, false);               
            }

            // For example, 0.7 plus a description duration of 1 plus a ButtonShowDelay of 0.5
            // gives 2.2 s; without the description it would be 1.2 s.
            float buttonShowDelay = descriptionShowDelay +
                (showDescription ? settings.fadeDescriptionDuration : 0) + settings.ButtonShowDelay;
            
            ShowButtonsDelayed(buttonShowDelay, true, inGame);
        }

        public void FadeBackgroundSprite(ColorState colorState)
        {
            // UniRx's MainThreadDispatcher runs the coroutine on its own object, so deactivating
            // this panel does not stop it.
            MainThreadDispatcher.StartCoroutine(FadeBackgroundSpriteSeq(colorState));
        }

        IEnumerator FadeBackgroundSpriteSeq(ColorState colorState)
        {
            // Each loop moves the value by fadeColorStepValue per step and stops once it crosses
            // the bound. The final value can pass 1 or 0 when the step does not divide the range
            // evenly. The step value must be positive for the loop to end.
            if (colorState == ColorState.gray)
            {
                while (GetGrayValue() < 1)
                {
                    SetGrayValue(GetGrayValue() + settings.fadeColorStepValue);
                    yield return new WaitForSeconds(settings.fadeColorStepDelay);
                }
            }
            else
            {
                while (GetGrayValue() > 0)
                {
                    SetGrayValue(GetGrayValue() - settings.fadeColorStepValue);
                    yield return new WaitForSeconds(settings.fadeColorStepDelay);
                }
            }
        }

        public void UpdateTitleText( string txt)
        {
            titleTxt.UpdateText(txt);
        }

        public void UpdateDescriptionText(string txt)
        {
            descriptionTxt.UpdateText(txt);
        }

        public void FadeGraphicWithDelay(float delay, Graphic graphic, float alpha, float duration, bool ignoreTimeScale)
        {
            MainThreadDispatcher.StartCoroutine(FadeGraphicSeq(delay, graphic, alpha, duration, ignoreTimeScale));
        }

        IEnumerator FadeGraphicSeq(float delay, Graphic graphic, float alpha, float duration, bool ignoreTimeScale)
        {
            yield return new WaitForSeconds(delay);
            
            // With a target alpha of 0, the object is switched off at once instead of after the
            // crossfade.
            graphic.gameObject.SetActive(alpha > 0);

            graphic.CrossFadeAlphaFixed(alpha, duration, ignoreTimeScale);
        }

        void HideButtons()
        {
            backButton.SetActive(false);
            collectionButton.SetActive(false);
        }
        
        /// <summary>
        /// ShowButtons after delayed time
        /// </summary>
        void ShowButtonsDelayed(float delay, bool enable, bool inGame)
        {
            // The string must match the name of ShowButtonCompleted on this object, which adds the
            // collection button in a level only; outside one, back already leads to the collection.
            animHelper.ActivateGameObjectsDelayed(
                delay, 
                0, 
                enable,  
                inGame ? gameObject : null, 
                "ShowButtonCompleted", 
                backButton);
        }

        /// <summary>
        /// Called by name from ShowButtonsDelayed once the back button is shown, and only inside a
        /// level. It shows the collection button after a further ButtonShowDelay.
        /// </summary>
        public void ShowButtonCompleted()
        {
            animHelper.ActivateGameObjectsDelayed(settings.ButtonShowDelay, 0, true, null, null, collectionButton);
        }

        #region  Button Send
        //Collection Button
        public void CollectionButtonClicked()
        {
            DisableBackground();
            // The panel is hidden and its fx cleared before the scene moves to the collection
            // state.
            sceneStateManager.ChangeState(SceneStates.collection);
        }

        //Back Button -> SendEventBack
        public void BackButtonClicked()
        {            
            // This clears the fx and hides the panel before navigating, so it is not left showing
            // on either path.
            DisableBackground();
            menuManager.PlayDefaultUIButtonSound();

            //if playing inGame: back to LevelMenu
            if (inGame)
                sceneStateManager.PlayerEvent(completedCollectionForFirstTime ? "CompletedCollectionForFirstTime" : "ToLevelSelection");

            //if playin in MenuScene: back to CollectionPanel
            else
                menuManager.ActivatePanel(settings.collectionPanel, false, false);
        }
        #endregion

        public void DisableBackground()
        {
            // Stops any fx started by FadeBackground for the active item.
            fxManager.ClearFx();
            Show(false);
            HideButtons();
        }

        float GetGrayValue()
        {
            // This reads the material assigned in InitMaterial, under the shader property named in
            // settings.
            return backgroundImage.material.GetFloat(settings.materialPropertyName);
        }

        void SetGrayValue(float value)
        {
            backgroundImage.material.SetFloat(settings.materialPropertyName, value);
        }

        public BackgroundItem ReturnBackgroundById(int id)
        {
            // Returns null when no item has this id; ResetBackground logs a warning in that case.
            return backgroundItems.FirstOrDefault(item => item.id == id);
        }
    }
}
