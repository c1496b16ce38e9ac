/*
 * Creates a separate XP bar instance under the root canvas when the XP system is switched on in
 * game settings, and keeps it in step with this screen. Enabling, disabling and destroying the
 * screen are mirrored onto that instance. m_xpBarIsHidden keeps the last hide request, so creating
 * or re-enabling the bar honours it.
 */
using LanneVik;
using Core.Utils;
using Evrario;
using UnityEngine;

namespace UI
{
	public class XPBarScreen : Screen
	{
		[SerializeField]
		private XPBar m_XPBar;

		/// <summary>
		/// Runtime copy of the m_XPBar prefab. It stays null when the XP system is off or no prefab
		/// is assigned, which is why every later use checks it.
		/// </summary>
		protected XPBar m_XPBarGO;

		private bool m_xpBarIsHidden;

		protected override void Start()
		{
			base.Start ();

			GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings ();
			GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

			if (xpSystemSettings.xpSystemOn == true) {
				Canvas rootCanvas = MonoSingleton<ScreenManager>.Instance.GetCanvas ();

				if  (m_XPBar != null) {
					// The copy is parented to the ScreenManager canvas rather than to this screen,
					// so OnDestroy has to destroy it explicitly.
					m_XPBarGO  = Object.Instantiate (m_XPBar, rootCanvas.transform);
					m_XPBarGO.gameObject.SetActive (!m_xpBarIsHidden);
				}
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			if (m_XPBarGO != null && m_XPBarGO.gameObject != null)
			{
				Destroy (m_XPBarGO.gameObject);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (m_XPBarGO != null) {
				m_XPBarGO.gameObject.SetActive (false);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			if (m_XPBarGO != null) {
				m_XPBarGO.gameObject.SetActive (!m_xpBarIsHidden);
				m_XPBarGO.SetValues ();
			}
		}

		public void HideXPBar(bool isHidden)
		{
			if (m_XPBarGO != null) {
				m_XPBarGO.gameObject.SetActive (!isHidden);
			}

			// The flag is stored even when no instance exists yet, so Start and OnEnable apply it
			// later.
			m_xpBarIsHidden = isHidden;
		}

		public void ShowXPBarOnTop()
		{
			if (m_XPBarGO != null) {
				Transform parent = m_XPBarGO.gameObject.transform.parent;

				// An index past the last child moves the bar to the end of its parent's sibling
				// order, so it draws above its siblings.
				m_XPBarGO.gameObject.transform.SetSiblingIndex (parent.childCount + 1);

				m_XPBarGO.SetInitBar ();
			}
		}
	}
}
