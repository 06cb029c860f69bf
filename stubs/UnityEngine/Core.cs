// Stand-in for the Unity engine's plain types and services (UnityEngine.CoreModule, AudioModule,
// InputLegacyModule, SceneManagement): vectors, colour, maths, random numbers, the log on standard
// output, application paths, key input that the start sets, the virtual clock, resources read from
// the Resources folder beside the game (missing art is a blank placeholder: a sprite or clip with a
// name and no pixels or samples), audio that keeps its state only, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        /// <summary>
        /// In this stub only the exact zero vector gives zero; Unity also gives zero for vectors
        /// whose length is below a tiny threshold.
        /// </summary>
        public Vector2 normalized => x == 0 && y == 0 ? zero : this * (float)(1 / Math.Sqrt(x * x + y * y));
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int Abs(int value) => Math.Abs(value);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so in this stub the maximum is never returned, unlike Unity,
        /// where the float version can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = random.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(random.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        static string dataPath;

        public static string productName => "Who Is";
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever it runs on; in Unity it names the actual
        /// platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>Where saved files go: the folder named by the PERSISTENT_DATA_PATH environment
        /// variable, else one under the user's local application data. The start may set it.</summary>
        public static string persistentDataPath
        {
            get => dataPath ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WhoIs");
            // Unity's persistentDataPath is read-only; this setter exists only here.
            set => dataPath = value;
        }

        public static void Quit()
        {
            // Here this only sets a flag for the player loop; Unity's Quit closes the player.
            PlayerLoop.quitRequested = true;
        }
    }

    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        KeypadEnter = 271
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> pending = new HashSet<KeyCode>();

        /// <summary>True during the one frame after the start pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>The start presses a key; it is down during the next frame.</summary>
        public static void PressKey(KeyCode key) => pending.Add(key);

        internal static void NextFrame()
        {
            pressed = pending;
            pending = new HashSet<KeyCode>();
        }

        internal static void Clear()
        {
            pressed.Clear();
            pending.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }

        /// <summary>A placeholder clip holds no samples.</summary>
        public float length => 0f;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Loads Resources/path.* shipped beside the game; null when there is no such file.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            if (file == null) return null;
            string name = Path.GetFileName(path);
            Object asset;
            // Only TextAsset and Sprite are built; any other type gives null here even when the
            // file exists, where Unity would load it.
            if (typeof(T) == typeof(TextAsset))
                asset = new TextAsset { name = name, text = File.ReadAllText(file) };
            else if (typeof(T) == typeof(Sprite))
                asset = new Sprite(name);
            else
                return null;
            return (T)asset;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        /// <summary>
        /// In this stub it plays nothing and leaves isPlaying unchanged; Unity plays the clip once
        /// over the current sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>Nothing is laid out or drawn here.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class TextAreaAttribute : PropertyAttribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();

        /// <summary>Unloading the one scene destroys all its objects.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Here the roots are destroyed at once, while Unity unloads the scene over later
            // frames.
            foreach (var root in PlayerLoop.roots.ToList())
                Object.Destroy(root);
            return new AsyncOperation();
        }
    }
}
