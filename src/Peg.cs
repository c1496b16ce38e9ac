/*
 * A numbered peg placed on the board grid, with its value, colour, grid position, rotation and
 * type kept in a SaveState. In live play, each ball hit lowers the value, refreshes the text,
 * pulses and plays a sound. At zero, the peg starts dying: an effect spawns, the collider is
 * disabled and the destroyed animation runs. The delegate hears PegKilled from the animation event
 * and PegDeathAnimationFinished when that animation completes. In aim simulation, hits are only
 * forwarded to the ball. Pegs move up one row, smoothly or instantly, move down two rows
 * instantly, and show a near-death animation once within one row of the death height.
 */
using Core.Utils;
using Core.Audio;
using TMPro;
using UnityEngine;
using System;

public class Peg : PlinkoCore.PlinkoBaseBehaviour
{
    /// <summary>
    /// PegKilled comes from AnimEventKillPeg, and PegDeathAnimationFinished comes from the
    /// destroyed animation's completion callback.
    /// </summary>
    public interface IDelegate
    {
        void PegDeathAnimationFinished(Peg peg);

        void PegKilled(Peg peg);
    }

    /// <summary>
    /// Random game-over fall forces: x from -100 to 100, y from 50 to 250, so every peg is pushed
    /// upward.
    /// </summary>
    const float GAME_OVER_X_MIN_FORCE = -100.0f;
    const float GAME_OVER_X_MAX_FORCE = 100.0f;
    const float GAME_OVER_Y_MIN_FORCE = 50.0f;
    const float GAME_OVER_Y_MAX_FORCE = 250.0f;

    const string ANIM_STARTSTATE = "StartState";
    const string ANIM_NEARDEATH = "NearDeath";
    const string ANIM_DESTROYED = "Destroyed";
    const string ANIM_BUDGE = "Budge";
    const string ANIM_HITPULSE = "HitPulse";

    const int MAX_SFX_VALUE = 17;

    [SerializeField]
    private SpriteRenderer m_backgroundSprite;

    [SerializeField]
    private SpriteRenderer m_foregroundSprite;

    [SerializeField]
    protected TextMeshPro m_text;

    [SerializeField]
    private GameObject m_VFX;

    [SerializeField]
    private GameObject m_VFXRed;
    
    [SerializeField]
    private GameObject m_VFXGreen;

    [SerializeField]
    private GameObject m_VFXYellow;

    [SerializeField]
    private GameObject m_VFXBlue;

    [SerializeField]
    private float m_moveSpeed;

    [SerializeField]
    private AudioClipGroup m_hitSounds;

    //// Move variables ////
    private Vector3 m_moveToPos;
    private Vector3 m_moveFromPos;
    private bool m_requiresMoveTo = false;
    private float m_moveLerpTime = 0.0f;

    /// <summary>
    /// Blocks the hit pulse from restarting while it plays. The animation's completion callback
    /// sets it back to true.
    /// </summary>
    private bool m_hitAnimCanPlay = true;

    [Serializable]
    public class SaveState
    {
        public int   m_colorIndex;
        public int   m_pegValue;
        public int   m_pegHeight;
        public int   m_pegX;

        public float m_rotSpeed;
        public int   m_rotDir;

        public PegSpawner.TypeOfPegs m_pegType;

        /// <summary>
        /// Parameter order is colour, value, height, then x. Callers pass Y before X to match.
        /// </summary>
        public SaveState(
            int colorIndex = 0, 
            int pegValue = 0,
            int pegHeight = 0,
            int pegX = 0,
            float rotSpeed = 0.0f,
            int rotDir = 0,
            PegSpawner.TypeOfPegs pegType = PegSpawner.TypeOfPegs.ROUND )
        {
            m_colorIndex = colorIndex;
            m_pegValue = pegValue;
            m_pegX = pegX;
            m_pegHeight = pegHeight;
            m_rotSpeed = rotSpeed;
            m_rotDir = rotDir;
            m_pegType = pegType;
        }

