/*
 * Sets the speech bubble's text and plays the Animator state for entering, swapping text or
 * exiting.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSpeech : MonoBehaviour {

	[SerializeField]
	Text m_tutorialText;
	[SerializeField]
	Animator m_animator;

	public void ShowWithText(string text) {
		m_tutorialText.text = text;
		m_animator.Play ("Enter");
	}

	public void NextText(string text) {
		m_tutorialText.text = text;
		m_animator.Play ("CloseAndOpen");
	}

	public void Hide() {
		m_animator.Play ("Exit");
	}
}
