// Power-ups: the special cannons and baskets, both power-up selections, the explosive ball, the laser beam (and the
// physics engine's part for it) and the power-up description popup.
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using static PlinkoHost.Build;

namespace PlinkoHost
{
    public static class PowerUps
    {
        // In GameManager.PowerUpType order: text keys (PowerUp.<key>) and button labels.
        static readonly string[] Keys = { "Shotgun", "ExtraAim", "Explosive", "Laser", "Bumper", "XL", "NoBudge" };
        static readonly string[] Labels = { "Shotgun", "Extra Aim", "Explosive", "Laser", "Bumper Basket", "XL Basket", "No Budge" };
        static readonly HashSet<(int, int)> s_touched = new HashSet<(int, int)>();
        static bool s_hooked;

        public static GameObject Spinner, Randomiser;

        static void AddToScene()
        {
            Set(Scene.LevelPrefab.GetComponentInChildren<CannonController>(), "m_prefabCannonShotgun", Scene.CannonPrefab<CannonShotgun>("CannonShotgun", 3),
                "m_prefabCannonExtraAim", Scene.CannonPrefab<CannonExtraAim>("CannonExtraAim", 1, (g, c) => Set(c, "m_arcLengths", new[] { 200 })),
                "m_prefabCannonExplosive", Scene.CannonPrefab<CannonExplosive>("CannonExplosive", 1, (g, c) => Set(c, "m_prefabExplosiveBall", ExplosiveBall(), "m_arcLengths", new[] { 80 })),
                "m_prefabCannonLaser", Scene.CannonPrefab<CannonLaser>("CannonLaser", 1, Laser));
            var xl = Scene.BasketPrefab<XLBucket>("XLBasket", "StartState", 0.5f, "BumperBallCountComplete", 1f, "MoveBackUp", 0.5f);
            xl.GetComponentInChildren<BoxCollider2D>().size = new Vector2(2.5f, 1f);
            Set(Scene.LevelPrefab.GetComponentInChildren<BasketController>(), "m_prefabXLBasket", xl,
                "m_prefabBumperBasket", Scene.BasketPrefab<BumperBucket>("BumperBasket", "StartState", 0.5f, "BumperBallCountComplete", 1f, "MoveBackUp", 0.5f));
            Spinner = SpinnerPrefab();
            Randomiser = RandomiserPrefab();
            foreach (var a in new[] { Resources.Load<GameObject>("Prefabs/Screens/GameScreen"), (GameObject)Get(Scene.Ftue, "m_powerUpHandFTUEGO") }
                .Where(g => g != null).Select(g => g.GetComponentInChildren<PowerUpAvailable>(true)))
            {
                Set(a, "m_prefabPowerUpSelectionSpinner", Spinner, "m_prefabPowerUpSelectionRandomiser", Randomiser);
            }
            Set(Scene.Ftue, "m_powerUpTypeFTUEGO", Scene.Ui<PowerUpDescriptionFTUE>("PowerUpDescriptionFTUE", (g, d) =>
            {
                Set(d, "m_title", Text(g, "Title"), "m_desc", Text(g, "Desc"), "m_powerUpSprites",
                    new[] { "Bumper", "XL", "Explosive", "ExtraAim", "Laser", "Shotgun", "NoBudge" }.Select(n => Image(g, n + "Icon", false).gameObject).ToArray());
                Button(g, "Continue", d, "OnContinuePressed");
            }));
            if (!s_hooked)
            {
                s_hooked = true;
                Engine.FixedHooks += SweepLasers;
            }
        }

        static GameObject ExplosiveBall()
        {
            return Scene.BallPrefab<ExplosiveBall>("ExplosiveBall", (g, b) =>
            {
                g.tag = "EXPLOSIVE BALL";
                g.AddComponent<UIAnimator>();
                Anim(g, "StartState", 0.5f, "Explode", 0.5f);
                Set(b, "m_boomText", Tmp3D(g, "Boom"));
            });
        }

