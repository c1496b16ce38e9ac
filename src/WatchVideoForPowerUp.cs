/*
 * Stores the confirm and cancel callbacks passed to Initialise and calls the matching one when its
 * button is pressed; a null callback makes that press do nothing.
 */
using UnityEngine;
using Core.Utils;

public class WatchVideoForPowerUp : PopupBase {

	System.Action m_confirmCallback;
	System.Action m_cancelCallback;

	public void Initialise(System.Action confirmCallback, System.Action cancelCallback) {
		m_confirmCallback = confirmCallback;
		m_cancelCallback = cancelCallback;
	}

	public void OnCancelPressed() {
		if (m_cancelCallback != null) {
			m_cancelCallback ();
		}
	}

	public void OnConfirmPressed() {
		if (m_confirmCallback != null) {
			m_confirmCallback ();
		}
	}
}
