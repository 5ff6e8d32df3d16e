using System;
using UnityEngine;

namespace com.draritec.lib {

    public static class ScreenSize {

        /// <summary>
        /// width x height scaled, keeping its shape, to the largest size that fits inside
        /// maxWidth x maxHeight; with fill, to the smallest size that covers it.
        /// </summary>
        public static Vector2 BestFitSize(float maxWidth, float maxHeight, float width, float height, bool fill) {
            var scaleX = maxWidth / width;
            var scaleY = maxHeight / height;
            var scale = fill ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
            return new Vector2(width * scale, height * scale);
        }

    }       // class

}       // namespace
