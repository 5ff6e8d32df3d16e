// Stand-in for Unity, not Unity: the value types and maths the project uses.
namespace UnityEngine {

    /// <summary>
    /// This stub has only the fields and constructor; Unity's Vector2 also has arithmetic and
    /// equality operators.
    /// </summary>
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        public static Vector3 operator *(Vector3 v, float d) {
            return new Vector3(v.x * d, v.y * d, v.z * d);
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf {
        public static int Min(int a, int b) {
            return a < b ? a : b;
        }
    }
}