        public void FillFromLevelCell( PlinkoServerObject.Level.LevelCell levelCell )
        {
            m_colorIndex = 0;
            m_pegValue = levelCell.value;
            m_pegHeight = levelCell.positionY;
            m_pegX = levelCell.positionX;
            m_rotSpeed = levelCell.rotationalSpeed;
            m_rotDir = levelCell.rotationalDirection;

            // Any nonzero rotation direction makes the peg SPINNING whatever its cellType.
            // Otherwise cellType is cast to the enum by number.
            if( m_rotDir != 0 )
            {
                m_pegType = PegSpawner.TypeOfPegs.SPINNING;
            }
            else
            {
                m_pegType = (PegSpawner.TypeOfPegs)levelCell.cellType;
            }
        }

    }

    private GameObject m_vfxToUse;
    protected SaveState m_saveState;
    private bool m_isAwaitingDead = false;

    private Peg.IDelegate m_delegate = null;

    public Vector3 m_postion;

    protected override void AddEventHandlers()
    {
        base.AddEventHandlers();
        GameEvents.CannonFired += HandleCannonFired;

    }

    protected override void RemoveEventHandlers()
    {
        base.RemoveEventHandlers();
        GameEvents.CannonFired -= HandleCannonFired;
    }

    public void Initialse( int pegValue, int colorIndex, int posX, int posY, Peg.IDelegate myDelegate, float rotSpeed, int rotDir, PegSpawner.TypeOfPegs pegType )
    {
        // Builds a new SaveState from posY and posX passed in the constructor's height-then-x
        // order.
        m_saveState = new SaveState( colorIndex, pegValue, posY, posX, rotSpeed, rotDir, pegType  );
        InitialiseCommon( myDelegate );
    }

    public void Initialse( Peg.SaveState saveState, Peg.IDelegate myDelegate )
    {
        // Copies the given state instead of keeping the caller's object, and negates the rotation
        // direction (1 becomes -1). It then checks near death, since a loaded peg may already be
        // close to the death height.
        m_saveState = new SaveState( saveState.m_colorIndex, saveState.m_pegValue, saveState.m_pegHeight, saveState.m_pegX, saveState.m_rotSpeed, saveState.m_rotDir * -1, saveState.m_pegType);
        InitialiseCommon(myDelegate);

        CheckForNearDeath();
    }

    private void InitialiseCommon(Peg.IDelegate myDelegate)
    {
        m_delegate = myDelegate;

        if ( m_text != null )
        {
            m_text.text = m_saveState.m_pegValue.ToString();
        }

        SetupVFXToUse();

    }

    private void SetupVFXToUse()
    {
        // Colour 0 is yellow, 1 red, 2 green, and 3 or any other value blue.
        switch( m_saveState.m_colorIndex )
        {
            case 0:
                m_vfxToUse = m_VFXYellow;
                break;

            case 1:
                m_vfxToUse = m_VFXRed;
                break;

            case 2:
                m_vfxToUse = m_VFXGreen;
                break;

            case 3:
                m_vfxToUse = m_VFXBlue;
                break;
            default:
                m_vfxToUse = m_VFXBlue;
                break;
        }

    }
    
    public int GetSaveStatePegHeight { get { return m_saveState.m_pegHeight; } }

    public bool GetIsAwaitingDeath()
    {
        return m_isAwaitingDead;
    }

    public int GetValue()
    {
        // Returns 0 before any Initialse call.
        return m_saveState != null ? m_saveState.m_pegValue : 0;
    }

    public void NoBudge()
    {
        if (!m_isAwaitingDead)
        {
            m_uiAnimator.PlayAnimation( ANIM_BUDGE, null);
        }
    }

