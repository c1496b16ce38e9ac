/*
 * Base for screens held by ScreenManager. Awake caches the UIAnimator on the same object, which is
 * null if there is none. OnBackPressed does nothing until a subclass overrides it.
 */
using Core.Utils;

namespace UI
{
    public class Screen : RequestBaseBehaviour
    {
        protected UIAnimator m_uiAnimator;

        protected override void Awake()
        {
            base.Awake();
            m_uiAnimator = GetComponent<UIAnimator>();
        }

        public virtual void OnBackPressed() { }
    }
}
