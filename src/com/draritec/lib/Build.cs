using System.IO;
using UnityEngine;

namespace com.draritec.lib {

    /// <summary>
    /// What ships with the build.
    /// </summary>
    public static class Build {

        public static bool StreamingAssetExists(string id) {
            return File.Exists(Path.Combine(Application.streamingAssetsPath, id));
        }

    }       // class

}       // namespace
