using System;
using System.IO;
using UnityEngine;

namespace com.draritec.lib {

    /// <summary>
    /// Loads image files into textures; the callback gets null when the file is absent or is no
    /// image.
    /// </summary>
    public static class Textures {

        public static void LoadFromStreamingAssets(string id, Action<Texture> onLoaded) {
            Load(Path.Combine(Application.streamingAssetsPath, id), onLoaded);
        }

        public static void LoadFromPersistentStorage(string id, Action<Texture> onLoaded) {
            Load(Path.Combine(Application.persistentDataPath, id), onLoaded);
        }

        private static void Load(string path, Action<Texture> onLoaded) {
            if (!File.Exists(path)) {
                onLoaded(null);
                return;
            }
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(path))) {
                UnityEngine.Object.Destroy(texture);
                onLoaded(null);
                return;
            }
            onLoaded(texture);
        }

    }       // class

}       // namespace
