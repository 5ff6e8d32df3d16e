// Stand-in for Unity, not Unity: the application, time, the log and the script attributes.
// It acts as a built player on this machine; the host's controls (Host) change its folders.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine {

    public enum RuntimePlatform {
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public enum UserAuthorization {
        WebCam = 1,
        Microphone = 2
    }

    public static class Application {
        public static string persistentDataPath { get; internal set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", AppDomain.CurrentDomain.FriendlyName);

        public static string streamingAssetsPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static bool isEditor { get; internal set; }

        /// <summary>
        /// This stub always reports LinuxPlayer, unlike Unity, which reports the platform it runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }

    public static class Time {
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double total;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float delta) {
            deltaTime = delta;
            total += delta;
            time = (float)total;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute {
        /// <summary>
        /// The type is ignored, so this stub's AddComponent adds no required component, unlike
        /// Unity.
        /// </summary>
        public RequireComponent(Type requiredComponent) {
        }
    }
}
