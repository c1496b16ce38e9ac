/*
 * Asset created from the editor menu that holds string settings for the native Android plugins.
 * EventPush and Payment load it through Resources.Load.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Create Config/MediationConfig")]
public class MediationConfiguration : ScriptableObject {
    /// <summary>
    /// A new asset starts with this placeholder value.
    /// </summary>
    public string KA_ID = "YOUR_KA_ID";
    public string KA_CHANNEL = string.Empty;

    public string Slot_ID_Interstitial_1 = string.Empty;
    public string Slot_ID_Interstitial_2 = string.Empty;
    public string Slot_ID_Interstitial_3 = string.Empty;
    public string Slot_ID_Splash = string.Empty;
    public string Slot_ID_RewardVideo = string.Empty;
    public string Slot_ID_Banner = string.Empty;
    public string Mediation_App_Id = string.Empty;
    public string Mediation_Session_Id = string.Empty;

    /// <summary>
    /// Payment.Init passes these two values to the payment wrapper's native init.
    /// </summary>
    public string Pay_App_Id = string.Empty;
    public string Pay_Session_Id = string.Empty;

    public string Position_ID_Interstitial = string.Empty;
    public string Position_ID_Splash = string.Empty;
    public string Position_ID_RewardVideo = string.Empty;
    public string Position_ID_Banner = string.Empty;
    /// <summary>
    /// EventPush.InitTD passes these two values to the EventReport native init.
    /// </summary>
    public string TD_AppID = string.Empty;
    public string TD_Channel = string.Empty;
}
