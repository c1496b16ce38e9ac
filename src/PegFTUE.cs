/*
 * Explains a peg type: Init fills in a localised title and description and shows the matching
 * sprite, and Continue removes the panel through the FTUE manager and records that peg as seen in
 * save data.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PegFTUE : MonoBehaviour
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_desc;

    /// <summary>
    /// Indexed by position: 0 slow, 1 death, 2 shrink, 3 force field, 4 spinning; at least five
    /// entries are needed or the spinning case throws, and Init only switches one on without hiding
    /// the rest.
    /// </summary>
    [SerializeField]
    private GameObject[] m_pegSprites;

    /// <summary>
    /// Kept from Init so that Continue saves the same peg that was explained.
    /// </summary>
    private PegSpawner.TypeOfPegs m_peg;

    public void Init(PegSpawner.TypeOfPegs peg)
    {
        m_peg = peg;

        switch (m_peg)
        {
            case PegSpawner.TypeOfPegs.SLOW:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPeg.SlowTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPeg.SlowDesc");
                m_pegSprites[0].SetActive(true);
                break;
            case PegSpawner.TypeOfPegs.DEATH:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPeg.DeathTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPeg.DeathDesc");
                m_pegSprites[1].SetActive(true);
                break;
            case PegSpawner.TypeOfPegs.SHRINK:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPeg.ShrinkTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPeg.ShrinkDesc");
                m_pegSprites[2].SetActive(true);
                break;
            case PegSpawner.TypeOfPegs.FORCE_FIELD:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPeg.ForcefieldTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPeg.ForcefieldDesc");
                m_pegSprites[3].SetActive(true);
                break;
            case PegSpawner.TypeOfPegs.SPINNING:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPeg.SpinTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPeg.SpinDesc");
                m_pegSprites[4].SetActive(true);
                break;
            // Any other peg type gets the spinning text with the slow sprite at index 0.
            default:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPeg.SpinTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPeg.SpinDesc");
                m_pegSprites[0].SetActive(true);
                break;
        }
    }

    public void OnContinuePressed()
    {
        // The panel is removed first, then the peg is marked as seen so it is not explained again.
        FTUEManager.Instance.RemovePegFTUE();
        MonoSingleton<SaveHelpers>.Instance.SetViewedPegFTUE(m_peg);
    }
}
