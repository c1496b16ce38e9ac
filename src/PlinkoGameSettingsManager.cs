/*
 * Plinko-specific settings manager. Initialize installs a default PlinkoGameSettings, Initialise
 * replaces it with the settings held by a given scriptable asset, and GetGameSettings casts the
 * stored base settings back. Instance gets the shared GameSettingsManager singleton, typed as this
 * class.
 */
using Core.Utils;
using Evrario;
using PlinkoServerObject;

public class PlinkoGameSettingsManager : GameSettingsManager
{
	private GameSettingsScriptable m_gameSettingsScriptable;

	public static new PlinkoGameSettingsManager Instance
	{
		get { return MonoSingleton<GameSettingsManager>.GetTypedInstance<PlinkoGameSettingsManager>(); }
	}

	protected override void Initialize()
	{
		m_gameSettings = new PlinkoGameSettings();
	}

	public new PlinkoGameSettings GetGameSettings()
	{
		// The cast throws an InvalidCastException if the stored settings are of any other type.
		return (PlinkoGameSettings) base.GetGameSettings();
	}

	public void Initialise(GameSettingsScriptable gameSettingsScriptable)
	{
		m_gameSettingsScriptable = gameSettingsScriptable;
		// The settings object taken from the asset replaces whatever Initialize created.
		m_gameSettings = m_gameSettingsScriptable.gameSettings;
	}

    protected override void SetScriptable()
    {
    }
}
