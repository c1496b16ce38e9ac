/*
 * A special cannon with a longer aim preview. It raises the bounce limit to extraAimBounces and
 * always asks to be removed when its turns expire.
 */
using UnityEngine;

public class CannonExtraAim : Cannon
{
	// We must overide the awake to change the arc bounces
	protected override void Awake ()
	{
		base.Awake ();

		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings ();
		m_arcBounces = gameSettings.cannonSettings.extraAimBounces;

	}

	public override bool ShouldSpecialCannonBeRemoved ()
	{
		return true;
	}

	public override CannonController.CannonType GetCannonType ()
	{
		return CannonController.CannonType.EXTRA_AIM;
	}

	/// <summary>
	/// Runs once the simulated ball reaches m_arcBounces collisions, and lets the preview continue
	/// for extraAimLineLength more steps.
	/// </summary>
	protected override void SetStepsToFinish ()
	{
		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings ();
		m_stepsToFinishSimulation = gameSettings.cannonSettings.extraAimLineLength;
	}
}
