// Stand-in for UnityEngine's Canvas, CanvasGroup (alpha/interactable switch) and RectTransformUtility's hit test.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public static class RectTransformUtility
    {
        // With no camera (overlay canvas) UI world units are screen pixels, as Unity lays such a canvas out.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            return rect.rect.Contains((Vector2)rect.InverseTransformPoint(world));
        }
    }
}
