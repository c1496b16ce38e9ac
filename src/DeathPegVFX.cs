/*
 * A hit effect that takes a rotation, keeps only its z and w parts, plays its kill animation and
 * destroys its own object when that animation reports finished.
 */
using UI;
using UnityEngine;

public class DeathPegVFX : MonoBehaviour
{
    private const string ANIM_DEFAULT = "Default";
    private const string ANIM_KILLBALL = "KillBall";

    [SerializeField]
    private UIAnimator m_anim;

    public void PlayHitVFX( Quaternion rot)
    {
        rot.x = 0;
        rot.y = 0;
        m_anim.PlayAnimation(ANIM_KILLBALL, OnHitAnimFinished);
        gameObject.transform.rotation = rot;
    }

    void OnHitAnimFinished()
    {
        Destroy( gameObject );
    }

}
