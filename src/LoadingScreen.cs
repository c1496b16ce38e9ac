/*
 * Decides what follows the loading screen from the saved tutorial flag. If the tutorial is not
 * complete, it plays a spinner, subscribes to the game-settings event, requests settings and
 * starts a WAIT_TIME timer. Either the event or the timer then runs HandleRecievedGameSettings,
 * which stops the timer and calls FinishTutorial. The timer path also creates an endless FTUE in
 * endless mode. If the tutorial is complete, it goes straight to main-menu setup.
 */
using Core.Utils;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class LoadingScreen : UI.Screen {
	private const string TICKER_RIPPLE = "TickRipple";
	[SerializeField] private UIAnimator m_loadingSpinngerAnim;
	private const float WAIT_TIME = 3.0f;
	/// <summary>
	/// Holds the running TimeOut enumerator so CancelTimeOut can stop that same instance; it is
	/// null once cancelled.
	/// </summary>
	private IEnumerator FTUECoroutine = null;

	protected override void Start() {
		base.Start();

		if (!MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete()) {
			m_loadingSpinngerAnim.PlayAnimation(TICKER_RIPPLE, null, 0, false);

			// Subscribing before the request means an update raised by it reaches the handler.
			PlinkoServerEvents.GameSettingsUpdated += HandleRecievedGameSettings;
			PlinkoGameSettingsManager.Instance.GetGameSettings();

			FTUECoroutine = TimeOut();
			StartCoroutine(FTUECoroutine);
		} else {
			ShowMenu();
		}
	}

	private IEnumerator TimeOut() {
		yield return new WaitForSeconds(WAIT_TIME);

		HandleRecievedGameSettings();
		if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS) {
			MonoSingleton<FTUEManager>.Instance.CreateEndlessFTUE(-1);
			MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		// Removes the handler so the event stops calling into a destroyed screen.
		PlinkoServerEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
	}

	private void HandleRecievedGameSettings() {
		CancelTimeOut();
		TryShowFTUE();
	}

	private void CancelTimeOut() {
		// The null check lets this run repeatedly, for example when settings arrive after the
		// timer has already been cancelled.
		if (FTUECoroutine != null) {
			StopCoroutine(FTUECoroutine);
			FTUECoroutine = null;
		}
	}

	public void ShowMenu() {
		MonoSingleton<GameManager>.Instance.SetupForMainMenu();
	}

	public void TryShowFTUE() {
		MonoSingleton<GameManager>.Instance.FinishTutorial();
	}
}
