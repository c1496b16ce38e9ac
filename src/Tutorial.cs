/*
 * Steps the tutorial overlay. After StartMoveCannon, Update sends the finger's position as the
 * aiming arc every frame. FireBalls raises a fire event, and AllowFinishPress arms a single tap
 * that ends the tutorial. Ending re-enables cannon input, finishes the tutorial only when it was
 * not started in-game, clears GameManager's reference and destroys the object.
 */
using UnityEngine;
using Core.Utils;
using Core.Audio;
using Core;
using UI;

public class Tutorial : MonoBehaviour {

    const string ANIM_INTRO = "Intro";
    const string ANIM_INTROSIMPLE = "IntroSimple";
	const string ANIM_INTRONONE = "IntroNone";
	const string ANIM_FINGERBACKANDFORTH = "FingerBackAndForth";

	[SerializeField]
	UIAnimator m_anim;
    [SerializeField]
    Transform m_fingerTransform;
	bool m_movingCannon = false;
	bool m_allowFinishPress;
	bool m_ftueTriggeredFromInGame;

    public void Config() {
        SetUpAnim();
    }

	public void PlayInGameFTUE() {
		m_anim.PlayAnimation (ANIM_FINGERBACKANDFORTH, null, only_play_additive: false);
		m_ftueTriggeredFromInGame = true;
	}

    void SetUpAnim() {
		m_anim.PlayAnimation (ANIM_INTRONONE, null, only_play_additive: false);
    }

	void Update() {
		if (m_movingCannon) {
			GameEvents.SendTutorialUpdateArcEvent (m_fingerTransform.position);
		}
		if (m_allowFinishPress && Input.GetMouseButtonDown(0)) {
			// Cleared before OnFinishPressed runs, so one tap ends the tutorial only once.
			m_allowFinishPress = false;
			OnFinishPressed ();
		}
	}

	public void StartMoveCannon() {
		m_movingCannon = true;
	}

	public void StopMoveCannon() {
	}

	public void FireBalls() {
		GameEvents.SendTutorialFireArcEvent ();
	}

	public void AllowFinishPress() {
		m_allowFinishPress = true;
	}

    public void OnFinishPressed() {
		GameManager.Instance.SetCannonInteractionAllowed (true);
		if (!m_ftueTriggeredFromInGame) {
			AudioManager.Instance.PlayOneShot (AudioClips.MENU_SELECT, AudioChannels.CHANNEL_SFX);
			GameManager.Instance.FinishTutorial ();
		}
		GameManager.Instance.SetTutorialToNull ();
        gameObject.SetActive(false);
        // The object is deactivated at once and destroyed one second later.
        Destroy(gameObject, 1f);
    }
}
