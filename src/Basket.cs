/*
 * Abstract target basket that sways sideways and counts down how many balls it still needs.
 * Subclasses set the required count from the number of game balls and decide what happens when it
 * reaches zero. CapturedBall lowers the count and calls BucketFull once it reaches zero. After
 * that it ignores balls until SetupForNextLevel clears the finished flag. When AllBallsDead fires,
 * an unfinished basket tells the game manager it is ready for the next round, and a finished one
 * calls PostAllBallsDead instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Utils;
using Core.Audio;
using Core.Localisation;
using PlinkoCore;

public abstract class Basket : PlinkoBaseBehaviour
{
    private const int BALL_COUNT_TO_ADD = 1;

    [SerializeField]
    private float m_maxMove;

    [SerializeField]
    private float m_speedMod;

    [SerializeField]
    private Text m_textCount;

    [SerializeField]
    private GameObject m_SFX_NewBall;

    [SerializeField]
    private GameObject m_VFX_NewBall;

    [SerializeField]
    private TextMeshPro m_plusBallCount;

    /// <summary>
    /// m_timer drives the sway, m_count holds the balls still needed, and m_finishedForLevel is set
    /// once the count reaches zero.
    /// </summary>
    private float m_timer = 0.0f;
    private int m_count = 0;
    private bool m_finishedForLevel = false;

    /// <summary>
    /// Set by subclasses in BucketFull and cleared in their SetupForNextLevel.
    /// </summary>
    protected bool m_basketFull = false;

    protected abstract int GetBucketCountFromBalls(int gameBalls);

    protected abstract void BucketFull();
    public abstract bool ShouldSpecialBasketBeRemoved();

    public void Initialise(int gameBalls)
    {
        SetBucketCount(gameBalls);
    }

    protected override void Start()
    {
        base.Start();

        if (m_plusBallCount != null)
        {
            m_plusBallCount.SetText(string.Format(TextManager.Get("Basket.NewBall"), BALL_COUNT_TO_ADD));
        }
    }

    protected override void AddEventHandlers()
    {
        base.AddEventHandlers();
        GameEvents.AllBallsDead += HandleAllBallsDead;
    }

    protected override void RemoveEventHandlers()
    {
        base.RemoveEventHandlers();
        GameEvents.AllBallsDead -= HandleAllBallsDead;
    }

    /// <summary>
    /// The base PostAllBallsDead does nothing, so a finished basket signals readiness only if a
    /// subclass does so, for example through ReadyForNextRound.
    /// </summary>
    private void HandleAllBallsDead()
    {
        if (!m_finishedForLevel)
        {
            Core.Utils.MonoSingleton<GameManager>.Instance.BasketReadyForNextRoundStart();
        }
        else
        {
            PostAllBallsDead();
        }
    }

    protected override void Update()
    {
        base.Update();

        // The sway is x = m_maxMove * sin(timer). Example: with m_speedMod 2 and m_maxMove 3, the
        // timer reaches about 1.57 after 0.785 s, putting x at 3. Only the local x is overwritten.
        m_timer += Time.deltaTime * m_speedMod;

        //generate a tween value based on m_timer
        float tweenValue = Mathf.Sin(m_timer);

        //calculate the scaled val of tween value
        float posValue = m_maxMove * tweenValue;

        //set this transform position to tweenval
        Vector3 newpos = transform.localPosition;
        newpos.x = posValue;
        this.transform.localPosition = newpos;
    }
    
    public virtual void SetupForNextLevel(int gameBalls)
    {
        m_finishedForLevel = false;
        // While balls are still needed the count carries across levels, and only an emptied basket
        // gets a new target.
        if (m_count <= 0)
        {
            SetBucketCount(gameBalls);
        }
        m_textCount.text = m_count.ToString();
    }

    private void SetBucketCount(int gameBalls)
    {
        m_count = GetBucketCountFromBalls(gameBalls);
        m_textCount.text = m_count.ToString();
    }

    protected void ReadyForNextRound()
    {
        Core.Utils.MonoSingleton<GameManager>.Instance.BasketReadyForNextRoundStart();
    }

    protected virtual void PostAllBallsDead() { }
    protected virtual void BallInBasketSound() { }

    public virtual void CapturedBall()
    {
        if (!m_finishedForLevel)
        {
            m_count--;
            // At zero or below, the count is clamped to 0 and the label is hidden.
            if (m_count <= 0)
            {
                BucketFull();
                m_finishedForLevel = true;
                m_count = 0;
                m_textCount.text = string.Empty; //we want to hide the number once we've hit full
            }
            else
            {
                m_textCount.text = m_count.ToString();
            }
            BallInBasketSound();
        }
    }
}
