/*
 * Chooses, creates and swaps the active cannon, and keeps the ball count and cannon type that
 * persist between levels in a SaveState. Initialise picks a save state, makes the themed cannon
 * the default, maps the saved type to a prefab in m_cannonChangeTo and instantiates it. Power-up
 * selection and the turn countdown in SetupForNextLevel only set m_cannonChangeTo and start the
 * change animation. The swap itself waits for AnimEventChangeCannon. The controller is also each
 * cannon's delegate and reports the saved ball count as its total.
 */
using System.Collections;
using UnityEngine;
using Core.Utils;

public class CannonController : PlinkoCore.PlinkoBaseBehaviour, Cannon.IDelegate
{
	private const string ANIM_STARTSTATE   	 = "StartState";
	private const string ANIM_CHANGECANNON   = "ChangeCannon";
	/// <summary>
	/// Seconds SwapLaserCannon waits before it starts the change animation.
	/// </summary>
	private const float  LASER_SWAP_DELAY = 0.7f;

	[System.Serializable]
	public class SaveState
	{
		/// <summary>
		/// Each newly created cannon is loaded with this count, and GetTotalBallCount reports it.
		/// </summary>
		public int m_gameBalls;
		/// <summary>
		/// CreateCannon overwrites this with the type of the cannon it has just built.
		/// </summary>
		public CannonType m_cannonType;

		public SaveState(int gameBalls = 0, CannonType cannonType = CannonType.NORMAL )
		{
			m_gameBalls = gameBalls;
			m_cannonType = cannonType;
		}

		public void FillFromLevel( PlinkoServerObject.Level level )
		{
			// A level always starts with the normal cannon, whatever type was saved before.
			m_cannonType = CannonType.NORMAL;
			m_gameBalls = level.cannon_balls;
		}
	}

	public enum CannonType
	{
		NORMAL,
		SHOTGUN,
		EXTRA_AIM,
		EXPLOSIVE,
		LASER
	}

	[SerializeField] private GameObject m_prefabCannonNormal;
	[SerializeField] private GameObject m_prefabCannonShotgun;
	[SerializeField] private GameObject m_prefabCannonExtraAim;
	[SerializeField] private GameObject m_prefabCannonExplosive;
	[SerializeField] private GameObject m_prefabCannonLaser;
	[SerializeField] private Transform  m_cannonContainer;

	/// <summary>
	/// The same object that GenerateSaveState hands out, so the caller sees every later change to
	/// it.
	/// </summary>
	private SaveState m_saveState;
	private Cannon m_activeCannon;
	/// <summary>
	/// The prefab the next CreateCannon will instantiate. It is null after a power-up that the
	/// switch in HandlePowerUpSelected does not handle.
	/// </summary>
	private GameObject m_cannonChangeTo;
	/// <summary>
	/// Turns left for a special cannon. HandlePowerUpSelected sets it, and each SetupForNextLevel
	/// decrements it.
	/// </summary>
	private int m_currentCannonTurn;

	public void Initialise( SaveState saveState )
	{

		// A null save state means a new game: the ball count comes from the server settings and
		// the type defaults to NORMAL.
		if (saveState != null) {
			m_saveState = saveState;
		} else {
			PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings ();
			m_saveState = new SaveState (gameSettings.cannonSettings.startBallsCount);
		}

		// Default Cannon
		SetDefaultCannon();


		// Set the cannon type to change to from the save data
		SetCannonChangeToFromSaveData();

		// The order matters: SetDefaultCannon runs first so that NORMAL maps to the themed prefab,
		// and SetCannonChangeToFromSaveData then overrides it for special types.
		CreateCannon ();

	}

	void SetDefaultCannon ()
	{
		CannonThemeAccessor cannon = (CannonThemeAccessor)Core.Utils.MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory ("cannon");
		// The equipped theme replaces the inspector prefab, so every later revert to normal uses
		// the new theme.
		m_prefabCannonNormal = cannon.cannon;
		m_cannonChangeTo = m_prefabCannonNormal;
	}

