// Stand-in for Unity, not Unity: renderers, materials and textures. Nothing is drawn;
// Texture2D.LoadImage decodes for real with StbImageSharp.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine {

    public class Shader : Object {
        public static Shader Find(string name) {
            return new Shader { name = name };
        }
    }

    public class Material : Object {
        public Material(Shader shader) {
            name = shader.name;
        }

        public Material(Material source) {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
        }

        public Color color { get; set; } = new Color(1f, 1f, 1f);

        /// <summary>
        /// 2000, the geometry queue, until set.
        /// </summary>
        public int renderQueue { get; set; } = 2000;
    }

    public class Renderer : Component {
        private Material[] shared = new Material[0];
        private bool ownCopies;

        public Material sharedMaterial {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials {
            get { return (Material[])shared.Clone(); }
            set {
                shared = (Material[])value.Clone();
                ownCopies = false;
            }
        }

        public Material material {
            get {
                var own = materials;
                return own.Length > 0 ? own[0] : null;
            }
        }

        /// <summary>
        /// On first use the renderer's materials are replaced by copies of its own, as in Unity.
        /// </summary>
        public Material[] materials {
            get {
                if (!ownCopies) {
                    shared = Array.ConvertAll(shared, m => m == null ? null : new Material(m));
                    ownCopies = true;
                }
                return (Material[])shared.Clone();
            }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class Texture : Object {
        internal static readonly List<Texture> all = new List<Texture>();

        public Texture() {
            all.Add(this);
        }

        public int width { get; protected set; }
        public int height { get; protected set; }

        internal override void OnDestroyed() {
            all.Remove(this);
        }
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// False, and an 8x8 texture, when the bytes are no image, as in Unity.
        /// </summary>
        public bool LoadImage(byte[] data) {
            try {
                var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception) {
                width = 8;
                height = 8;
                return false;
            }
        }
    }
}
