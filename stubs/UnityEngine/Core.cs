// Stand-in for Unity's core services that the scripts call: time, input, logging, scenes, PlayerPrefs, Resources,
// yield instructions, assets, WWW and JsonUtility. A plain stand-in; the engine is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds and writable here, where Unity's deltaTime is the measured,
        /// read-only length of the last frame; time then follows the frame count (frame 50 gives
        /// 1.0).
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;

        public static float time
        {
            get { return (float)EngineHost.now; }
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        C,
        D,
        M,
        U,
        X
    }

    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        // The host presses a key: it is down in the next frame and up in the one after.
        internal static void Press(KeyCode key)
        {
            pressed.Add(key);
        }

        internal static void NextFrame()
        {
            up = down;
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name)
        {
            EngineHost.LoadScene(name);
        }

        public static void OpenURL(string url)
        {
            // Only logs the address; Unity opens it in the system's browser.
            Debug.Log("OpenURL " + url);
        }
    }

    // PlayerPrefs persist in a JSON file; the setting PLAYERPREFS_PATH says where.
    public static class PlayerPrefs
    {
        static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", "PlayerPrefs.json");
            }
        }

        static Dictionary<string, JsonElement> Load()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
        }

        static void Set(string key, object value)
        {
            // Each set reads and rewrites the whole file at once, where Unity keeps values in
            // memory until Save or quit.
            var all = Load();
            all[key] = JsonSerializer.SerializeToElement(value);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Load().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Load().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // Text resources are copied beside the build, under Resources/.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored here; Unity keeps it on the sprite.
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    // WWW stands on UnityWebRequest, as in Unity; the request is made at once, so it is done when the coroutine resumes.
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public string error
        {
            get { return request.error; }
        }

        public string text
        {
            get { return request.error == null ? System.Text.Encoding.UTF8.GetString(request.data) : ""; }
        }

        // A PNG's width and height stand in its IHDR chunk, after the 8-byte signature.
        public Texture2D texture
        {
            get
            {
                byte[] d = request.data;
                if (d == null || d.Length < 24 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G')
                {
                    return null;
                }
                return new Texture2D(d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19], d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23]);
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, JsonFx.Json.JsonReader.Options);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped here; Unity's attribute keeps them as fields for its inspector
        /// slider.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = EngineHost.activeScene };
        }
    }
}

namespace UnityEngine.Networking
{
    // The setting ADS_EXAMPLE_ADDRESS (host:port) points the host ads.example at an address on this machine;
    // unset, that host can't be reached.
    public class UnityWebRequest
    {
        public string url;
        public string error;
        public byte[] data;

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest { url = url };
        }

        /// <summary>
        /// Blocks the caller until the answer or the five-second timeout, where Unity's call
        /// returns at once and downloads in the background.
        /// </summary>
        public void SendWebRequest()
        {
            var uri = new UriBuilder(url);
            string address = Environment.GetEnvironmentVariable("ADS_EXAMPLE_ADDRESS");
            if (uri.Host == "ads.example" && !string.IsNullOrEmpty(address))
            {
                uri.Host = address.Split(':')[0];
                uri.Port = address.Contains(":") ? int.Parse(address.Split(':')[1]) : 80;
            }
            try
            {
                using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {
                    var response = client.GetAsync(uri.Uri).Result;
                    data = response.Content.ReadAsByteArrayAsync().Result;
                    error = response.IsSuccessStatusCode ? null : ((int)response.StatusCode) + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }
    }
}
