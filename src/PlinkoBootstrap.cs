/*
 * Boots the game from a singleton's Awake by setting up debugging, text, settings, save data,
 * messaging, popups, theme, screens, levels and inventory in a fixed order, and then showing the
 * splash screen. Afterwards it relays the app's pause state to GameEvents and turns the Escape key
 * into a system back event.
 */
using System;
using Core;
using Core.Debugging;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Evrario.Market;
using static PlinkoSystems;
using UI;
using UnityEngine;

public class PlinkoBootstrap : MonoSingleton<PlinkoBootstrap>
{
    [SerializeField] GameObject m_themeManager = null;
    [SerializeField] Canvas m_canvas = null;
    [SerializeField] GameSettingsScriptable    m_gamesSettingsScriptable;
    [SerializeField] LevelsScriptable          m_levelScriptable;
    [SerializeField] ThemeInventoryScriptable  m_themeInventoryScriptable;

    protected override void Init()
    {

    }

    protected override void Awake()
    {
        base.Awake();

        // Only iOS gets an explicit 60 fps target; every other platform keeps Unity's default
        // frame rate.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.targetFrameRate = 60;
        }

        Debugger.Init(typeof(Systems));

        const string className = "UnversionedClass";
        Type type = Type.GetType( className );
        // Type.GetType returns null when no loaded type has this name, so an instance is created
        // only when such a type is in the build.
        if (type != null)
        {
            Activator.CreateInstance( type );
        }

        TextManager.Initialize();
        PlinkoGameSettingsManager.Instance.Initialise(m_gamesSettingsScriptable);
        PlinkoSaveData.Instance.Touch();        
        AppDelegateLoudspeaker.Instance.SetReadyForMessages();
        AssignEventsToAnalyticsHandler();
        LocalPushNotification.CancelAllLocalNotifications();
        PopupTracker.Instance.Touch();
        if (m_themeManager != null)
        {
            Instantiate(m_themeManager);
        }
        ScreenManager.Instance.SetRootCanvas(m_canvas);
        LevelManager.Instance.FetchLevels(m_levelScriptable);
        
        InventoryItemManager.Instance.Initialise(m_themeInventoryScriptable);
        // The splash screen is requested last, after the root canvas, levels and inventory are in
        // place.
        GameManager.Instance.ShowSplashScreen();
    }

    protected override void Start()
    {
        base.Start();
    }

    void AssignEventsToAnalyticsHandler()
    {
    }

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it resumes, and the
    /// flag reaches PauseEvent listeners unchanged.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        GameEvents.SendPauseEvent(paused);
    }

    protected override void Update()
    {
        base.Update();
        // Android's back button arrives in Unity as KeyCode.Escape, so each press raises one
        // system back event on the frame it happens.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GeneralEvents.SendSystemBackPressedEvent();
        }
    }
}
