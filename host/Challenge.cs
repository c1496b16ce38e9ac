// Challenge mode's part of the scene: the special peg prefabs, the won and lost menus, and the trigger exits the slow peg's collider needs.
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static PlinkoHost.Build;

namespace PlinkoHost
{
    public static class Challenge
    {
        static void AddToScene()
        {
            Set(Scene.Spawner, "m_prefabSpinningPeg", Scene.PegPrefab<PegSpinner>("SpinningPeg", false, (g, p) => Set(p, "m_textObject", g.transform.Find("Value").gameObject)),
                "m_prefabSlowPeg", Scene.PegPrefab<SlowPeg>("SlowPeg", true, (g, p) =>
                {
                    var exit = Add<CircleCollider2D>(g, "ExitCol");
                    exit.isTrigger = true;
                    exit.radius = 0.9f;
                    exit.gameObject.AddComponent<SlowPegExitCol>();
                }),
                "m_prefabDeathPeg", Scene.PegPrefab<DeathPeg>("DeathPeg", true, (g, p) => Set(p, "m_VFXSpawn", Child(g, "VFXSpawn").transform, "m_deathVFX", Engine.Prefab("DeathPegVFX", v =>
                {
                    Sprite(v, "DeathPegVFX");
                    Anim(v, "Default", 0.5f, "KillBall", 0.5f);
                    Set(v.AddComponent<DeathPegVFX>(), "m_anim", v.AddComponent<UIAnimator>());
                }))),
                "m_prefabShrinkPeg", Scene.PegPrefab<ShrinkPeg>("ShrinkPeg", true),
                "m_prefabForcefield", Engine.Prefab("Forcefield", g =>
                {
                    Sprite(g, "Forcefield");
                    g.AddComponent<CircleCollider2D>().radius = 0.6f;
                    Set(g.AddComponent<Forcefield>(), "m_moveSpeed", 4f);
                }));
            Set(Scene.Game, "m_prefabChallengeWon", Scene.Ui<ChallengeWonMenu>("ChallengeWonMenu", (g, c) =>
            {
                Text(g, "Title", "Level complete!");
                var dx = Button(g, "DoubleXP", null, null);
                var d = dx.gameObject.AddComponent<DoubleXPButton>();
                dx.onClick.AddPersistentListener(d, "OnPressed");
                Set(d, "m_xpText", dx.GetComponentInChildren<Text>());
                Set(c, "m_doubleXPButton", d, "m_nextLevelButton", Button(g, "NextLevel", c, "OnNextLevelPressed", "Next level"),
                    "m_homeButton", Button(g, "Levels", c, "OnChallengeMenuButtonPressed"), "m_customiseButton", Button(g, "Customise", c, "OnCustomisePressed"));
            }), "m_prefabGameOverChallenge", Scene.Ui<GameOverChallenge>("GameOverChallenge", (g, c) =>
            {
                Text(g, "Title", "Level failed");
                Button(g, "Retry", c, "OnRetryPressed");
                Button(g, "Quit", c, "OnQuitPressed");
                Button(g, "Customise", c, "OnCustomisePressed");
            }));
            Child(null, "TriggerExits").AddComponent<TriggerExits>();
        }
    }

    // The physics engine's trigger exits: a ball that leaves a slow peg's exit trigger gets OnTriggerExit2D sent to it.
    public class TriggerExits : MonoBehaviour
    {
        readonly HashSet<(SlowPegExitCol, Ball)> m_inside = new HashSet<(SlowPegExitCol, Ball)>();

        void FixedUpdate()
        {
            var now = new HashSet<(SlowPegExitCol, Ball)>();
            foreach (var t in FindObjectsOfType<SlowPegExitCol>())
            {
                var c = t.GetComponent<CircleCollider2D>();
                foreach (var b in Hits.Balls().Where(b => Vector2.Distance(b.transform.position, t.transform.position) <= c.radius + b.GetComponent<CircleCollider2D>().radius))
                {
                    now.Add((t, b));
                }
            }
            foreach (var (t, b) in m_inside.Where(p => p.Item1 != null && p.Item2 != null && !now.Contains(p)))
            {
                t.SendMessage("OnTriggerExit2D", b.GetComponent<Collider2D>(), SendMessageOptions.DontRequireReceiver);
            }
            m_inside.Clear();
            m_inside.UnionWith(now);
        }
    }
}
