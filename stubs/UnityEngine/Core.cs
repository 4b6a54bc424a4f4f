// Stand-in for the Unity engine: Time, Debug, Application, QualitySettings, Screen, LayerMask, JsonUtility
// and the platform/language enums. The values a real player would read from the device are plain defaults here.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Beyond the device defaults, Application.Quit here only logs and sets
    /// EngineDriver.QuitRequested without ending the process, and JsonUtility follows
    /// System.Text.Json rules rather than Unity's serializer.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXDashboardPlayer = 4, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WSAPlayerX86 = 18,
        WSAPlayerX64 = 19, WSAPlayerARM = 20
    }

    public enum SystemLanguage
    {
        English = 10, Turkish = 37
    }

    public static class Time
    {
        internal static float m_FixedDeltaTime = 0.02f;
        internal static float m_TimeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }

        public static float fixedDeltaTime
        {
            get { return m_FixedDeltaTime; }
            set { m_FixedDeltaTime = value; }
        }

        public static float timeScale
        {
            get { return m_TimeScale; }
            set { m_TimeScale = Math.Max(0f, value); }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        static string m_PersistentDataPath;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// Any UI culture other than Turkish reports English here, unlike Unity, which reports the
        /// device language from its full list; the enum holds only these two members.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "tr" ? SystemLanguage.Turkish : SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        // Settable here so that tests can point saves at a temporary folder.
        public static string persistentDataPath
        {
            get
            {
                if (m_PersistentDataPath == null)
                {
                    m_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                }
                Directory.CreateDirectory(m_PersistentDataPath);
                return m_PersistentDataPath;
            }
            set { m_PersistentDataPath = value; }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineDriver.QuitRequested = true;
        }
    }

    public static class QualitySettings
    {
        static readonly string[] m_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        internal static int m_Level = 5;

        public static string[] names
        {
            get { return (string[])m_Names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return m_Level;
        }

        public static void SetQualityLevel(int index)
        {
            m_Level = Mathf.Clamp(index, 0, m_Names.Length - 1);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        internal static int m_Width = 1920, m_Height = 1080;

        public static int width { get { return m_Width; } }
        public static int height { get { return m_Height; } }

        /// <summary>
        /// The refresh rate is fixed at 60 and the size is the window's, unlike Unity, where in
        /// windowed mode this gives the desktop's resolution.
        /// </summary>
        public static Resolution currentResolution
        {
            get
            {
                Resolution r = new Resolution();
                r.width = m_Width;
                r.height = m_Height;
                r.refreshRate = 60;
                return r;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public struct LayerMask
    {
        static readonly string[] m_Layers = new string[32];

        static LayerMask()
        {
            m_Layers[0] = "Default";
            m_Layers[1] = "TransparentFX";
            m_Layers[2] = "Ignore Raycast";
            m_Layers[4] = "Water";
            m_Layers[5] = "UI";
            m_Layers[8] = "FloorLayer";
            m_Layers[9] = "WallsLayer";
            m_Layers[10] = "BulletTargetLayer";
            m_Layers[11] = "PlayerLayer";
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(m_Layers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions m_Options = new JsonSerializerOptions { IncludeFields = true };
        static readonly JsonSerializerOptions m_Pretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public static string ToJson(object obj, bool prettyPrint)
        {
            // System.Text.Json also writes public properties and skips private [SerializeField]
            // fields, unlike Unity, which writes serialized fields only.
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? m_Pretty : m_Options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, m_Options);
        }

        // Sets only the public fields that the JSON names; the others keep their values.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    System.Reflection.FieldInfo f = objectToOverwrite.GetType().GetField(p.Name);
                    if (f != null && !f.IsStatic) f.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, m_Options));
                }
            }
        }
    }
}
