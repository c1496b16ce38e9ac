/*
 * Owns a level's cannon controller, basket controller and background. Initialise stores a save
 * state, or a new empty one, and hands its parts first to the cannon, then to the basket along
 * with the cannon's ball count, and then builds the background from the equipped theme. The
 * background is rebuilt whenever a "background" reward is equipped. StartNextRound keeps the same
 * cannon-then-basket order, and GenerateSaveState refreshes both parts into the stored object.
 */
using System;
using UnityEngine;

public class Level : MonoBehaviour
{
    [SerializeField]
    private Transform m_backgroundContainer;
    [SerializeField]
    private Sprite m_backgroundTileSimple;
    [SerializeField]
    private Sprite m_backgroundTileRibbed;
    [SerializeField]
    private Color[] m_backgroundTilesColors;
    [SerializeField]
    private BasketController m_basketController;
    [SerializeField]
    private CannonController m_cannonController;
    [SerializeField]
    private GameObject m_hudMarker;
    [SerializeField]
    private GameObject m_firstRoundsFTUE;
    [SerializeField]
    private TMPro.TextMeshPro m_ftueText;

    // this is our background, and will either be a global or be fetched via the player save data item
    private GameObject m_bg = null;

    /// <summary>
    /// FillFromLevel builds fresh sub-states, with the cannon starting at 0 and NORMAL, then lets
    /// each fill itself from the server level.
    /// </summary>
    [Serializable]
    public class SaveState
    {
        public CannonController.SaveState       m_cannonControllerSaveState;
        public BasketController.SaveState       m_basketControllerSaveState;

        public void FillFromLevel( PlinkoServerObject.Level level )
        {
            m_cannonControllerSaveState = new CannonController.SaveState(0, CannonController.CannonType.NORMAL);
            m_basketControllerSaveState = new BasketController.SaveState();

            m_cannonControllerSaveState.FillFromLevel( level );
            m_basketControllerSaveState.FillFromLevel( level );
        }
    }

    private Level.SaveState m_saveState = null;

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy, so the static event stops calling this level
    /// once it is destroyed.
    /// </summary>
    private void Start()
    {
        UIEvents.XPRewardEquip += HandleXPRewardEquip;
    }

    private void OnDestroy()
    {
        UIEvents.XPRewardEquip -= HandleXPRewardEquip;
    }

    private void HandleXPRewardEquip(string category)
    {
        if (category == "background")
        {
            SetBackgroundFromTheme();
        }
    }

    private void SetBackgroundFromTheme()
    {
        // The previous background is destroyed first, so the container holds one instance at a
        // time.
        if( m_bg != null )
        {
            Destroy(m_bg);
        }

        var themeManager = Core.Utils.MonoSingleton<InventoryItemThemeManager>.Instance;
        // The cast throws InvalidCastException if the equipped "background" item is not a
        // BackgroundThemeAccessor.
        var backgroundTheme = (BackgroundThemeAccessor)themeManager.GetCurrentlyEquippeditemFromCatagory("background");

        m_bg = Instantiate(backgroundTheme.background, m_backgroundContainer);
    }

    public void Initialise( Level.SaveState saveState )
    {
        if( saveState != null )
        {
            m_saveState = saveState;
        }
        else
        {
            // A new SaveState leaves both sub-states null, and those nulls are what the
            // controllers receive.
            m_saveState = new Level.SaveState();
        }

        m_cannonController.Initialise(m_saveState.m_cannonControllerSaveState);
        // The basket is set up after the cannon because it needs the cannon's ball count.
        m_basketController.Initialise(m_saveState.m_basketControllerSaveState, m_cannonController.GetGameBallsCount() );

        SetBackgroundFromTheme();
    }

    public void ContinueFromGameOver()
    {

    }

    public void AwardNewGameBall()
    {
        m_cannonController.AwardNewGameBall();
    }

    public void StartNextRound()
    {
        m_cannonController.SetupForNextLevel();
        // Same order as Initialise: the basket reads the ball count after the cannon has advanced.
        m_basketController.SetupForNextLevel( m_cannonController.GetGameBallsCount() );
    }

    public CannonController.CannonType GetCannonType()
    {
        // Builds a full cannon save state only to read its type.
        return m_cannonController.GenerateSaveState().m_cannonType;
    }

    public BasketController GetBasketController()
    {
        return m_basketController;
    }

    public CannonController GetCannonController()
    {
        return m_cannonController;
    }

    public Vector3 GetWorldHUDMarkerPosition()
    {
        return m_hudMarker.transform.position;
    }

    public Level.SaveState GenerateSaveState()
    {
        // Overwrites the stored object's fields and returns that same instance, so callers share
        // it rather than get a copy.
        m_saveState.m_cannonControllerSaveState = m_cannonController.GenerateSaveState();
        m_saveState.m_basketControllerSaveState = m_basketController.GenerateSaveState();
        return m_saveState;
    }
}
