/*
 * Behaves as the bumper basket, but reads its active turns from the XL setting instead of the
 * bumper one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Utils;

public class XLBucket : BumperBucket
{
    protected override void GrabBucketActiveTurns()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        m_numberOfTurnsRemaining = gameSettings.basketSettings.xlBasketActiveTurns;
    }
}
