/*
 * Builds the game's object tree in code and, while building, records two things: which objects
 * must start hidden and which components go into the container. Obj and Add are the recording
 * points: Obj with shown false queues an object for HideStartHidden, and Add with a bind flag or
 * an id queues a component for Bind. Game calls BuildPrefabs, Build, Bind and HideStartHidden in
 * that order. Build's builders use fields set earlier in it (menuEvents, menuManager) and prefabs
 * from BuildPrefabs. Buttons get listeners that raise menu events, call panel methods or run
 * lambdas, in the order given.
 */
using System.Collections.Generic;
using System.Linq;
using Template.Client;
using Template.Helpers;
using Template.WhoIs;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace WhoIs.Example
{
    /// <summary>
    /// The game's scene as the Unity scene file would hold it: every object the game's code is
    /// injected with or looks up, their inspector fields, each button wired to what the scene would
    /// call, and the prefabs the factories copy. Objects are built shown, so that injection finds
    /// their parts as Unity's would, and those saved hidden are hidden before the scene loads.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Keyed by prefab name. BuildPrefabs fills it; later builders and the settings converter
        /// read it. A name registered twice keeps the last prefab.
        /// </summary>
        public readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Objects created shown and deactivated only by HideStartHidden; deactivating one hides
        /// its whole subtree.
        /// </summary>
        readonly List<GameObject> hiddenAtStart = new List<GameObject>();
        /// <summary>
        /// Each component is paired with an optional Zenject id; a null id binds by type only.
        /// </summary>
        readonly List<(object component, object id)> bindings = new List<(object, object)>();

        /// <summary>
        /// Created in Build on the Contexts root; Game installs them into its SceneContext.
        /// </summary>
        public ProjectInstaller projectInstaller;
        public GameInstaller gameInstaller;
        public SceneStateInstaller sceneStateInstaller;

        /// <summary>
        /// menuEvents is set before BuildServices, which makes the timer's listener from it, and is
        /// used by every MenuButton. menuManager is the parent of most panels, so it must exist
        /// before the panel builders.
        /// </summary>
        MenuEvents menuEvents;
        MenuManager menuManager;
        Transform menuCommon;

        /// <summary>
        /// SetParent with worldPositionStays false keeps the local values as set; a null parent
        /// makes a root. A hidden object stays active until HideStartHidden runs.
        /// </summary>
        GameObject Obj(string name, Transform parent, bool shown = true)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            if (!shown)
                hiddenAtStart.Add(go);
            return go;
        }

        /// <summary>
        /// bind alone binds by type; an id binds by type plus id; with neither, the component is
        /// only added.
        /// </summary>
        T Add<T>(GameObject go, object bindId = null, bool bind = false) where T : Component
        {
            var component = go.AddComponent<T>();
            if (bind || bindId != null)
                bindings.Add((component, bindId));
            return component;
        }

        /// <summary>
        /// The object's name is the text's name, so Find and Text reach it by that name.
        /// </summary>
        TextMeshProUGUI Text(string name, Transform parent, string text = "", bool shown = true)
        {
            var textMesh = Obj(name, parent, shown).AddComponent<TextMeshProUGUI>();
            textMesh.text = text;
            return textMesh;
        }

        /// <summary>
        /// With no sprite, Show prints no image line for this object.
        /// </summary>
        Image Img(string name, Transform parent, string sprite = null, bool shown = true)
        {
            var image = Obj(name, parent, shown).AddComponent<Image>();
            if (sprite != null)
                image.sprite = new Sprite(sprite);
            return image;
        }

        /// <summary>
        /// The label is a child text named NAME+Label, which Show prints as the button's label. The
        /// listeners are added in the given order and run in that order on each click.
        /// </summary>
        Button Btn(string name, Transform parent, string label, params UnityAction[] onClick)
        {
            var go = Obj(name, parent);
            var button = go.AddComponent<Button>();
            button.image = go.AddComponent<Image>();
            Text(name + "Label", go.transform, label);
            foreach (var call in onClick)
                button.onClick.AddListener(call);
            return button;
        }

        /// <summary>
        /// Panels start hidden; the description is both the object's name and the panel's
        /// description.
        /// </summary>
        MenuPanel Panel(string description, Transform parent)
        {
            var panel = Obj(description, parent, false).AddComponent<MenuPanel>();
            panel.description = description;
            return panel;
        }

        /// <summary>A menu panel item whose button raises the menu event of its description.</summary>
        Button MenuButton(string description, Transform panel)
        {
            // The label starts empty; some callers set it afterwards through the child text.
            var button = Btn(description, panel, "", () => menuEvents.ButtonClicked(description));
            button.gameObject.AddComponent<MenuPanelItem>().description = description;
            return button;
        }

        TextMeshProUGUI MenuText(string description, Transform panel)
        {
            var textMesh = Text(description, panel);
            textMesh.gameObject.AddComponent<MenuPanelItem>().description = description;
            return textMesh;
        }

        /// <summary>
        /// A prefab is a root that is never queued in hiddenAtStart; registering it overwrites any
        /// earlier prefab of the same name.
        /// </summary>
        GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.MakePrefab();
            prefabs[name] = go;
            return go;
        }

        /// <summary>Prefabs come first: the settings assets name them.</summary>
        public void BuildPrefabs()
        {
            // Each list item's button is wired to its own component's handler by method name;
            // nameof keeps that name in step with the handler.
            var languageItem = Prefab("LanguageItem").AddComponent<LanguageItem>();
            languageItem.mainTxt = Text("languageName", languageItem.transform);
            var languageButton = languageItem.gameObject.AddComponent<Button>();
            languageButton.onClick.AddPersistentListener(languageItem, nameof(LanguageItem.ButtonClicked));

            var avatarItem = Prefab("AvatarItem").AddComponent<AvatarItem>();
            avatarItem.nameTxt = Text("avatarName", avatarItem.transform);
            avatarItem.avatarImage = avatarItem.gameObject.AddComponent<Image>();
            avatarItem.gameObject.AddComponent<Button>().onClick.AddPersistentListener(avatarItem, nameof(AvatarItem.ButtonClicked));

            var popUp = Prefab("CollectiblePopUp").AddComponent<CollectiblePopUp>();
            popUp.valueTxt = Text("popUpValue", popUp.transform);
            // A pop-up lives one second; a timer particle flies for half a second.
            popUp.lifeTime = 1f;

            var particle = Prefab("TimerParticle").AddComponent<ParticleTarget>();
            particle.flightTime = 0.5f;

            var sparkle = Prefab("Sparkle");
            Img("sparkleImage", sparkle.transform, "sparkle");

            var fxItem = Prefab("FxItem").AddComponent<FxItem>();
            var spawnerObject = Obj("spawner", fxItem.transform);
            // Deactivated on the spot rather than queued, since the hiddenAtStart queue only
            // affects scene objects during HideStartHidden.
            spawnerObject.SetActive(false);
            fxItem.randomSpawning = spawnerObject.AddComponent<RandomSpawning>();
            // Three loops, a 0.1 to 0.3 second delay between spawns and offsets from 10 to 100.
            // The set's description "sparkles" is the name the postcards' fxItem uses. It
            // references the Sparkle prefab directly, so Sparkle must be built first.
            fxItem.randomSpawning.settings.spawningSets.Add(new RandomSpawning.SpawningSet
            {
                description = "sparkles", startDelay = 0.2f, loops = 3, minSpawnDelay = 0.1f, maxSpawnDelay = 0.3f,
                minRandomPosition = 10, maxRandomPosition = 100, endDelay = 0.5f, destoyOnEnd = true,
                prefabs = new List<GameObject> { sparkle }
            });

            var dropdownItem = Prefab("UserListItem").AddComponent<CustomDropdownItem>();
            dropdownItem.itemTxt = Text("userName", dropdownItem.transform);
            // The selected mark is a "*" text, kept as its GameObject.
            dropdownItem.selectedMark = Text("userSelected", dropdownItem.transform, "*").gameObject;
            dropdownItem.gameObject.AddComponent<Button>().onClick.AddPersistentListener(dropdownItem, nameof(CustomDropdownItem.ItemClicked));
        }

        public void Build()
        {
            // One root holds the three installers, so they are scene components like any other.
            var contexts = Obj("Contexts", null);
            projectInstaller = contexts.AddComponent<ProjectInstaller>();
            gameInstaller = contexts.AddComponent<GameInstaller>();
            sceneStateInstaller = contexts.AddComponent<SceneStateInstaller>();

            // Must come before BuildServices, which wires the timer to it, and before any builder
            // whose buttons raise menu events.
            menuEvents = Add<MenuEvents>(Obj("MenuEvents", null));
            BuildServices();

            // Starts hidden and is bound under the id "menuCommon"; the title text inside it is
            // hidden with it.
            menuCommon = Add<RectTransform>(Obj("menuCommon", null, false), "menuCommon");
            Text("gameTitle", menuCommon, "Who Is?");

            // Bound by type; the menu panels built next are its children.
            menuManager = Add<MenuManager>(Obj("MenuManager", null), bind: true);
            BuildLogin();
            BuildMenu();
            BuildLevelSelection();
            BuildPlay();
            BuildOptions();
            BuildResults();
            BuildCollection();

            // Every panel from here on is a root. Roots come later in the walk order, so Blocker
            // treats them as drawn over the MenuManager panels.
            BuildPostcard();
            BuildNewUser();
            BuildSelectionPanels();
            BuildLanguage();
            BuildDisclaimer();
            BuildConfirm();
        }

        void BuildServices()
        {
            // Three separate sources (music, effects and UI) live as children of the manager, with
            // "click" as the default UI sound.
            var audioManager = Add<AudioManager>(Obj("AudioManager", null), bind: true);
            audioManager.musicSource = Add<AudioSource>(Obj("musicSource", audioManager.transform));
            audioManager.effectsSource = Add<AudioSource>(Obj("effectsSource", audioManager.transform));
            audioManager.uiSource = Add<AudioSource>(Obj("uiSource", audioManager.transform));
            audioManager.defaultUIClick = new AudioClip("click");

            var timer = Add<Timer>(Obj("Timer", null), bind: true);
            // Time-up goes to the menu events rather than straight to a panel.
            timer.onTimeUp.AddListener(menuEvents.TimeUp);

            // Only bound; nothing in the scene references it directly.
            Add<AnimHelper>(Obj("AnimHelper", null), bind: true);
        }

        void BuildLogin()
        {
            var panel = Panel("loginPanel", menuManager.transform).transform;
            MenuText("loginTitle", panel);
            // Bound under the id "logoErasmus". It starts on the English sprite and holds one
            // sprite per language code.
            var logo = Add<LocalizationSprite>(Obj("logoErasmus", panel), "logoErasmus");
            logo.image = logo.gameObject.AddComponent<Image>();
            logo.image.sprite = new Sprite("logo-en");
            logo.languageSprites = new List<SpriteSet>
            {
                new SpriteSet { description = "en", sprite = new Sprite("logo-en") },
                new SpriteSet { description = "es", sprite = new Sprite("logo-es") }
            };

            // The MenuPanelItem sits on the dropdown's own object, so the panel addresses the
            // whole list as "userList".
            var userList = Obj("userList", panel);
            userList.AddComponent<MenuPanelItem>().description = "userList";
            var dropdown = userList.AddComponent<CustomDropdownList>();
            dropdown.selectedTxt = Text("userListSelected", userList.transform);
            dropdown.itemParent = Obj("userListItems", userList.transform).transform;
            dropdown.itemPrefab = prefabs["UserListItem"].GetComponent<CustomDropdownItem>();
            // Picking a user sends the item's index as a menu event; removing one raises the
            // RemoveUser player event with the removed index.
            dropdown.onValueChanged.AddListener(menuEvents.ButtonClickedParameterInt);
            dropdown.onRemoveItem.AddListener(index => menuEvents.PlayerEventInt("RemoveUser", index));
            // Calls the dropdown directly rather than through a menu event.
            Btn("removeUserButton", userList.transform, "Remove user", dropdown.RemoveButtonClicked);

            var nameInput = InputField("playerNameInput", panel);
            var passwordInput = InputField("playerPasswordInput", panel);
            // Sits on the panel object itself and is bound by type. Its order is password, name,
            // then the login button, the only MenuButton created inline.
            var navigator = Add<UITabNavigator>(panel.gameObject, bind: true);
            navigator.selectables = new List<Selectable> { passwordInput, nameInput, MenuButton("loginButton", panel) };
            MenuButton("newUserButton", panel);
            MenuButton("languageButton", panel);
            MenuButton("disclaimerButton", panel);
            MenuButton("loginExitButton", panel);
            // The name field sits above the password field (y 20 against 10), though the navigator
            // lists it second.
            nameInput.transform.localPosition = new Vector3(0, 20, 0);
            passwordInput.transform.localPosition = new Vector3(0, 10, 0);
        }

        TMP_InputField InputField(string description, Transform panel)
        {
            var input = Obj(description, panel).AddComponent<TMP_InputField>();
            input.gameObject.AddComponent<MenuPanelItem>().description = description;
            // The typed value is dropped; only the field's description reaches the menu event.
            input.onValueChanged.AddListener(value => menuEvents.InputFieldValueChanged(description));
            return input;
        }

        void BuildMenu()
        {
            var panel = Panel("menuPanel", menuManager.transform).transform;
            MenuText("menuTitle", panel);
            MenuText("menuUsername", panel);
            MenuButton("playButton", panel);
            MenuButton("menuOptionsButton", panel);
            var helpButton = MenuButton("helpButton", panel);
            MenuButton("logoutButton", panel);
            MenuButton("menuExitButton", panel);
            // The shared blocker is drawn over the login and menu panels and under the panels
            // opened over them with it, such as help.
            menuManager.menuBlocker = Img("menuBlocker", menuManager.transform, shown: false).gameObject;

            var help = Panel("helpPanel", menuManager.transform);
            var info = help.gameObject.AddComponent<InfoPanel>();
            // Only the key is set here; the title text itself is filled by InfoPanel.
            info.settings.titleLocaleKeyVar = "page-of";
            info.titleTxt = Text("helpTitle", help.transform);
            var pages = new[]
            {
                "Pick a level of a unit and answer the questions before the time runs out.",
                "A right answer brings coins and time; a wrong one costs some. Helpers give a hint once a level.",
                "Finish the levels of a unit, unlock its bonus level with coins and win its postcard."
            };
            // Named helpPage1 to helpPage3 and added in order, so item index 0 is the first page.
            for (int i = 0; i < pages.Length; i++)
                info.items.Add(Text("helpPage" + (i + 1), help.transform, pages[i]).gameObject);
            // The page buttons call InfoPanel directly, not through menu events.
            info.prevButton = Btn("helpPrevButton", help.transform, "<", info.PreviousButtonClicked);
            info.nextButton = Btn("helpNextButton", help.transform, ">", info.NextButtonClicked);
            MenuButton("closeHelpButton", help.transform);
            // The help button opens the panel through the menu event, then starts its pages.
            helpButton.onClick.AddListener(info.Init);
        }

        void BuildLevelSelection()
        {
            var panel = Panel("levelSelectionPanel", menuManager.transform).transform;
            MenuText("levelUsername", panel);
            MenuText("coinsTxt", panel);
            MenuText("difficultyTxt", panel);

            var levelManager = Add<LevelManager>(Obj("levelManager", panel), bind: true);
            var unlockPanels = new List<UnlockPanel>();
            // Three units of three levels each, named by pattern: unit2Level3 has the children
            // unit2Level3Txt, unit2Level3Status, unit2Level3Lock and unit2Level3Price.
            for (int u = 1; u <= 3; u++)
            {
                var row = Obj("row" + u, levelManager.transform).transform;
                levelManager.rows.Add(row);
                var unit = Obj("unit" + u, row).AddComponent<Unit>();
                unit.enable = true;
                unit.unitTxt = Text("unit" + u + "Title", unit.transform);
                for (int l = 1; l <= 3; l++)
                {
                    string name = "unit" + u + "Level" + l;
                    var level = Obj(name, unit.transform).AddComponent<Level>();
                    level.unit = unit;
                    level.lessonButton = level.gameObject.AddComponent<Button>();
                    level.lessonButton.image = level.gameObject.AddComponent<Image>();
                    level.lessonButton.onClick.AddListener(level.LevelButtonClicked);
                    level.lessonTxt = Text(name + "Txt", level.transform);
                    // Status starts shown with the completed sprite; the lock and the "30" price
                    // start hidden.
                    level.statusImage = Img(name + "Status", level.transform, "status-completed");
                    level.lockImage = Img(name + "Lock", level.transform, "lock", false);
                    level.unlockCoins = Text(name + "Price", level.transform, "30", false).gameObject;
                    unit.levels.Add(level);
                }
                // Built as hidden roots and moved under levelManager only after the blocker
                // exists. SetParent appends them as last children, so they follow the blocker in
                // the walk order: Blocker treats their buttons as uncovered and the level buttons
                // as covered.
                var unlock = Obj("unit" + u + "UnlockPanel", null, false).AddComponent<UnlockPanel>();
                unlock.unit = unit;
                unlock.messageTxt = Text("unit" + u + "UnlockMessage", unlock.transform);
                // unlock is declared inside the loop body, so each lambda targets its own unit's
                // panel.
                unlock.yesButton = Btn("unit" + u + "UnlockYes", unlock.transform, "Yes", () => unlock.YesNoButtonClicked(true));
                unlock.noButton = Btn("unit" + u + "UnlockNo", unlock.transform, "No", () => unlock.YesNoButtonClicked(false));
                unlock.okButton = Btn("unit" + u + "UnlockOk", unlock.transform, "OK", unlock.OkButtonClicked);
                unit.unlockPanel = unlock;
                unlockPanels.Add(unlock);
            }
            // The blocker covers the levels while an unlock panel, drawn over it, is open.
            levelManager.interactionBlocker = Img("levelBlocker", levelManager.transform, shown: false).gameObject;
            unlockPanels.ForEach(unlock => unlock.transform.SetParent(levelManager.transform, false));

            MenuButton("collectionButton", panel);
            MenuButton("levelBackButton", panel);
        }

        void BuildPlay()
        {
            var playPanel = Panel("playPanel", menuManager.transform);
            var panel = playPanel.transform;
            // A root rather than a child of the hidden play panel, so hiding that panel does not
            // deactivate it.
            var playManager = Add<PlayManager>(Obj("PlayManager", null), bind: true);
            playManager.playPanel = playPanel;

            var levelGUI = Add<LevelGUI>(Obj("levelGUI", panel), bind: true);
            levelGUI.unitTxt = Text("playUnitTxt", levelGUI.transform);
            levelGUI.lessonTxt = Text("playLessonTxt", levelGUI.transform);
            levelGUI.questionNumberTxt = Text("questionNumber", levelGUI.transform);
            levelGUI.levelCoinsParent = Obj("levelCoins", levelGUI.transform);
            Text("levelCoinsLabel", levelGUI.levelCoinsParent.transform, "Coins");
            levelGUI.levelCoinsValueTxt = Text("levelCoinsValue", levelGUI.levelCoinsParent.transform);
            var timerGUI = Add<TimerGUI>(Obj("timerGUI", panel), bind: true);
            timerGUI.timerTxt = Text("timerTxt", timerGUI.transform);
            levelGUI.timerGUI = timerGUI;
            // Bound under the id "timerPopUpPoint" as a position for the timer pop-ups.
            Add<RectTransform>(Obj("timerPopUpPoint", panel), "timerPopUpPoint");
            playManager.timerParticleTarget = Obj("timerParticleTarget", panel).transform;

            var character = Obj("character", panel).AddComponent<CharacterAnimator>();
            character.stateTxt = Text("characterState", character.transform);
            // Idle animations on, using trigger "idle" and half-second steps.
            character.settings = new CharacterAnimator.Settings { useIdleAnimations = true, idleTrigger = "idle", stepDuration = 0.5f };
            playManager.characterAnimator = character;

            var questionGUI = Add<QuestionGUI>(Obj("questionGUI", panel), bind: true);
            questionGUI.scrollGUI = Obj("questionScroll", questionGUI.transform).AddComponent<ScrollGUI>();
            // The question scroll waits 0.2 seconds before opening and takes 0.3 to toggle.
            questionGUI.scrollGUI.settings = new ScrollGUI.Settings { startDelay = 0.2f, toggleDuration = 0.3f };
            questionGUI.scrollGUI.content = Obj("questionScrollContent", questionGUI.scrollGUI.transform);
            questionGUI.questionTxt = Text("questionTxt", questionGUI.scrollGUI.content.transform);

            var answerGUI = Add<AnswerGUI>(Obj("answerGUI", panel), bind: true);
            // Three answers named answer1 to answer3, each with hidden "right" and "wrong" marks.
            for (int i = 1; i <= 3; i++)
            {
                var item = Obj("answer" + i, answerGUI.transform).AddComponent<AnswerItem>();
                item.button = item.gameObject.AddComponent<Button>();
                item.button.onClick.AddListener(item.ButtonClicked);
                item.answerTxt = Text("answer" + i + "Txt", item.transform);
                item.correctMark = Text("answer" + i + "Right", item.transform, "right", false).gameObject;
                item.wrongMark = Text("answer" + i + "Wrong", item.transform, "wrong", false).gameObject;
                answerGUI.answerItems.Add(item);
            }

            var helperManager = Add<HelperManager>(Obj("helperManager", panel), bind: true);
            // Only dionysus gets a float, timeBonusPercent 25; each helper's keys are the prefix
            // for its texts.
            helperManager.helperGUIs.Add(Helper<HelperGUI>("dionysus", helperManager.transform, "help-time", ("timeBonusPercent", 25f)));
            helperManager.helperGUIs.Add(Helper<AthenaGUI>("athena", helperManager.transform, "help-image"));
            helperManager.helperGUIs.Add(Helper<HelperGUI>("hermes", helperManager.transform, "help-answer"));
            // The cast relies on athena being the second helper added.
            var athena = (AthenaGUI)helperManager.helperGUIs[1];
            // helperOptions[0] is the single option Helper just created.
            athena.optionImage = Img("athenaOptionImage", athena.helperOptions[0].transform);

            // Overwrites the empty label MenuButton gave it.
            MenuButton("playOptionsButton", panel).GetComponentInChildren<TextMeshProUGUI>().text = "Options";
            // Shown at start and the play panel's last child, so while it is shown, every earlier
            // play control (answers, helpers, options button) counts as covered for Click.
            playManager.interactionBlocker = Img("playBlocker", panel);
        }

        /// <summary>
        /// keys is a prefix: "help-time" yields help-time-title, help-time-confirm,
        /// help-time-correct and help-time-wrong.
        /// </summary>
        T Helper<T>(string description, Transform parent, string keys, params (string description, float value)[] floats) where T : HelperGUI
        {
            var helper = Obj(description, parent).AddComponent<T>();
            helper.settings = new HelperGUI.Settings { description = description, enable = true };
            var option = Obj(description + "Option", helper.transform).AddComponent<HelperOption>();
            option.parentGUI = helper;
            option.button = option.gameObject.AddComponent<Button>();
            option.button.onClick.AddListener(option.ButtonTriggered);
            option.labelTxt = Text(description + "OptionLabel", option.transform);
            option.settings = new HelperOption.Settings { description = description, titleTxtKey = keys + "-title", confirmationTxtKey = keys + "-confirm", enable = true, available = true };
            // Each (name, value) pair becomes one variable float of the option.
            foreach (var (name, value) in floats)
                option.settings.helperOptionVariableFloats.Add(new HelperOption.HelperOptionVariableFloat { description = name, value = value });
            option.settings.helperOptionVariableTextKeys.Add(new HelperOption.HelperOptionVariableString { description = "correctMessage", value = keys + "-correct" });
            option.settings.helperOptionVariableTextKeys.Add(new HelperOption.HelperOptionVariableString { description = "wrongMessage", value = keys + "-wrong" });
            helper.helperOptions.Add(option);

            // Starts hidden; its three buttons call the helper, not the panel.
            var confirm = Obj(description + "Panel", helper.transform, false).AddComponent<HelperConfirmPanel>();
            confirm.messageTxt = Text(description + "Message", confirm.transform);
            confirm.image = Img(description + "Image", confirm.transform);
            confirm.confirmButton = Btn(description + "Confirm", confirm.transform, "Yes", helper.ConfirmButtonClicked);
            confirm.cancelButton = Btn(description + "Cancel", confirm.transform, "No", helper.CancelButtonClicked);
            confirm.okButton = Btn(description + "Ok", confirm.transform, "OK", helper.OkButtonClicked);
            helper.confirmPanel = confirm;
            return helper;
        }

        void BuildOptions()
        {
            var panel = Panel("optionsPanel", menuManager.transform);
            // Sits on the menu panel object itself and is bound by type.
            var options = Add<OptionsPanel>(panel.gameObject, bind: true);
            // The panel's full-screen backdrop covers the play screen under it.
            Img("optionsBlocker", panel.transform);
            // The toggles come after the shown optionsBlocker in the panel, so they are not
            // covered by it; the play panel is an earlier MenuManager child, so its controls are.
            options.musicToggle = Toggle("musicToggle", panel.transform, "Music", options.MusicToggleChanged);
            options.effectsToggle = Toggle("effectsToggle", panel.transform, "Sound effects", options.EffectsToggleChanged);
            // The options state shows this panel itself, not through the menu manager, so its
            // labels are the scene's own.
            MenuButton("resumeButton", panel.transform).GetComponentInChildren<TextMeshProUGUI>().text = "Resume";
            MenuButton("optionsExitButton", panel.transform).GetComponentInChildren<TextMeshProUGUI>().text = "Leave level";
        }

        Toggle Toggle(string name, Transform parent, string label, UnityAction<bool> onChange)
        {
            // The label child is named NAME+Label; Show prints only the toggle's state and name,
            // not this label.
            var toggle = Obj(name, parent).AddComponent<Toggle>();
            Text(name + "Label", toggle.transform, label);
            toggle.onValueChanged.AddListener(onChange);
            return toggle;
        }

        void BuildResults()
        {
            var panel = Panel("resultsPanel", menuManager.transform);
            var results = Add<ResultsGUI>(panel.gameObject, bind: true);
            results.title = Text("resultsTitle", panel.transform);
            results.background = Img("resultsBackground", panel.transform);
            results.foreground = Img("resultsForeground", panel.transform);
            results.decor = Img("resultsDecor", panel.transform);
            results.particlePoint = Obj("resultsParticlePoint", panel.transform).transform;
            results.resultLinesParent = Obj("resultLines", panel.transform).transform;
            // Seven lines, each named by its description; all but the right and wrong answer lines
            // also go into extraLines.
            var lines = new[]
            {
                ("correctAnswers", "Right answers"), ("wrongAnswers", "Wrong answers"), ("coinsCollected", "Coins collected"),
                ("perfectBonusCoins", "Perfect level bonus"), ("helpPenaltyCoins", "Help penalty"), ("difficultyCoins", "Difficulty bonus"),
                ("coinsEarned", "Coins earned")
            };
            foreach (var (description, label) in lines)
            {
                var line = Obj(description, results.resultLinesParent).AddComponent<ResultLine>();
                line.description = description;
                line.labelTxt = Text(description + "Label", line.transform, label);
                line.valueTxt = Text(description + "Value", line.transform);
                if (description != "correctAnswers" && description != "wrongAnswers")
                    results.extraLines.Add(line);
            }
            // Three star toggles, star1 to star3, with no labels or listeners.
            results.starToggles = Enumerable.Range(1, 3).Select(i => Obj("star" + i, panel.transform).AddComponent<Toggle>()).ToList();
            foreach (var set in new[] { "completedPerfect", "completed", "incomplete" })
                results.resultSets.Add(new ResultsGUI.ResultSet { description = set, background = new Sprite(set + "-background"), foreground = new Sprite(set + "-foreground"), decor = new Sprite(set + "-decor"), particle = set == "incomplete" ? null : prefabs["Sparkle"], audioClip = new AudioClip(set) });
            MenuButton("okButton", panel.transform);
        }

        void BuildCollection()
        {
            var panel = Panel("collectionPanel", menuManager.transform).transform;
            var album = Add<Album>(Obj("album", panel), bind: true);
            album.gameObject.AddComponent<MenuPanelItem>().description = "album";
            // Two items per page, matching the two album items built below.
            album.settings = new Album.Settings { itemsPerPages = 2, itemShowDelay = 0.1f, itemShowDuration = 0.3f, flippingSound = new AudioClip("flip") };
            album.itemParent = Obj("albumItems", album.transform);
            for (int i = 0; i < 2; i++)
            {
                // The for variable is shared across iterations, so without this copy both card
                // lambdas would pass 2; with it, they pass 0 and 1.
                int index = i;
                string name = "albumItem" + (i + 1);
                var item = Obj(name, album.itemParent.transform).AddComponent<AlbumItem>();
                item.slotImage = Img(name + "Slot", item.transform, "slot");
                item.slotText = Text(name + "SlotTxt", item.slotImage.transform);
                item.contentImage = Img(name + "Card", item.transform);
                // Only the card, shown in a filled slot, opens its postcard.
                item.contentImage.gameObject.AddComponent<Button>().onClick.AddListener(() => album.AlbumItemClicked(index));
                item.contentText = Text(name + "CardTxt", item.contentImage.transform);
                item.slotSprite = new Sprite("slot");
                album.albumItems.Add(item);
            }
            album.pageTxt = Text("albumPage", album.transform);
            album.prevPageButton = Btn("albumPrevButton", album.transform, "<", album.PrevPageButtonClicked);
            album.nextPageButton = Btn("albumNextButton", album.transform, ">", album.NextPageButtonClicked);
            // Page flips report to the album; AutoFlip is given the same book.
            album.book = Obj("book", album.transform).AddComponent<Book>();
            album.book.onFlip.AddListener(album.PageFlipped);
            album.autoFlip = album.book.gameObject.AddComponent<AutoFlip>();
            album.autoFlip.book = album.book;
            MenuButton("showTreasureButton", panel);
            MenuButton("collectionBackButton", panel);

            var treasure = Panel("treasurePanel", menuManager.transform).transform;
            var speech = Add<SpeechManager>(Obj("speechManager", treasure), bind: true);
            speech.particlePoint = Obj("speechParticlePoint", speech.transform).transform;
            // The settings object is filled in place. selectedSequence "treasure" matches the
            // sequence set added below.
            var settings = speech.settings;
            settings.selectedSequence = "treasure";
            foreach (var character in new[] { "athena", "hermes" })
            {
                // Each character's parent starts hidden, with its speech bubble inside it.
                var parent = Obj(character + "Character", speech.transform, false);
                settings.characterSets.Add(new SpeechManager.CharacterSet { description = character, characterParent = parent, speechBubble = Text(character + "Speech", parent.transform) });
                settings.speechSets.Add(new SpeechManager.SpeechSet { description = character, speechSteps = { new SpeechManager.SpeechStep { localizationKey = "treasure-" + character + "-1" }, new SpeechManager.SpeechStep { localizationKey = "treasure-" + character + "-2" } } });
            }
            // Three steps: athena speaks, then hermes with a sparkle, then both together with a
            // fanfare clip.
            settings.sequenceSets.Add(new SpeechManager.SequenceSet
            {
                description = "treasure", defaultStepDelay = 1f, sequenceSteps =
                {
                    new SpeechManager.SequenceStep { speechs = { "athena" } },
                    new SpeechManager.SequenceStep { speechs = { "hermes" }, particles = { prefabs["Sparkle"] } },
                    new SpeechManager.SequenceStep { speechs = { "athena", "hermes" }, audioClip = new AudioClip("fanfare") }
                }
            });
            MenuButton("exitTreasureButton", treasure);
        }

        void BuildPostcard()
        {
            // A hidden root, bound by type.
            var postcard = Add<PostcardPanel>(Obj("postcardPanel", null, false), bind: true);
            postcard.settings = new PostcardPanel.Settings
            {
                materialPropertyName = "_GrayAmount", ingameColorAlpha = 0.3f, fadeBackgroundDelay = 0.2f, fadeColorStepValue = 0.25f,
                fadeColorStepDelay = 0.05f, fadeColorEndDelay = 0.2f, showDescriptionOnWin = true, descriptionAlpha = 1f,
                fadeDescriptionDuration = 0.5f, ButtonShowDelay = 0.3f, startingMaterial = new Material("postcardGray"), collectionPanel = "collectionPanel"
            };
            for (int u = 1; u <= 3; u++)
                postcard.backgroundItems.Add(new BackgroundItem { id = u, titleKey = "postcard-" + u + "-title", descriptionKey = "postcard-" + u + "-description", sprite = new Sprite("postcard-" + u), fxItem = "sparkles" });
            postcard.backgroundImage = Img("postcardImage", postcard.transform);
            postcard.titleTxt = Text("postcardTitle", postcard.transform);
            postcard.scrollGUI = Obj("postcardScroll", postcard.transform).AddComponent<ScrollGUI>();
            postcard.scrollGUI.settings = new ScrollGUI.Settings { startDelay = 0f, toggleDuration = 0.3f };
            postcard.scrollGUI.content = Obj("postcardScrollContent", postcard.scrollGUI.transform);
            postcard.descriptionPanel = Img("postcardDescriptionPanel", postcard.scrollGUI.content.transform, "scroll");
            postcard.descriptionTxt = Text("postcardDescription", postcard.scrollGUI.content.transform);
            // The FX manager uses its own object as the parent for effects.
            var fxManager = Add<FxManager>(Obj("fxManager", postcard.transform), bind: true);
            fxManager.fxParent = fxManager.transform;
            postcard.backButton = Btn("postcardBackButton", postcard.transform, "Back", postcard.BackButtonClicked).gameObject;
            postcard.collectionButton = Btn("postcardCollectionButton", postcard.transform, "Collection", postcard.CollectionButtonClicked).gameObject;
        }

        void BuildNewUser()
        {
            var panel = Add<NewUserPanel>(Obj("newUserPanel", null, false), bind: true);
            panel.inputFieldParent = Obj("newUserInputs", panel.transform).transform;
            panel.usernameInputField = Obj("newUserName", panel.inputFieldParent).AddComponent<TMP_InputField>();
            // Passes the fixed name "newUserName" instead of the typed value.
            panel.usernameInputField.onValueChanged.AddListener(value => panel.InputFieldValueChanged("newUserName"));
            panel.feedbackTxt = Text("newUserFeedback", panel.transform);
            // The listener does nothing, so flipping the toggle raises no event.
            panel.testUserData = Toggle("testUserData", panel.transform, "Test data", value => { });
            panel.okButton = Btn("newUserOkButton", panel.transform, "OK", panel.OkButtonClicked);
            panel.cancelButton = Btn("newUserCancelButton", panel.transform, "Cancel", panel.CancelButtonClicked);

            var avatarPanel = Add<AvatarPanel>(Obj("avatarPanel", null, false), bind: true);
            Text("avatarTitle", avatarPanel.transform, "Choose your avatar");
            // Starts empty; nothing in the scene adds avatar items to it.
            avatarPanel.itemParent = Obj("avatarItems", avatarPanel.transform).transform;
        }

        void BuildSelectionPanels()
        {
            // The two panels differ in the step at which they update their texts and in the player
            // events they raise.
            var gameDifficulty = SelectionPanel("gameDifficultySelectPanel", FlowStep.Construct, "gameDifficultyButtonClicked", "closegameDifficultyPanelButtonClicked");
            Text("gameDifficultyTitle", gameDifficulty.transform, "Choose the game difficulty");
            var difficulty = SelectionPanel("difficultySelectionPanel", FlowStep.OnEnable, "difficultyButtonClicked", "closeDifficultyPanelButtonClicked");
            foreach (var level in new[] { "easy", "medium", "hard" })
            {
                // Game difficulty buttons get a capitalized caption and no text key ("easy"
                // becomes "Easy"); the other panel's buttons get a key such as "easy-button" and
                // no caption.
                SelectionButton(gameDifficulty, "gameDifficulty-" + level, level, null, char.ToUpper(level[0]) + level.Substring(1));
                SelectionButton(difficulty, "difficulty-" + level, level, level + "-button", null);
            }
            // Closing the game difficulty panel cancels the new user: nothing else closes it.
            Btn("gameDifficultyCloseButton", gameDifficulty.transform, "Close", gameDifficulty.CloseButtonClicked, () => gameDifficulty.Show(false));
            Btn("difficultyCloseButton", difficulty.transform, "Close", difficulty.CloseButtonClicked);
        }

        ButtonSelectionPanel SelectionPanel(string name, FlowStep updateTextStep, string clickEvent, string closeEvent)
        {
            // Bound by type and under its own name as id, so the two selection panels can be told
            // apart.
            var panel = Add<ButtonSelectionPanel>(Obj(name, null, false), name);
            panel.settings = new ButtonSelectionPanel.Settings { panelName = name, updateTextStep = updateTextStep, playerEventButtonClick = clickEvent, playerEventCloseButtonClick = closeEvent };
            return panel;
        }

        void SelectionButton(ButtonSelectionPanel panel, string name, string description, string textKey, string caption)
        {
            var button = Btn(name, panel.transform, caption ?? "", () => panel.ButtonClicked(description));
            // textMesh is the label child that Btn created.
            panel.selectionButtons.Add(new SelectionButtonText { textMesh = button.GetComponentInChildren<TextMeshProUGUI>(), description = description, textKey = textKey, captionText = caption });
        }

        void BuildLanguage()
        {
            var panel = Add<LanguagePanel>(Obj("languagePanel", null, false), bind: true);
            Text("languageTitle", panel.transform, "Language");
            panel.itemParent = Obj("languageItems", panel.transform).transform;
            // Each click hides the panel first, then raises the menu event.
            Btn("languageBackButton", panel.transform, "Back", () => panel.ShowPanel(false), () => menuEvents.ButtonClicked("languageBackButton"));
        }

        void BuildDisclaimer()
        {
            // Panel with a null parent makes a hidden root, unlike the other panels, which are
            // MenuManager children.
            var panel = Panel("disclaimerPanel", null);
            var disclaimer = Add<DisclaimerPanel>(panel.gameObject, bind: true);
            // The disclaimer's menuPanel is this same panel.
            disclaimer.menuPanel = panel;
            var dialog = panel.gameObject.AddComponent<MenuDialog>();
            // The dialog's item is a separate object; the visible text is its child
            // disclaimerTextMesh.
            dialog.dialogText = Obj("disclaimerText", panel.transform).AddComponent<MenuPanelItem>();
            dialog.dialogText.description = "disclaimerText";
            Text("disclaimerTextMesh", dialog.dialogText.transform);
            dialog.continueButton = Btn("disclaimerContinueButton", panel.transform, "Continue", dialog.ContinuePressed);
        }

        void BuildConfirm()
        {
            var confirm = Add<ConfirmPanel>(Obj("confirmPanel", null, false), bind: true);
            // The blocker is the panel's first child and confirmBox comes after it, so Blocker
            // finds the confirm buttons uncovered and everything drawn earlier covered.
            confirm.blocker = Img("confirmBlocker", confirm.transform).gameObject;
            confirm.panel = Obj("confirmBox", confirm.transform);
            confirm.confirmTxt = Text("confirmTxt", confirm.panel.transform);
            confirm.confirmButton = Btn("confirmButton", confirm.panel.transform, "", confirm.ConfirmButtonClicked);
            // Both labels start empty and are kept so the confirm panel can set them.
            confirm.confirmButtonTxt = confirm.confirmButton.GetComponentInChildren<TextMeshProUGUI>();
            confirm.cancelButton = Btn("cancelButton", confirm.panel.transform, "", confirm.CancelButtonClicked);
            confirm.cancelButtonTxt = confirm.cancelButton.GetComponentInChildren<TextMeshProUGUI>();
        }

        /// <summary>Binds the scene's components, as Zenject's scene bindings would.</summary>
        public void Bind(DiContainer container)
        {
            // Reflection closes BindInstance over each component's runtime type, so binding uses
            // e.g. AudioManager rather than object, the tuple's static type.
            var bindInstance = typeof(Scene).GetMethod(nameof(BindInstance), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            foreach (var (component, id) in bindings)
                bindInstance.MakeGenericMethod(component.GetType()).Invoke(null, new[] { container, component, id });
        }

        static void BindInstance<T>(DiContainer container, T component, object id)
        {
            // WithId is applied only when an id was given, and always before FromInstance.
            var binder = container.Bind<T>();
            if (id != null)
                binder.WithId(id);
            binder.FromInstance(component);
        }

        public void HideStartHidden()
        {
            // Must run after building: each queued object is deactivated, and with it its whole
            // subtree.
            foreach (var go in hiddenAtStart)
                go.SetActive(false);
        }
    }
}