        // The laser cannon: charge animation (with its sound event) on the cannon, the beam spawned at the muzzle.
        static void Laser(GameObject g, CannonLaser c)
        {
            var root = g.transform.Find("RotationRoot").gameObject;
            var spawn = Child(root, "LaserSpawn");
            spawn.transform.localPosition = new Vector3(0, -1f, 0);
            var anim = g.AddComponent<UIAnimator>();
            Anim(g, "StartState", 0.5f, "Charge", 3f, Ev(0.3f, "AnimEventPlayChargingSound"));
            Set(c, "m_arcLengths", new[] { 80 }, "m_LaserSpawn", spawn.transform, "m_anim", anim, "m_chargeObject", Sprite(root, "Charge").gameObject, "m_chargePS", Child(root, "ChargeParticles"),
                "m_prefabLaserToFire", Engine.Prefab("LaserBeam", l =>
                {
                    l.AddComponent<Rigidbody2D>().gravityScale = 0f;
                    l.AddComponent<LaserBeam>();
                    var beam = Add<CircleCollider2D>(l, "Beam");
                    beam.radius = 0.3f;
                    beam.isTrigger = true;
                    beam.gameObject.AddComponent<LaserBeamCollision>();
                    Sprite(beam.gameObject, "LaserBeam");
                }));
        }

        static GameObject SpinnerPrefab()
        {
            return Scene.Ui<PowerUpSelectionSpinner>("PowerUpSelectionSpinner", (g, s) =>
            {
                g.AddComponent<UIAnimator>();
                Anim(g, "Idle", 0.5f, "Spin", 2f, "Result", 1f);
                Text(g, "Title", "Power-up!");
                var strip = Panel(g, "Cells");
                var buttons = Panel(g, "Buttons", false);
                Button(buttons, "SpinAgain", s, "OnSpinAgainPressed", "Spin again");
                Button(buttons, "Use", s, "OnUsePowerupPressed");
                Set(s, "m_confirmOrSpinAgainButtons", buttons, "m_powerUpNameText", Text(g, "Name"), "m_powerupNames", Keys.Select(k => "PowerUp." + k).ToArray(),
                    "m_firstThreeCells", Cells(strip, "First", 3), "m_lastFewCells", Cells(strip, "Cell", 7));
            });
        }

        // Spinner cells, each with one (inactive) icon a power-up type.
        static PowerUpSelectionSpinnerCell[] Cells(GameObject strip, string name, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var cell = AddUI<PowerUpSelectionSpinnerCell>(strip, name + i);
                return Set(cell, "m_powerUpIcons", Keys.Select(k => Image(cell.gameObject, k, false).gameObject).ToArray());
            }).ToArray();
        }

        static GameObject RandomiserPrefab()
        {
            return Scene.Ui<PowerUpSelectionRandomiser>("PowerUpSelectionRandomiser", (g, r) =>
            {
                Text(g, "Title", "Choose a power-up");
                var items = new List<GameObject>();
                for (int i = 0; i < Keys.Length; i++)
                {
                    var b = Button(g, Keys[i], r, "SelectedBuntton", Labels[i], i).gameObject;
                    b.AddComponent<CanvasGroup>();
                    Set(b.AddComponent<PowerUpMenuItem>(), "m_type", (GameManager.PowerUpType)i);
                    b.AddComponent<UIAnimator>();
                    Anim(b, "Default", 0.5f, "Highlight", 0.5f, "Selected", 0.5f);
                    items.Add(b);
                }
                var buttons = Panel(g, "Buttons", false);
                Button(buttons, "Use", r, "OnUsePowerupPressed", "Use (watch video)");
                var again = Button(buttons, "SpinAgain", r, "OnSpinAgainPressed", "Spin again").gameObject;
                again.SetActive(false);
                Button(buttons, "Close", r, "Hide");
                Set(r, "m_buttons", items, "m_spinAgainButton", again, "m_confirmOrSpinAgainButtons", buttons);
            });
        }

        // The physics engine's part for a fired laser beam: its trigger meets each peg, basket and bottom it crosses once, and it bounces off the walls.
        static void SweepLasers()
        {
            foreach (var l in Object.FindObjectsOfType<LaserBeamCollision>())
            {
                var body = l.GetComponentInParent<Rigidbody2D>();
                var me = l.GetComponent<CircleCollider2D>();
                if (body == null || body.isKinematic || !Physics2D.autoSimulation)
                {
                    continue;
                }
                foreach (var c in Physics2D.OverlapCircleAll(l.transform.position, me.radius))
                {
                    if (c.GetComponent<Wall>() != null)
                    {
                        if (Mathf.Sign(body.velocity.x) == Mathf.Sign(c.transform.position.x))
                        {
                            body.velocity = new Vector2(-body.velocity.x, body.velocity.y);
                        }
                    }
                    else if (c != me && l && s_touched.Add((l.GetInstanceID(), c.GetInstanceID())))
                    {
                        l.SendMessage("OnTriggerEnter2D", c, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}
