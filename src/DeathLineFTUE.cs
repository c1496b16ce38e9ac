/*
 * Death-line tutorial overlay. Init blocks cannon input, and closing saves that the tutorial was
 * seen, turns cannon input back on and removes the tutorial, so the two calls bracket the time the
 * player cannot fire.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Utils;
using Core.Localisation;

public class DeathLineFTUE : MonoBehaviour {

    [SerializeField] GameObject m_pointyHand;

    public void Init(List<GameObject> pegs)
    {
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
    }

    public void OnClosePress()
    {
        MonoSingleton<SaveHelpers>.Instance.SetHasSeenDeathLineFTUE();
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
        MonoSingleton<FTUEManager>.Instance.RemoveDeathLineFTUE();
    }

}
