/*
 * Acts as a static hub for gameplay notifications. Each notification has a delegate type, a static
 * event and a Send method, and the Send method invokes the event only when at least one handler is
 * subscribed, so senders never call a null delegate. Callers raise tutorial arc, save, peg-loaded,
 * cannon, ball, power-up, rate-app, game-over and pause events without holding any reference to
 * the listeners. The events are static, so a subscriber stays referenced until it unsubscribes
 * itself. Power-up selection also pushes a named EventPush event when the call is marked as a
 * first-time unlock.
 */
using UnityEngine;

public class GameEvents
{
    public delegate void TutorialUpdateArcDelegate(Vector3 pos);

    public static event TutorialUpdateArcDelegate TutorialUpdateArc;

    /// <summary>
    /// The position goes unchanged to every subscriber; when nothing is subscribed the call does
    /// nothing.
    /// </summary>
    public static void SendTutorialUpdateArcEvent(Vector3 pos)
    {
        if (TutorialUpdateArc != null)
        {
            TutorialUpdateArc(pos);
        }
    }

    public delegate void TutorialFireArcDelegate();

    public static event TutorialFireArcDelegate TutorialFireArc;

    public static void SendTutorialFireArcEvent()
    {
        if (TutorialFireArc != null)
        {
            TutorialFireArc();
        }
    }

    public delegate void SaveGameStateDelegate();

    public static event SaveGameStateDelegate SaveGameState;

    /// <summary>
    /// Only the request is broadcast; the handlers decide what gets written.
    /// </summary>
    public static void SendSaveGameStateEvent()
    {
        if (SaveGameState != null)
        {
            SaveGameState();
        }
    }

    public delegate void LoadedPegsDelegate();

    public static event LoadedPegsDelegate LoadedPegs;

    public static void SendLoadedPegsEvent()
    {
        if (LoadedPegs != null)
        {
            LoadedPegs();
        }
    }

    public delegate void CannonFiredDelegate();

    public static event CannonFiredDelegate CannonFired;

    public static void SendCannonFiredEvent()
    {
        if (CannonFired != null)
        {
            CannonFired();
        }
    }

    public delegate void AllBallsDeadDelegate();

    public static event AllBallsDeadDelegate AllBallsDead;

    public static void SendAllBallsDeadEvent()
    {
        if (AllBallsDead != null)
        {
            AllBallsDead();
        }
    }

    public delegate void PowerUpWonDelegate();

    public static event PowerUpWonDelegate PowerUpWon;

    public static void SendPowerUpWonEvent()
    {
        if (PowerUpWon != null)
        {
            PowerUpWon();
        }
    }

    public delegate void PowerUpSelectedDelegate(GameManager.PowerUpType powerType);

    public static event PowerUpSelectedDelegate PowerUpSelected;

    /// <summary>
    /// The flag decides only whether an EventPush name is emitted; listeners are notified either
    /// way.
    /// </summary>
    public static void SendPowerUpSelectedEvent(GameManager.PowerUpType powerType, bool powerUpFTUE)
    {
        if (powerUpFTUE)
        {
            // A type with no case here pushes nothing. The names are fixed strings, so editing one
            // changes what EventPush receives for that unlock.
            switch (powerType)
            {
                case GameManager.PowerUpType.CANNON_SHOTGUN:
                    EventPush.PushEvent("shotgun_unlocked");
                break;
                case GameManager.PowerUpType.CANNON_EXTRA_AIM:
                    EventPush.PushEvent("extra_aim_unlocked");
                break;
                case GameManager.PowerUpType.CANNON_EXPLOSIVE:
                    EventPush.PushEvent("explosive_shot_unlocked");
                break;
                case GameManager.PowerUpType.CANNON_LASER:
                    EventPush.PushEvent("laser_shot_unlocked");
                break;
                case GameManager.PowerUpType.BASKET_BUMPER:
                    EventPush.PushEvent("bumper_bucket_unlocked");
                break;
                case GameManager.PowerUpType.BASKET_XL:
                    EventPush.PushEvent("XLBucket_cunlocked");
                break;
                case GameManager.PowerUpType.NO_BUDGE:
                    EventPush.PushEvent("No_Budge_unlocked");
                break;
            }
            
        }
        
        // Subscribers get the type only, not the first-time flag.
        if (PowerUpSelected != null)
        {
            PowerUpSelected(powerType);
        }
    }

    public delegate void ShowRateAppDelegate();

    public static event ShowRateAppDelegate ShowRateApp;

    public static void SendShowRateAppEvent()
    {
        if (ShowRateApp != null)
        {
            ShowRateApp();
        }
    }

    public delegate void ChallengeGameOverDelegate(bool won);
    
    public static event ChallengeGameOverDelegate ChallengeGameOver;
    
    /// <summary>
    /// won tells listeners whether the challenge ended in a win or a loss.
    /// </summary>
    public static void SendChallengeGameOver(bool won)
    {
        if (ChallengeGameOver != null)
        {
            ChallengeGameOver(won);
        }
    }

    public delegate void EndlessGameOverDelegate();
    
    public static event EndlessGameOverDelegate EndlessGameOver;
    
    /// <summary>
    /// Endless game over carries no result, unlike the challenge version.
    /// </summary>
    public static void SendEndlessGameOver()
    {
        if (EndlessGameOver != null)
        {
            EndlessGameOver();
        }
    }

    public delegate void PauseEventDelegate(bool isPaused);

    public static event PauseEventDelegate PauseEvent;

    /// <summary>
    /// Carries the application-level pause that PlinkoBootstrap forwards from Unity's
    /// OnApplicationPause.
    /// </summary>
    public static void SendPauseEvent(bool isPaused)
    {
        if (PauseEvent != null)
        {
            PauseEvent(isPaused);
        }
    }

    public delegate void IngamePauseDelegate(bool open);

    public static event IngamePauseDelegate IngamePause;

    /// <summary>
    /// Kept apart from PauseEvent; the flag tells listeners whether the in-game pause is opening or
    /// closing.
    /// </summary>
    public static void SendInGamePausedEvent(bool open)
    {
        if (IngamePause != null)
        {
            IngamePause(open);
        }
    }
}
