// First-time popups and the tutorial: the popup prefabs FTUEManager names, the no-connection popup and GameManager's tutorial prefab.
using System.Linq;
using UnityEngine;
using static PlinkoHost.Build;

namespace PlinkoHost
{
    public static class Ftue
    {
        static void AddToScene()
        {
            Set(Scene.Ftue, "m_pegFTUEGO", Scene.Ui<PegFTUE>("PegFTUE", (g, p) =>
                {
                    Set(p, "m_title", Text(g, "Title"), "m_desc", Text(g, "Desc"),
                        "m_pegSprites", new[] { "SlowPeg", "DeathPeg", "ShrinkPeg", "Forcefield", "SpinningPeg" }.Select(n => Image(g, n, false).gameObject).ToArray());
                    Button(g, "Continue", p, "OnContinuePressed");
                }),
                "m_powerUpFTUEGO", Scene.Popup<PowerUpFTUE>("PowerUpFTUE", "", "m_text", "Continue", "OnContinuePressed"),
                "m_powerUpHandFTUEGO", Scene.Ui<FTUEPowerUpHand>("FTUEPowerUpHand", (g, h) =>
                {
                    Text(Image(g, "Hand").gameObject, "Text", "Your power-up is ready!");
                    var blocker = Panel(g, "ForceBlocker", false);
                    Image(blocker, "Blocker");
                    blocker.AddComponent<Core.Utils.PopupBase>();
                    var pu = AddUI<PowerUpAvailable>(blocker, "PowerUpAvailable");
                    Anim(pu.gameObject, "Intro", 0.5f, "Default", 0.5f);
                    var use = Button(pu.gameObject, "PowerUp", pu, "FTUEUseButton");
                    use.onClick.AddPersistentListener(h, "OnPowerUpButtonPress", null);
                    Set(pu, "m_powerUpButton", use, "m_hitArea", use.transform);
                    Set(h, "m_killInXSeconds", 3f, "m_forceBlocker", blocker, "m_powerUpAvailable", pu);
                    g.AddComponent<PowerUpPrefabs>();
                }),
                "m_bucketFTUEGO", Scene.Popup<BasketFTUE>("BasketFTUE", "Bonus basket! Fill it to win a power-up.", null, "Continue", "OnContinuePressed"),
                "m_challengeFTUEGO", Scene.Popup<ChallengeFTUE>("ChallengeFTUE", "", "m_text", "Continue", "OnContinuePressed"));
            Resources.Register("Prefabs/PopUps/PopUpNoConnection",
                Scene.Popup<PopupNoConnection>("PopUpNoConnection", "No connection: check your network and try again.", null, "Close", "OnClosePressed"));
            Set(Scene.Game, "m_prefabTutorial", Scene.Ui<Tutorial>("Tutorial", (g, t) =>
            {
                var events = new object[] { 4f, Ev(0.2f, "StartMoveCannon"), Ev(2.8f, "FireBalls"), Ev(3.2f, "AllowFinishPress") };
                Anim(g, new object[] { "IntroNone" }.Concat(events).Concat(new object[] { "FingerBackAndForth" }).Concat(events).ToArray());
                var speech = AddUI<TutorialSpeech>(g, "TutorialSpeech");
                Set(speech, "m_tutorialText", Text(speech.gameObject, "Text", "Drag to aim, let go to fire. Tap to play!"),
                    "m_animator", Anim(speech.gameObject, "Enter", 0.5f, "CloseAndOpen", 0.5f, "Exit", 0.5f));
                var finger = Image(g, "Finger");
                finger.gameObject.AddComponent<FingerPath>();
                Set(t, "m_anim", g.AddComponent<UI.UIAnimator>(), "m_fingerTransform", finger.transform);
            }));
        }
    }

    // The hand's power-up button uses the same selection prefabs as the HUD's (set by the power-up area's AddToScene, in any order).
    public class PowerUpPrefabs : MonoBehaviour
    {
        void Awake()
        {
            var from = Get(FindObjectOfType<GameplayScreen>(), "m_powerUpAvailable");
            foreach (var f in new[] { "m_prefabVideoConfirm", "m_prefabPowerUpSelectionSpinner", "m_prefabPowerUpSelectionRandomiser" })
            {
                Set(GetComponentInChildren<PowerUpAvailable>(true), f, Get(from, f));
            }
        }
    }

    // The tutorial clip's finger curve: back and forth across the play field, at rest from 70% of the state on.
    public class FingerPath : MonoBehaviour
    {
        void Update()
        {
            float t = Mathf.Min(GetComponentInParent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 0.7f);
            transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f + 0.4f * Mathf.Sin(t * 3f * Mathf.PI), 0.7f, 10f));
        }
    }
}
