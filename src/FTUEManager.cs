/*
 * Spawns and removes tutorial overlay prefabs on the game canvas, keeping at most one live
 * instance of each kind in a cached component reference. Each Create method instantiates its
 * serialized prefab under GameManager's canvas transform only while the matching reference is
 * null, takes the component and, for most kinds, calls its Init with the caller's data. The
 * matching Remove method destroys that GameObject and clears the reference, so a later Create can
 * spawn a fresh overlay. IsFTUEShowing reads six of these references so that the death-line and
 * bucket overlays stay hidden while another is up, and RemoveFTUES clears those same six.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

public class FTUEManager : MonoSingleton<FTUEManager>
{
    [SerializeField]
    private GameObject m_pegFTUEGO;

    [SerializeField]
    private GameObject m_bucketFTUEGO;

    [SerializeField]
    private GameObject m_challengeFTUEGO;

    [SerializeField]
    private GameObject m_powerUpFTUEGO;

    [SerializeField]
    private GameObject m_EndlessFTUEGO;

    [SerializeField]
    private GameObject m_NoNetworkFTUEGO;

    [SerializeField]
    private GameObject m_powerUpHandFTUEGO;

    [SerializeField]
    private GameObject m_powerUpTypeFTUEGO;

    [SerializeField]
    private GameObject m_deathLineFTUEGO;



    /// <summary>
    /// Each reference is non-null only while its overlay exists; Unity's overloaded null check also
    /// treats an overlay destroyed elsewhere as absent, so Create will spawn it again.
    /// </summary>
    private PegFTUE m_pegFTUE;
    private BasketFTUE m_bucketFTUE;
    private ChallengeFTUE m_challengeFTUE;
    private NoNetworkFTUE m_noNetworkFTUE;
    private EndlessTUE m_EndlessTUE;
    private PowerUpFTUE m_powerUpFTUE;
    private FTUEPowerUpHand m_powerUpHandFTUE;
    private PowerUpDescriptionFTUE m_powerUpTypeFTUE;
    private DeathLineFTUE m_deathLineFTUE;

    protected override void Init()
    {
    }

    public void CreateDeathLineFTUE(List<GameObject> pegs)
    {
        // Returns early while any of the six tracked overlays is up, including an existing
        // death-line overlay, so the pegs list is only used for a fresh instance.
        if (IsFTUEShowing())
            return;

        if (m_deathLineFTUE == null)
        {
            GameObject deathLineInstGO = GameObject.Instantiate(m_deathLineFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_deathLineFTUE = deathLineInstGO.GetComponent<DeathLineFTUE>();
            m_deathLineFTUE.Init(pegs);
        }
    }

    public void RemoveDeathLineFTUE()
    {
        // UnityEngine.Object converts to false when null or already destroyed, so calling Remove
        // twice or with nothing shown does nothing.
        if (m_deathLineFTUE)
        {
            // Destroy takes effect at the end of the frame, but the reference is cleared right
            // away, so IsFTUEShowing reports false immediately.
            GameObject.Destroy(m_deathLineFTUE.gameObject);
            m_deathLineFTUE = null;
        }
    }

    public void CreatePegFTUE(PegSpawner.TypeOfPegs peg)
    {
        if (m_pegFTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_pegFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_pegFTUE = ftueInstance.GetComponent<PegFTUE>();
            m_pegFTUE.Init(peg);
        }
    }

    public void RemovePegFTUE()
    {
        if (m_pegFTUE)
        {
            GameObject.Destroy(m_pegFTUE.gameObject);
            m_pegFTUE = null;
        }
    }

    public void CreatePowerUpDescFTUE(GameManager.PowerUpType powerUp)
    {
        if (m_powerUpTypeFTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_powerUpTypeFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_powerUpTypeFTUE = ftueInstance.GetComponent<PowerUpDescriptionFTUE>();
            m_powerUpTypeFTUE.Init(powerUp);
        }
    }

    public void RemovePowerUpDescFTUE()
    {
        if (m_powerUpTypeFTUE)
        {
            GameObject.Destroy(m_powerUpTypeFTUE.gameObject);
            m_powerUpTypeFTUE = null;
        }
    }

    public void CreatePowerUpFTUE()
    {
        if (m_powerUpFTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_powerUpFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_powerUpFTUE = ftueInstance.GetComponent<PowerUpFTUE>();
            m_powerUpFTUE.Init();
        }
    }

    public void RemovePowerUpFTUE()
    {
        if (m_powerUpFTUE)
        {
            GameObject.Destroy(m_powerUpFTUE.gameObject);
            m_powerUpFTUE = null;
        }
    }

    /// <summary>
    /// The hand overlay gets no Init call, is not counted by IsFTUEShowing and is not cleared by
    /// RemoveFTUES.
    /// </summary>
    public void CreatePowerUpHandFTUE()
    {
        if (m_powerUpHandFTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_powerUpHandFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_powerUpHandFTUE = ftueInstance.GetComponent<FTUEPowerUpHand>();
        }
    }

    public void RemovePowerUpHandFTUE()
    {
        if (m_powerUpHandFTUE)
        {
            GameObject.Destroy(m_powerUpHandFTUE.gameObject);
            m_powerUpHandFTUE = null;
        }
    }

    public void CreateBucketFTUE()
    {
        // With the peg overlay up, IsFTUEShowing is true and no bucket overlay is created; the
        // call is not queued for later.
        if (IsFTUEShowing())
            return;

        if (m_bucketFTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_bucketFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_bucketFTUE = ftueInstance.GetComponent<BasketFTUE>();
        }
    }

    public void RemoveBucketFTUE()
    {
        if (m_bucketFTUE)
        {
            GameObject.Destroy(m_bucketFTUE.gameObject);
            m_bucketFTUE = null;
        }
    }

    /// <summary>
    /// The hand, endless and no-network overlays are left in place; they need their own Remove
    /// calls.
    /// </summary>
    public void RemoveFTUES()
    {
        RemoveBucketFTUE();
        RemovePegFTUE();
        RemoveChallengeFTUE();
        RemovePowerUpFTUE();
        RemovePowerUpDescFTUE();
        RemoveDeathLineFTUE();
    }

    public bool IsFTUEShowing()
    {
        // Example: only m_powerUpTypeFTUE set gives true, which blocks CreateBucketFTUE and
        // CreateDeathLineFTUE but none of the other Create methods.
        return m_pegFTUE || m_bucketFTUE || m_challengeFTUE || m_powerUpFTUE || m_powerUpTypeFTUE || m_deathLineFTUE;
    }

    public void CreateChallengeFTUE()
    {
        if (m_challengeFTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_challengeFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_challengeFTUE = ftueInstance.GetComponent<ChallengeFTUE>();
            m_challengeFTUE.Init();
        }
    }
    /// <summary>
    /// The int is passed straight to the overlay's Init; this overlay and the no-network one are
    /// not counted by IsFTUEShowing.
    /// </summary>
    public void CreateEndlessFTUE(int num)
    {
        if (m_EndlessTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_EndlessFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_EndlessTUE = ftueInstance.GetComponent<EndlessTUE>();
            m_EndlessTUE.Init(num);
        }

    }

    public void CreateNoNetworkFTUE(int num)
    {
        if (m_noNetworkFTUE == null)
        {
            GameObject ftueInstance = GameObject.Instantiate(m_NoNetworkFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_noNetworkFTUE = ftueInstance.GetComponent<NoNetworkFTUE>();
            m_noNetworkFTUE.Init(num);
        }

    }

    public void RemoveEndlessFTUE()
    {
        if (m_EndlessTUE)
        {
            GameObject.Destroy(m_EndlessTUE.gameObject);
            m_EndlessTUE = null;
        }
    }
    public void RemoveNoNetworkFTUE()
    {
        if (m_noNetworkFTUE)
        {
            GameObject.Destroy(m_noNetworkFTUE.gameObject);
            m_noNetworkFTUE = null;
        }
    }

    public void RemoveChallengeFTUE()
    {
        if (m_challengeFTUE)
        {
            GameObject.Destroy(m_challengeFTUE.gameObject);
            m_challengeFTUE = null;
        }
    }

}
