// Stands in for Vectrosity's VectorLine/VectorPoints: the points are computed and owned by a `vectorObject` with a Renderer; no mesh or pixels are drawn.
using UnityEngine;

namespace Vectrosity {
    public class VectorLine {
        public Vector3[] points3 { get; }
        public float lineWidth { get; set; }
        public GameObject vectorObject { get; }

        public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType) {
            points3 = points;
            lineWidth = width;
            vectorObject = new GameObject(name);
            vectorObject.AddComponent<Renderer>();
        }

        public static VectorLine SetLine3D(Color color, params Vector3[] points) {
            VectorLine line = new VectorLine("Line3D", points, color, null, 1f, LineType.Continuous);
            line.Draw3D();
            return line;
        }

        // The 12 edges of the box centred on position, as 24 discrete points.
        public void MakeCube(Vector3 position, float xSize, float ySize, float zSize) {
            float hx = xSize / 2f, hy = ySize / 2f, hz = zSize / 2f;
            int i = 0;
            for (int s = 0; s < 4; s++) {
                float a = (s & 1) == 0 ? -1f : 1f, b = (s & 2) == 0 ? -1f : 1f;
                points3[i++] = position + new Vector3(-hx, a * hy, b * hz);
                points3[i++] = position + new Vector3(hx, a * hy, b * hz);
                points3[i++] = position + new Vector3(a * hx, -hy, b * hz);
                points3[i++] = position + new Vector3(a * hx, hy, b * hz);
                points3[i++] = position + new Vector3(a * hx, b * hy, -hz);
                points3[i++] = position + new Vector3(a * hx, b * hy, hz);
            }
        }

        // A closed circle around origin in the plane facing upVector, as segments + 1 points of a continuous line (as SetLine3D makes).
        public void MakeCircle(Vector3 origin, Vector3 upVector, float radius, int segments) {
            Vector3 up = upVector.normalized;
            Vector3 u = Vector3.Cross(up, Vector3.right);
            if (u.magnitude < 0.001f) {
                u = Vector3.Cross(up, Vector3.forward);
            }
            u = u.normalized;
            Vector3 v = Vector3.Cross(up, u);
            for (int s = 0; s <= segments; s++) {
                double angle = 2.0 * System.Math.PI * (s % segments) / segments;
                points3[s] = origin + u * (radius * (float)System.Math.Cos(angle)) + v * (radius * (float)System.Math.Sin(angle));
            }
        }

        // No renderer: the points are what would be drawn.
        public void Draw3D() {
        }

        // One method for VectorLine and VectorPoints fields (a ref argument needs its exact type).
        public static void Destroy<T>(ref T line) where T : VectorLine {
            if (line != null) {
                Object.Destroy(line.vectorObject);
                line = null;
            }
        }
    }

    public class VectorPoints : VectorLine {
        public VectorPoints(string name, Vector3[] points, Color[] colors, Material material, float width)
            : base(name, points, Color.white, material, width, LineType.Discrete) {
        }

        // No renderer: the points are what would be drawn.
        public void Draw() {
        }
    }
}