    public void MoveUp( bool instant )
    {
        if (!m_isAwaitingDead)
        {
            // The height rises before the destroyed-object check. Unity's == reports a destroyed
            // peg as null, so such a peg updates its state without touching the transform.
            m_saveState.m_pegHeight += 1;

            if (this == null) { return; }

            m_moveFromPos = transform.position;

            Vector3 newPos = transform.position;
            newPos.y += MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.m_rowSpacing;

            // A smooth move is finished by Update, which runs the near-death check when the lerp
            // ends. An instant move checks straight away.
            if ( !instant )
            {
                m_moveLerpTime = 0.0f;
                m_requiresMoveTo = true;
                m_moveToPos = newPos;
            }
            else
            {
                transform.position = newPos;
                CheckForNearDeath();
            }
        }
    
        
    }

    public void MoveDown()
    {

        if (!m_isAwaitingDead)
        {
            // Drops two rows at once, in both state and position, with no animation. For example,
            // height 1 becomes -1 and the peg is destroyed below. That destroy check runs even for
            // a peg awaiting death.
            m_saveState.m_pegHeight -= 2;

            if (this == null) { return; }

            Vector3 newPos = transform.position;
            newPos.y -= MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.m_rowSpacing;
            newPos.y -= MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.m_rowSpacing;
            transform.position = newPos;

        }
        if( m_saveState.m_pegHeight < 0 )
        {
            Destroy( gameObject );
        }
        
    }

    public void StartGameOverFall()
    {
        // Adds a fresh Rigidbody2D so the peg falls under physics, then applies one random push.
        var rigidbody = gameObject.AddComponent<Rigidbody2D>();
        rigidbody.AddForce(new Vector2(UnityEngine.Random.Range(GAME_OVER_X_MIN_FORCE, GAME_OVER_X_MAX_FORCE), UnityEngine.Random.Range(GAME_OVER_Y_MIN_FORCE, GAME_OVER_Y_MAX_FORCE)));

    }

    private void HandleCannonFired()
    {
        // m_uiAnimator is tested because the Unity object may be unassigned or destroyed.
        if (!m_isAwaitingDead && m_uiAnimator)
        {
            m_uiAnimator.PlayAnimation(ANIM_STARTSTATE, null);
        }
    }

    public void PerformDeathFromExplosion()
    {
        StartPegDeath();
    }

    public virtual void StartPegDeath()
    {
        // The flag makes death run once. The disabled collider stops further hits and further
        // value loss.
        if (!m_isAwaitingDead)
        {
            m_isAwaitingDead = true;

            Instantiate(m_vfxToUse, transform.position, transform.rotation );

            var collider = GetComponent<Collider2D>();
            collider.enabled = false;

            if (m_uiAnimator)
            {
                // With no animator, no finished callback is scheduled, so
                // PegDeathAnimationFinished is not called.
                m_uiAnimator.PlayAnimation(ANIM_DESTROYED, FinishedPegDeath);
            }
        }
    }

    public void AnimEventKillPeg()
    {
        m_delegate.PegKilled( this );
    }

    private void FinishedPegDeath()
    {
        m_delegate.PegDeathAnimationFinished(this);
    }

    public bool GetInGameOver()
    {
        var gameSetting = PlinkoGameSettingsManager.Instance.GetGameSettings();

        // With death height 10, any height of 9 or more counts. Pegs already awaiting death are
        // excluded.
        if (m_saveState.m_pegHeight + 1 >= gameSetting.pegSpawnSettings.pegDeathHeight && !m_isAwaitingDead)
        {
            return true;
        }

        return false;
    }

    public PegSpawner.TypeOfPegs GetPegType()
    {
        return m_saveState.m_pegType;
    }

    public bool IsKillable()
    {
        // Only SPINNING, SQUARE and ROUND pegs are killable; every other type returns false.
        if( m_saveState.m_pegType == PegSpawner.TypeOfPegs.SPINNING ||
            m_saveState.m_pegType == PegSpawner.TypeOfPegs.SQUARE   ||
            m_saveState.m_pegType == PegSpawner.TypeOfPegs.ROUND )
        {
            return true;
        }

        return false;
    }

    public int GetRowsBelowDeathHeight()
    {
        var gameSetting = PlinkoGameSettingsManager.Instance.GetGameSettings();

        // With death height 10 and height 7 the result is 3. It can be zero or negative.
        return gameSetting.pegSpawnSettings.pegDeathHeight - m_saveState.m_pegHeight;
    }

