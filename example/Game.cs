/*
 * Runs the game without a screen, driven by text commands. Start builds the Scene and its prefabs
 * and installs the Zenject installers, including three settings assets read from JSON. It then
 * binds the scene's components, hides the objects queued as hidden, injects the scene, initializes
 * it and runs one frame. After that, each input line goes through Run to Click, Type, Select, Key,
 * Wait or Show, and every action ends in Done, which prints any refusal and advances one frame.
 * Find, Text and Blocker all walk PlayerLoop.sceneRoots depth first, inactive objects included, so
 * that walk order is also the drawing order Blocker relies on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Template.Client;
using Template.Helpers;
using Template.WhoIs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace WhoIs.Example
{
    /// <summary>
    /// Unity's part of running the game: fills the settings assets from the JSON files shipped with
    /// the game, builds the scene, runs the Zenject contexts and the player loop, and passes on the
    /// player's clicks, typing and keys.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Seconds that each Frame advances the player loop; Wait counts in these steps, so one
        /// second of waiting is 20 frames.
        /// </summary>
        public const float FrameTime = 0.05f;

        /// <summary>
        /// Set by Start; LoadAsset reads scene.prefabs and Resolve reads context, so neither can
        /// run before Start has built them.
        /// </summary>
        public Scene scene;
        public SceneContext context;

        /// <summary>Starts the game with its save files under dataPath (null: Application's default).</summary>
        public void Start(string dataPath = null)
        {
            PlayerLoop.Reset();
            // Only a non-null path replaces the persistent data path; with null, whatever
            // Application already holds is kept.
            if (dataPath != null)
                Application.persistentDataPath = dataPath;

            scene = new Scene();
            // Prefabs must exist before Build, whose panels take them from scene.prefabs (the
            // dropdown's UserListItem, the results' Sparkle), and before LoadAsset, whose
            // converter looks prefab names up in the same dictionary.
            scene.BuildPrefabs();
            scene.Build();

            context = new SceneContext();
            context.Install(scene.projectInstaller);
            context.Install(LoadAsset<ProjectSettingsInstaller>());
            context.Install(LoadAsset<GameSettingsInstaller>());
            context.Install(LoadAsset<SceneStateSettingsInstaller>());
            context.Install(scene.gameInstaller);
            context.Install(scene.sceneStateInstaller);
            // Scene bindings go in after every installer and before injection, so the injected
            // scene can resolve the components registered through Scene.Add.
            scene.Bind(context.Container);
            // Objects are built shown and only deactivated here, after binding and before
            // InjectScene and Initialize.
            scene.HideStartHidden();
            context.InjectScene();

            // The loop is loaded and the context initialized only after injection; the closing
            // Frame lets start-up work show before the first input line is read.
            PlayerLoop.Load();
            context.Initialize();
            Frame();
        }

        /// <summary>A settings asset, its serialized fields read from Settings/NAME.json.</summary>
        T LoadAsset<T>() where T : ScriptableObjectInstallerBase, new()
        {
            // A fresh instance keeps its default values for every field the JSON leaves out.
            var asset = ScriptableObject.CreateInstance<T>();
            // Looked up next to the program, e.g. Settings/GameSettingsInstaller.json for
            // GameSettingsInstaller; if the file is missing, the asset keeps its defaults and
            // nothing fails.
            string file = Path.Combine(AppContext.BaseDirectory, "Settings", typeof(T).Name + ".json");
            if (File.Exists(file))
                JsonConvert.PopulateObject(File.ReadAllText(file), asset, new JsonSerializerSettings { Converters = { new AssetConverter(scene.prefabs) } });
            return asset;
        }

        public T Resolve<T>() => context.Container.Resolve<T>();

        public void Frame() => PlayerLoop.Frame(FrameTime);

        /// <summary>
        /// Steps whole frames while elapsed time is under seconds minus a small tolerance:
        /// Wait(0.1) runs 2 frames (at 0 and 0.05), Wait(0.12) runs 3, Wait(0) runs none. It stops
        /// early once the game asks to quit.
        /// </summary>
        public void Wait(float seconds)
        {
            for (float time = 0; time < seconds - 0.0001f && !PlayerLoop.quitRequested; time += FrameTime)
                Frame();
        }

        public bool quit => PlayerLoop.quitRequested;

        /// <summary>The scene object of that name, shown or not; null when there is none.</summary>
        public GameObject Find(string name)
        {
            // Root order first, then depth first within each root; when several objects share a
            // name, the first one reached is returned.
            return PlayerLoop.sceneRoots.SelectMany(root => root.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
        }

        /// <summary>The text shown by the object (or its first shown child text); null when hidden.</summary>
        public string Text(string name)
        {
            var go = Find(name);
            // A missing object and an object hidden directly or through a parent both give null.
            if (go == null || !go.activeInHierarchy) return null;
            var input = go.GetComponent<TMP_InputField>();
            // An input field reports its own text, not its child texts; otherwise the first child
            // text found, or null when there is none.
            return input != null ? input.text : go.GetComponentInChildren<TMP_Text>()?.text;
        }

        /// <summary>
        /// False for a missing object as well as a hidden one, because null compared with true is
        /// false.
        /// </summary>
        public bool Shown(string name) => Find(name)?.activeInHierarchy == true;

        /// <summary>Clicks a button (or flips a toggle) as the player would; returns why it could not.</summary>
        public string Click(string name)
        {
            var go = Find(name);
            // Checked in this order: missing, hidden, then covered by a Blocker drawn later. The
            // first failing check is the one reported.
            string refused = go == null ? "no object " + name : !go.activeInHierarchy ? name + " is not shown" : Blocker(go) is GameObject blocker ? name + " is covered by " + blocker.name : null;
            var selectable = go?.GetComponent<Selectable>();
            // Only after those checks: the object must carry a Selectable, and the Selectable must
            // be interactable.
            if (refused == null && selectable == null) refused = name + " can't be clicked";
            if (refused == null && !selectable.interactable) refused = name + " is not interactable";
            if (refused == null)
                Safely(() =>
                {
                    // Selecting first gives the control the focus, as a real click would, before
                    // its handler runs; any other Selectable type is only selected.
                    selectable.Select();
                    if (selectable is Button button) button.onClick.Invoke();
                    else if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
                });
            // Done runs a frame even when the click is refused, so every input costs exactly one
            // frame.
            return Done(refused);
        }

        /// <summary>Types into an input field, which takes the focus.</summary>
        public string Type(string name, string text)
        {
            var input = Find(name)?.GetComponent<TMP_InputField>();
            // Unlike Click, there is no Blocker check here; the field only has to exist, be shown
            // and be interactable.
            string refused = input == null ? "no input field " + name : !input.gameObject.activeInHierarchy ? name + " is not shown" : !input.interactable ? name + " is not interactable" : null;
            if (refused == null)
                Safely(() =>
                {
                    input.Select();
                    // The given text replaces the field's whole content rather than being
                    // appended.
                    input.text = text;
                });
            return Done(refused);
        }

        /// <summary>Picks an entry of a dropdown list.</summary>
        public string Select(string name, int index)
        {
            // Only existence and visibility are checked; the index is passed to ItemClicked as
            // given.
            var list = Find(name)?.GetComponent<CustomDropdownList>();
            string refused = list == null ? "no dropdown list " + name : !list.gameObject.activeInHierarchy ? name + " is not shown" : null;
            if (refused == null)
                Safely(() => list.ItemClicked(index));
            return Done(refused);
        }

        public string Key(string key)
        {
            // The name must parse as a KeyCode, e.g. Escape or Return; this TryParse overload is
            // case-sensitive, so "escape" is refused.
            if (!Enum.TryParse(key, out KeyCode keyCode))
                return Done("no key " + key);
            Input.PressKey(keyCode);
            return Done(null);
        }

        /// <summary>
        /// Prints a refusal in parentheses, then runs one frame whatever the outcome, and returns
        /// the refusal (null meaning success).
        /// </summary>
        string Done(string refused)
        {
            if (refused != null)
                Console.WriteLine("(" + refused + ")");
            Frame();
            return refused;
        }

        /// <summary>
        /// An exception from a handler is logged and swallowed, so one failing input does not end
        /// the run, and Done's frame still follows.
        /// </summary>
        static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>A shown blocker drawn after the object covers it, as a full-screen image would.</summary>
        GameObject Blocker(GameObject target)
        {
            // Same depth-first order as Find; objects later in this order are drawn over the
            // target.
            var order = PlayerLoop.sceneRoots.SelectMany(root => root.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToList();
            int index = order.IndexOf(target);
            // A later shown object whose name ends in "Blocker" covers the target unless the
            // target lies inside it, so a panel's own backdrop does not block that panel's
            // controls.
            return order.Skip(index + 1).FirstOrDefault(go => go.name.EndsWith("Blocker") && go.activeInHierarchy && !target.transform.IsChildOf(go.transform));
        }

        /// <summary>The shown panels with their texts, images, inputs and buttons.</summary>
        public string Show()
        {
            var text = new StringBuilder();
            foreach (var root in PlayerLoop.sceneRoots)
            {
                var lines = new StringBuilder();
                Describe(root, 0, lines);
                // A root is printed only if some line after its header is indented, i.e. something
                // under it is shown; a root that yields only its "== name" line, or nothing at
                // all, is left out.
                if (lines.ToString().Contains('\n' + " "))
                    text.Append(lines);
            }
            return text.ToString();
        }

        void Describe(GameObject go, int depth, StringBuilder text)
        {
            // A hidden object skips its whole subtree.
            if (!go.activeInHierarchy) return;
            string indent = new string(' ', depth * 2);
            var panel = go.GetComponent<MenuPanel>();
            // Headers mark menu panels and roots; indentation is two spaces per depth level.
            if (panel != null || go.transform.parent == null)
                text.AppendLine(indent + "== " + go.name);
            var selectable = go.GetComponent<Selectable>();
            if (selectable is Button)
            {
                // The label joins every enabled, non-empty text under the button with " | ";
                // InButton keeps those texts from being printed again as separate lines.
                string label = string.Join(" | ", go.GetComponentsInChildren<TMP_Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.text));
                text.AppendLine(indent + "[" + go.name + "] " + Quote(label) + (selectable.interactable ? "" : " (not interactable)") + (Blocker(go) != null ? " (covered)" : ""));
            }
            else if (selectable is Toggle toggle)
                text.AppendLine(indent + (toggle.isOn ? "[x] " : "[ ] ") + go.name);
            else if (selectable is TMP_InputField input)
                text.AppendLine(indent + go.name + ": <" + input.text + ">" + (input.isFocused ? " (focused)" : "") + (input.interactable ? "" : " (not interactable)"));
            var textMesh = go.GetComponent<TMP_Text>();
            if (textMesh != null && textMesh.enabled && !string.IsNullOrEmpty(textMesh.text) && !InButton(go))
                text.AppendLine(indent + go.name + ": " + Quote(textMesh.text));
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null)
                text.AppendLine(indent + go.name + ": (image " + image.sprite.name + ")");
            foreach (Transform child in go.transform)
                Describe(child.gameObject, depth + 1, text);
        }

        /// <summary>
        /// True when any ancestor has a Button, not just the direct parent; the recursion ends at a
        /// root. The object's own Button is not counted.
        /// </summary>
        static bool InButton(GameObject go) => go.transform.parent != null && (go.transform.parent.GetComponent<Button>() != null || InButton(go.transform.parent.gameObject));

        /// <summary>
        /// Newlines become spaces so each entry stays on one line; a null text gives "" because the
        /// ?. skips Replace and string concatenation treats null as empty.
        /// </summary>
        static string Quote(string text) => "\"" + text?.Replace("\n", " ") + "\"";

        /// <summary>Runs one input line; false when the run ends.</summary>
        public bool Run(string line)
        {
            // Splits into at most three parts, so typed text keeps its inner spaces: "type
            // playerNameInput new player" types "new player".
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are comments, and the run goes on.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            switch (parts[0])
            {
                // Each case guards its argument count; a line with too few or unparsable arguments
                // falls through to default and is reported as unknown input.
                case "click" when parts.Length > 1: Click(parts[1]); break;
                case "type" when parts.Length > 1: Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                case "select" when parts.Length > 2 && int.TryParse(parts[2], out int index): Select(parts[1], index); break;
                case "key" when parts.Length > 1: Key(parts[1]); break;
                // Invariant culture, so "0.5" parses the same in every locale.
                case "wait" when parts.Length > 1 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds): Wait(seconds); break;
                case "show": Console.Write(Show()); break;
                case "quit": return false;
                default: Console.WriteLine("(unknown input: " + line.Trim() + ")"); break;
            }
            // After a handled line, the run continues only while the game has not asked to quit.
            return !quit;
        }
    }

    /// <summary>Reads the settings assets' references to art and prefabs, saved by name: missing art
    /// is a blank placeholder of that name, a prefab is the scene's prefab of that name.</summary>
    class AssetConverter : JsonConverter
    {
        /// <summary>
        /// The Scene's prefab dictionary; it must already hold the prefabs when the settings are
        /// read.
        /// </summary>
        readonly Dictionary<string, GameObject> prefabs;

        public AssetConverter(Dictionary<string, GameObject> prefabs)
        {
            this.prefabs = prefabs;
        }

        /// <summary>
        /// Claims every UnityEngine.Object type, so any Unity reference in the settings JSON must
        /// be one of the four types ReadJson handles.
        /// </summary>
        public override bool CanConvert(Type objectType) => typeof(UnityEngine.Object).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            // A non-null token is taken as the asset's name; a token that is not a string makes
            // this cast throw.
            string name = (string)reader.Value;
            if (objectType == typeof(GameObject))
                return prefabs.TryGetValue(name, out var prefab) ? prefab : throw new JsonSerializationException("No prefab " + name);
            // Sprites, clips and materials are made from the name alone, so two references with
            // the same name give two separate objects.
            if (objectType == typeof(Sprite)) return new Sprite(name);
            if (objectType == typeof(AudioClip)) return new AudioClip(name);
            if (objectType == typeof(Material)) return new Material(name);
            throw new JsonSerializationException("No asset of type " + objectType.Name);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes only the name, the same form ReadJson reads back.
            writer.WriteValue(((UnityEngine.Object)value).name);
        }
    }
}
