/*
 * Base component that caches a sibling UIAnimator in Awake and pairs event hooks: subclasses
 * override AddEventHandlers, which runs in Awake, and RemoveEventHandlers, which runs in
 * OnDestroy.
 */
using UI;
using UnityEngine;
using Core.Utils;

namespace PlinkoCore
{
    public class PlinkoBaseBehaviour : RequestBaseBehaviour
    {
        protected UIAnimator m_uiAnimator;

        protected override void Awake()
        {
            base.Awake();

            m_uiAnimator = GetComponent<UIAnimator>();
            AddEventHandlers();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEventHandlers();
        }

        protected virtual void AddEventHandlers() { }
        protected virtual void RemoveEventHandlers() { }
    }
}
