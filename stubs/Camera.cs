// Stand-in for UnityEngine.Camera: a perspective camera (its transform, vertical fieldOfView, Screen size) for the screen/world conversions; nothing is drawn.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        /// <summary>
        /// Fixed here; Unity's nearClipPlane is a settable property, 0.3 by default.
        /// </summary>
        private const float nearClipPlane = 0.3f;

        // The first enabled camera named "Main Camera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object obj in Object.FindObjectsOfType(typeof(Camera)))
                {
                    Camera cam = obj as Camera;
                    if (cam == null || !cam.enabled || cam.gameObject == null || !cam.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    // Goes by the object name; Unity's Camera.main looks for the MainCamera tag
                    // instead.
                    if (cam.gameObject.name == "Main Camera")
                    {
                        return cam;
                    }
                    if (first == null)
                    {
                        first = cam;
                    }
                }
                return first;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 local = ViewDirection(position);
            Quaternion rot = transform.rotation;
            Vector3 origin = transform.position + rot * (local * nearClipPlane);
            return new Ray(origin, rot * local);
        }

        // Pixel x and y (origin bottom-left) and z, the distance along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Quaternion rot = transform.rotation;
            Vector3 d = position - transform.position;
            float lx = Vector3.Dot(d, rot * Vector3.right);
            float ly = Vector3.Dot(d, rot * Vector3.up);
            float lz = Vector3.Dot(d, rot * Vector3.forward);
            float z = System.MathF.Abs(lz) < 1e-6f ? (lz < 0f ? -1e-6f : 1e-6f) : lz;
            float tanY = TanHalfFov();
            float nx = lx / (z * tanY * Aspect());
            float ny = ly / (z * tanY);
            // Always spans the whole Screen; Unity measures from the camera's pixelRect, which may
            // cover only part of it.
            return new Vector3((nx + 1f) * 0.5f * Width(), (ny + 1f) * 0.5f * Height(), lz);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = ViewDirection(position) * position.z;
            return transform.position + transform.rotation * local;
        }

        // Camera-space direction through a pixel, scaled so its forward part is 1.
        private Vector3 ViewDirection(Vector3 screen)
        {
            float nx = screen.x / Width() * 2f - 1f;
            float ny = screen.y / Height() * 2f - 1f;
            float tanY = TanHalfFov();
            return new Vector3(nx * tanY * Aspect(), ny * tanY, 1f);
        }

        private float TanHalfFov()
        {
            return Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
        }

        private static float Width()
        {
            return System.MathF.Max(1f, Screen.width);
        }

        private static float Height()
        {
            return System.MathF.Max(1f, Screen.height);
        }

        private static float Aspect()
        {
            return Width() / Height();
        }
    }
}