	protected override void AddEventHandlers ()
	{
		base.AddEventHandlers ();

		UIEvents.XPRewardEquip += HandleXPRewardEquip;
		GameEvents.PowerUpSelected += HandlePowerUpSelected;
	}

	protected override void RemoveEventHandlers ()
	{
		base.RemoveEventHandlers ();

		UIEvents.XPRewardEquip -= HandleXPRewardEquip;
		GameEvents.PowerUpSelected -= HandlePowerUpSelected;
	}

	void HandleXPRewardEquip (string category)
	{
		if( category == "cannon" )
		{
			SetDefaultCannon();

			// A new theme is animated in only while the normal cannon is active. A special cannon
			// picks up the theme when it reverts.
			if( m_saveState.m_cannonType == CannonType.NORMAL )
			{
				m_uiAnimator.PlayAnimation (ANIM_CHANGECANNON, () =>{
					if(!MonoSingleton<GameManager>.Instance.IsGameOver())
					{
						MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
					}
				});
			}
		}
	}

	private void SetCannonChangeToFromSaveData()
	{
		switch( m_saveState.m_cannonType )
		{
		case CannonType.NORMAL:
			m_cannonChangeTo = m_prefabCannonNormal;
			break;
		case CannonType.SHOTGUN:
			m_cannonChangeTo = m_prefabCannonShotgun;
			break;
		case CannonType.EXTRA_AIM:
			m_cannonChangeTo = m_prefabCannonExtraAim;
			break;
		case CannonType.EXPLOSIVE:
			m_cannonChangeTo = m_prefabCannonExplosive;
			break;
		case CannonType.LASER:
			m_cannonChangeTo = m_prefabCannonLaser;
			break;
		// Unknown types leave the themed normal prefab from SetDefaultCannon in place.
		default:
			break;
		}
	}

	// Called at start and when the character changes
	private void CreateCannon()
	{
		GameObject cannonObject = GameObject.Instantiate (m_cannonChangeTo);
		cannonObject.transform.SetParent (m_cannonContainer, false);

		// Store the script
		m_activeCannon = cannonObject.GetComponent<Cannon>();

		// Pass in all it's delegates / data required
		m_activeCannon.Initialise(this, m_saveState.m_gameBalls );

		// Set the cannon type data in case it changes
		m_saveState.m_cannonType = m_activeCannon.GetCannonType ();
	}

	public int GetGameBallsCount()
	{
		return m_saveState.m_gameBalls;
	}

	public void AwardNewGameBall()
	{
		m_saveState.m_gameBalls++;
	}

