using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using com.draritec.lib;
using Xunit;

// The engine and the library are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {

    /// <summary>
    /// Each test starts as a new run of the program, with folders of its own. Frames last 0.25 s,
    /// so game time stays exact.
    /// </summary>
    public abstract class FreshRun {
        protected const float Frame = 0.25f;
        protected readonly string persistent = Directory.CreateTempSubdirectory().FullName;
        protected readonly string streaming = Directory.CreateTempSubdirectory().FullName;

        protected FreshRun() {
            Restart();
        }

        /// <summary>
        /// The program starting again on the same folders: no objects, the library not yet
        /// initialised, PlayerPrefs read back from disk.
        /// </summary>
        protected void Restart() {
            foreach (var gameObject in Resources.FindObjectsOfTypeAll<GameObject>()) {
                UnityEngine.Object.DestroyImmediate(gameObject);
            }
            foreach (var type in new[] { typeof(Events), typeof(Delays), typeof(Levels), typeof(Native) }) {
                type.GetField("initialised", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
            Host.SetFolders(persistent, streaming);
            Host.SetEditor(false);
        }

        protected static void Frames(int count) {
            for (int i = 0; i < count; i++) {
                Host.RunFrame(Frame);
            }
        }

        /// <summary>
        /// What the Unity log shows while the action runs.
        /// </summary>
        protected static string Log(Action action) {
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try {
                action();
            }
            finally {
                Console.SetOut(console);
            }
            return log.ToString();
        }
    }
}
