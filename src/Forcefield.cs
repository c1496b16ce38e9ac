using Core.Audio;
using Core.Utils;
using PlinkoCore;
using PlinkoServerObject;
using System;
using TMPro;
using UnityEngine;

public class Forcefield : PlinkoBaseBehaviour
{
    [SerializeField]
    private float m_moveSpeed;

    [SerializeField]
    private float m_moveLerpTime;

    // Local to this class as we want to keep the spawner and the Peg, away from knowing the specifics of the forcefield
    [Serializable]
    public class SaveState
    {
        public int m_pegHeight;
        public int m_pegX;
        public PegSpawner.TypeOfPegs m_pegType;

        public SaveState()
        {
            m_pegType = PegSpawner.TypeOfPegs.FORCE_FIELD;
        }

        public void FillFromLevelCell( PlinkoServerObject.Level.LevelCell levelCell )
        {
            m_pegHeight = levelCell.positionY;
            m_pegX = levelCell.positionX;
            m_pegType = PegSpawner.TypeOfPegs.FORCE_FIELD;
        }
    }

    public enum Alignment
    {
        NONE = 0,
        LEFT,
        RIGHT,
        NUM_TYPES
    }

    private SaveState m_saveState = null;
    private Alignment m_alignment = Alignment.NONE;

    private float m_moveToPos = 0.0f;
    private float m_moveFromPos = 0.0f;
    private bool m_requiresMoveTo = false;

    // Forcefield can only carry one peg at any given time
    private Peg m_pegInside = null;

    public void Initialise( SaveState save )
    {
        m_saveState = save;

        m_alignment = MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetAligment( save.m_pegHeight );
    }

    public void OnCollisionEnter2D( Collision2D coll )
    {
        var ball = coll.gameObject.GetComponent<Ball>();

        // If this is the main game we should handle the collision
        if( Physics2D.autoSimulation )
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_FORCEFIELD_HIT, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS);
        }
        else
        {
            if ( coll.gameObject.tag == "BALL" && ball != null && coll.contacts != null )
            {
                if ( coll.contacts.Length > 0 )
                {
                    var contactpoint = coll.contacts[0];
                    ball.SimulatedPhysicsCollisionWithPeg(contactpoint);
                }
            }
        }
    }

    public SaveState GetSaveState()
    {
        return m_saveState;
    }

    public int GetGridPosX()
    {
        return m_saveState.m_pegX;
    }

    public int GetGridPosY()
    {
        return m_saveState.m_pegHeight;
    }

    protected override void Update()
    {
        base.Update();

        if ( m_requiresMoveTo )
        {
            m_moveLerpTime += Time.deltaTime * m_moveSpeed;

            if ( m_moveLerpTime >= 1.0f )
            {
                m_moveLerpTime = 1.0f;
                m_requiresMoveTo = false;
            }

            var lerpedPos = Mathf.Lerp(m_moveFromPos, m_moveToPos, m_moveLerpTime);
            transform.position = new Vector3(lerpedPos, transform.position.y, transform.position.z);
        }
    }

    public void Shift()
    {
        // Shift slightly inwards - towards the centre
        m_moveFromPos = transform.position.x;
        if( m_alignment == Alignment.LEFT )
        {
            m_moveLerpTime = 0.0f;
            m_requiresMoveTo = true;

            // Move to the next pos (which is the position of the peg on the same Y height)
            // Move slightly inwards, but depending on which side of the pegboard this forcefield is
            if (GetGridPosY() % 2 == 0)
            {
                // Move to the left
                m_moveToPos = MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(GetGridPosX(), GetGridPosY() - 1).x;
            }
            else
            {
                // Slightly to the right
                m_moveToPos = MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(GetGridPosX(), GetGridPosY() ).x;
            }

            m_alignment = Alignment.RIGHT;
        }
        else
        {
            m_moveLerpTime = 0.0f;
            m_requiresMoveTo = true;

            // Always want to move to a slightly more right position
            if (GetGridPosY() % 2 == 0)
            {
                //Move to the left
                m_moveToPos = MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(GetGridPosX(), GetGridPosY() ).x;
            }
            else
            {
                // Slightly to the right
                m_moveToPos = MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(GetGridPosX(), GetGridPosY() + 1).x;
            }

            m_alignment = Alignment.LEFT;
        }
    }

    public Peg GetPegInside()
    {
        return m_pegInside;
    }

    public void SetPegInside(Peg peg)
    {
        m_pegInside = peg;
    }

    public bool PegInside()
    {
        if( m_pegInside == null )
        {
            return false;
        }

        return true;
    }
}