	public void SetupForNextLevel()
	{
		// For example, shotgunActiveTurns = 3 counts down 2, 1, 0, and at 0 the counter is
		// refilled from extraAimActiveTurns before the cannon is asked whether to leave.
		if( m_saveState.m_cannonType != CannonType.NORMAL )
		{
			m_currentCannonTurn--;

			if( m_currentCannonTurn <= 0 )
			{
				PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings ();
				m_currentCannonTurn = gameSettings.cannonSettings.extraAimActiveTurns;

				// A cannon that is being removed does not get SetupForNextLevel. The replacement
				// is built with the saved ball count once the animation event fires.
				if (m_activeCannon.ShouldSpecialCannonBeRemoved ()) {
					if (m_activeCannon.GetCannonType () == CannonType.LASER) {
						StartCoroutine (SwapLaserCannon ());
					} else {
						m_cannonChangeTo = m_prefabCannonNormal;
						m_uiAnimator.PlayAnimation (ANIM_CHANGECANNON);
						Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.POWERUP_CANNON_REPLACED, AudioChannels.CHANNEL_SFX);
					}

					// In endless mode with power-ups always on, losing the special cannon sends a
					// new power-up win.
					if (MonoSingleton<GameManager>.Instance.IsPowerUpAlwaysOn() && MonoSingleton<GameManager>.Instance.GetGameType () == GameManager.GameType.ENDLESS) {
						GameEvents.SendPowerUpWonEvent ();
					}

				} else {
					m_activeCannon.SetupForNextLevel ();
				}
			} 
			else
			{
				m_activeCannon.SetupForNextLevel ();
			}

		} else {
			m_activeCannon.SetupForNextLevel ();
		}
	}

	private IEnumerator SwapLaserCannon () {
		yield return new WaitForSeconds( LASER_SWAP_DELAY );
		m_cannonChangeTo = m_prefabCannonNormal;
		m_uiAnimator.PlayAnimation (ANIM_CHANGECANNON);
		Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.POWERUP_CANNON_REPLACED, AudioChannels.CHANNEL_SFX);
	}

	public void HandlePowerUpSelected( GameManager.PowerUpType powerUp )
	{
		// Clearing this first means an unhandled power-up leaves it null and skips the animation
		// below.
		m_cannonChangeTo = null;
		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings ();

		switch( powerUp )
		{
		case GameManager.PowerUpType.CANNON_SHOTGUN:
			m_currentCannonTurn = gameSettings.cannonSettings.shotgunActiveTurns;
			m_cannonChangeTo = m_prefabCannonShotgun;
			Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.P_SHOTGUN_EQUIPPED, AudioChannels.CHANNEL_SFX);
			break;
		case GameManager.PowerUpType.CANNON_EXTRA_AIM:
			m_currentCannonTurn = gameSettings.cannonSettings.extraAimActiveTurns;
			m_cannonChangeTo = m_prefabCannonExtraAim;
			Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.P_EXTRAAIM_EQUIPPED, AudioChannels.CHANNEL_SFX);
			break;
		case GameManager.PowerUpType.CANNON_EXPLOSIVE:
			m_currentCannonTurn = gameSettings.cannonSettings.explosiveActiveTurns;
			m_cannonChangeTo = m_prefabCannonExplosive;
			Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.P_BOMB_EQUIPPED, AudioChannels.CHANNEL_SFX);
			break;
		case GameManager.PowerUpType.CANNON_LASER:
			m_currentCannonTurn = gameSettings.cannonSettings.laserActiveTurns;
			m_cannonChangeTo = m_prefabCannonLaser;
			Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.P_LASER_EQUIPPED, AudioChannels.CHANNEL_SFX);
			break;
		default:
			break;
		}

		// Interaction is turned back on after the animation only if the game is not over.
		if( m_cannonChangeTo != null )
		{
			m_uiAnimator.PlayAnimation (ANIM_CHANGECANNON, () =>{
				if(!MonoSingleton<GameManager>.Instance.IsGameOver())
				{
					MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
				}
			});
			Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot (AudioClips.POWERUP_CANNON_REPLACED, AudioChannels.CHANNEL_SFX);
		}
	}


	// Getters

	public Cannon GetCurrentCannon()
	{
		return m_activeCannon;
	}

	private void RemoveCannon()
	{
		Destroy (m_activeCannon.gameObject);
		m_activeCannon = null;
	}

	// Animation Events

	// Called when the cannon disappears completely in the animation
	public void AnimEventChangeCannon()
	{
		// CreateCannon records the new cannon's type, so a revert sets the saved type back to
		// NORMAL.
		RemoveCannon();
		CreateCannon();

		MonoSingleton<GameManager>.Instance.PowerUpAcquired ();
	}

	public void AnimEventChangeCannonFinished()
	{
		if(!MonoSingleton<GameManager>.Instance.IsGameOver())
		{
			MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
		}
	}

	public SaveState GenerateSaveState()
	{
		return m_saveState;
	}

	// Cannon Delegate

	public int GetTotalBallCount ()
	{
		// Cannon reads this when firing to decide how many volleys to start, and in
		// SetupForNextLevel to refill its counter.
		return GetGameBallsCount ();
	}
}
