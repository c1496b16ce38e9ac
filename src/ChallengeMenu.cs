/*
 * Builds the challenge level-select screen. Awake creates one LevelSelectCell per level from
 * LevelManager, sizes the grid content and scrolls toward the highest unlocked level. Start shows
 * the XP tooltip, subscribes to the system back event and starts menu music only when the music
 * channel is silent. Picking a cell stops the music, stores the index as current and loads the
 * level. Back returns to the home screen and clears GameManager's flag for returning here.
 */
using System.Collections.Generic;
using Core.Utils;
using PlinkoServerObject;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Core.Events;
using Core.Audio;
using Core.XP;
using PlinkoCore;

public class ChallengeMenu : XPBarScreen
{
    [SerializeField]
    GameObject m_LevelSelectPrefab;

    public ScrollRect m_scrollView;

    public GridLayoutGroup m_grid;

    /// <summary>
    /// SnapToUnlockLevel leaves the view at the top for unlocked level indices up to this value.
    /// </summary>
    const int MIN_LEVEL_FOR_SCROLL = 10;

    /// <summary>
    /// Sets the scroll offset per cell index used in SnapToUnlockLevel.
    /// </summary>
    public float m_centreOffsetValue = 0.2f;

    List<LevelSelectCell> m_cells;

    protected override void Awake()
    {
        base.Awake();
        m_cells = new List<LevelSelectCell>();
        PopulateLevelCells();
    }

    protected override void Start()
    {
        base.Start();

        m_XPBarGO.ShowToolTip();

        // OnDestroy removes this handler again, so the static event stops calling into a destroyed
        // menu.
        GeneralEvents.SystemBackPressed += AndroidBackButtonPressed;
        // Skips the music call when the background track is already playing, so it is not
        // restarted.
        if (!MonoSingleton<AudioManager>.Instance.GetChannel(AudioChannels.CHANNEL_MUSIC).GetAudioSource().isPlaying)
        {
            MonoSingleton<AudioManager>.Instance.Play(AudioClips.BALL_BLAST_MENU_BG, AudioChannels.CHANNEL_MUSIC);
        }
    }

    private void AndroidBackButtonPressed()
    {
        OnBackPressed();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GeneralEvents.SystemBackPressed -= AndroidBackButtonPressed;
    }

    public override void OnBackPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);
        PlinkoScreenManager.ReplaceScreen(PlinkoScreenManager.Screen.HOME_SCREEN);
        MonoSingleton<GameManager>.Instance.m_GoToChallengeMenu = false;
    }

    void PopulateLevelCells()
    {
        int highestUnlockedLevel = MonoSingleton<SaveHelpers>.Instance.HighestChallengeLevel();
        float yPos = 0f;

        List<PlinkoServerObject.Level> levels = MonoSingleton<LevelManager>.Instance.GetLevels();

        for (int i = 0; i < levels.Count; i++)
        {
            PlinkoServerObject.Level level = levels[i];

            GameObject newLevelSelect = Instantiate(m_LevelSelectPrefab);
            newLevelSelect.transform.SetParent(m_grid.transform, false);

            LevelSelectCell cell = newLevelSelect.GetComponent<LevelSelectCell>();
            cell.Init(level, i, highestUnlockedLevel, (index) => LevelSelected(index));

            // Adds one row height per level, so yPos ends at count × (cellHeight + spacingY)
            // whatever the column count.
            yPos = yPos + m_grid.cellSize.y + m_grid.spacing.y;

            m_cells.Add(cell);
        }

        float newWidth = m_grid.cellSize.x * m_grid.constraintCount + (m_grid.spacing.x * (m_grid.constraintCount - 1f));
        // constraintCount is taken as the column count. For example, 12 levels with height 100,
        // spacing 10 and 3 columns give 1320 / 3 + 20 = 460.
        float newHeight = yPos / m_grid.constraintCount + (m_grid.spacing.y * (m_grid.constraintCount - 1f));
        RectTransform content = m_grid.GetComponent<RectTransform>();
        content.sizeDelta = new Vector2(newWidth, newHeight);

        // Must run after the loop, because it indexes into m_cells.
        SnapToUnlockLevel();
    }

    private void ResetScrollToBeginning()
    {
        m_scrollView.verticalNormalizedPosition = 1f;
    }

    private void SnapToUnlockLevel()
    {
        int currentLevel = MonoSingleton<SaveHelpers>.Instance.HighestChallengeLevel();
        // Clamped so that a saved level past the last cell selects the last cell.
        currentLevel = Mathf.Clamp(currentLevel, 0, m_cells.Count - 1);

        LevelSelectCell gridRoot = m_cells[currentLevel];

        if (gridRoot)
        {
            if (currentLevel <= MIN_LEVEL_FOR_SCROLL)
            {
                m_scrollView.verticalNormalizedPosition = 1f;

            }
            else
            {
                // For example, 30 cells, an offset value of 0.2 and sibling index 20 give 20 × 0.2
                // / 30 ≈ 0.133, so the position is about 0.867, where 1 is the top.
                float percentOffset = (gridRoot.GetComponent<RectTransform>().transform.GetSiblingIndex()) * (m_centreOffsetValue / m_cells.Count);
                m_scrollView.verticalNormalizedPosition = Mathf.Abs(1f - percentOffset);
            }
        }
    }

    public void LevelSelected(int levelIndex)
    {
        MonoSingleton<AudioManager>.Instance.Stop(AudioChannels.CHANNEL_MUSIC);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT);

        PlinkoServerObject.Level level = MonoSingleton<LevelManager>.Instance.GetLevelFromIndex(levelIndex);
        // The current level is stored before the null check, so it changes even when no level is
        // loaded.
        MonoSingleton<LevelManager>.Instance.SetCurrentLevel(levelIndex);

        if (level != null)
        {
            MonoSingleton<GameManager>.Instance.LoadChallengeLevel(level);
        }
    }
}
