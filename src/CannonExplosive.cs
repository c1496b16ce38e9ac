/*
 * A special cannon whose first volley (index 0, one ball per spawn point) uses the explosive
 * prefab while later volleys use the themed ball. It always asks to be removed when its turns run
 * out.
 */
using UnityEngine;

public class CannonExplosive : Cannon
{
	[SerializeField] private GameObject m_prefabExplosiveBall;

	public override bool ShouldSpecialCannonBeRemoved ()
	{
		return true;
	}

	public override CannonController.CannonType GetCannonType ()
	{
		return CannonController.CannonType.EXPLOSIVE;
	}

	protected override GameObject CreateBallAtIndex (int index, Vector3 spawnPoint, Transform parent)
	{
		if( index == 0 )
		{
			return GameObject.Instantiate (m_prefabExplosiveBall, spawnPoint, Quaternion.identity, parent);
		}

		return base.CreateBallAtIndex (index, spawnPoint, parent);
	}

	protected override void Fire ()
	{
		base.Fire ();

		// Plays in addition to the normal fire sounds from base.Fire.
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.P_BOMB_FIRED, AudioChannels.CHANNEL_SFX);
	}
}
