// Stand-in for UnityEngine's Camera: an orthographic view of the screen, with the screen/viewport/world point conversions.
namespace UnityEngine
{
    /// <summary>
    /// This camera is always orthographic and has no perspective mode or viewport rect, unlike
    /// Unity's Camera, which supports both.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;

        Vector2 HalfView => new Vector2(orthographicSize * aspect, orthographicSize);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var h = HalfView;
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * h.x, (v.y * 2 - 1) * h.y, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var h = HalfView;
            return new Vector3((l.x / h.x + 1) / 2, (l.y / h.y + 1) / 2, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
