// Stand-in for UnityEngine.UI's ScrollRect and GridLayoutGroup: their settings and scroll position (no layout pass).
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public RectTransform content;

        public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); } }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public int constraintCount = 2;
    }
}