    // Peg objects are different - FF pegs will return a modified save state - if you aim to use "GetSaveState" on a Peg do not cast 1:1
    public virtual Peg.SaveState GetSaveState()
    {
        return m_saveState;
    }

    protected override void Update()
    {
        base.Update();

        if ( m_requiresMoveTo )
        {
            // With m_moveSpeed 2 the move takes 0.5 s. The clamp to 1 lands the peg exactly on the
            // target.
            m_moveLerpTime += Time.deltaTime * m_moveSpeed;

            if ( m_moveLerpTime >= 1.0f )
            {
                m_moveLerpTime = 1.0f;
                m_requiresMoveTo = false;

                CheckForNearDeath();
            }

            var lerpedPos = Vector3.Lerp( m_moveFromPos, m_moveToPos, m_moveLerpTime );

            transform.position = lerpedPos;
        }
    }

    public void CheckForNearDeath()
    {
        if (!m_isAwaitingDead)
        {
            var gameSetting = PlinkoGameSettingsManager.Instance.GetGameSettings();
            if (m_saveState.m_pegHeight + 1 >= gameSetting.pegSpawnSettings.pegDeathHeight && m_uiAnimator)
            {
                // A random normalized start time, so pegs entering near death together play from
                // different points in the clip.
                var randomAnimStart = UnityEngine.Random.Range(0.0f, 1.0f);
                
                var animator = m_uiAnimator.GetAnimator();
                animator.Play(ANIM_NEARDEATH, -1, randomAnimStart);
            }
        }
    }

    protected virtual void PlayPegSound()
    {
        var sound = m_hitSounds.audioClips.GetRandom();
        MonoSingleton<AudioManager>.Instance.PlayOneShot(sound);
    }

    protected virtual void OnCollisionEnter2D(Collision2D coll)
    {
        if ( Physics2D.autoSimulation ) 
        {
            if ( coll.gameObject.tag == "BALL") // Normal peg reaction to collision
            {
                m_saveState.m_pegValue--;
                // The clamp holds the value at 0 on later hits. StartPegDeath is then called
                // again, but its guard ignores the repeat.
                m_saveState.m_pegValue = Mathf.Clamp(m_saveState.m_pegValue, 0, int.MaxValue);

                if (m_hitAnimCanPlay)
                {
                    m_hitAnimCanPlay = false;

                    m_uiAnimator.PlayAnimation( ANIM_HITPULSE, () => { m_hitAnimCanPlay = true; }, 0f, false);
                }

                if (m_text != null)
                {
                    m_text.text = m_saveState.m_pegValue.ToString();
                }

                if (m_saveState.m_pegValue <= 0)
                {
                    StartPegDeath();

                }
                // The sound plays on every ball hit, including the one that kills the peg.
                PlayPegSound();
            }
        }
        else
        {
            // Simulated hits only forward the first contact to the ball, so aim previews never
            // lower peg values.
            if (coll.gameObject.tag == "BALL")
            {
                var ball = coll.gameObject.GetComponent<Ball>();

                if ( ball != null && coll.contacts != null && coll.contacts.Length > 0 ) 
                {
                    var contactpoint = coll.contacts[0];
                    ball.SimulatedPhysicsCollisionWithPeg( contactpoint );
                }
            }
        }
    }

    public int GetPosX()
    {
        return m_saveState.m_pegX;
    }

    public int GetPosY()
    {
        return m_saveState.m_pegHeight;
    }

    /// <summary>
    /// Toggles whichever of the polygon and circle colliders are present; a missing one is skipped.
    /// </summary>
    public void EnableColision( bool col )
    {
        var collider2D = gameObject.GetComponent<PolygonCollider2D>();
        var circleCollider2D = gameObject.GetComponent<CircleCollider2D>();

        if ( collider2D != null )
        {
            collider2D.enabled = col;
        }

        if ( circleCollider2D != null )
        {
            circleCollider2D.enabled = col;
        }
    }

}
