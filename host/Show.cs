// `show`: what the screen shows now, one item a line: open screens and popups with their texts and buttons, then the play field.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Audio;
using Core.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static PlinkoHost.Build;

namespace PlinkoHost
{
    /// <summary>
    /// Collects screen text for `show`: one line per game component that has visible texts or
    /// buttons, then the play field, the sound state and whether time is stopped.
    /// </summary>
    public static class Show
    {
        /// <summary>
        /// Walks the canvas from its root with no current owner, so texts above the first game
        /// component are dropped, and components that gathered nothing print no line.
        /// </summary>
        public static string Text()
        {
            var sb = new StringBuilder();
            var items = new List<(Component owner, List<string> parts)>();
            if (Scene.Canvas != null)
            {
                Walk(Scene.Canvas.transform, null, items);
            }
            foreach (var (owner, parts) in items.Where(i => i.parts.Count > 0))
            {
                sb.Append(owner.GetType().Name).Append(": ").AppendLine(string.Join(" ", parts));
            }
            World(sb);
            // The mixer is asked for only when an AudioManager already exists, so printing never
            // creates one.
            var mixer = MonoSingleton<AudioManager>.HasInstance ? AudioManager.Instance.GetAudioMixer() : null;
            if (mixer != null && mixer.currentSnapshot != null)
            {
                // A snapshot named "None" counts as sound off, and any other snapshot counts as
                // on.
                sb.AppendLine("sound " + (mixer.currentSnapshot.name == "None" ? "off" : "on") + " (mixer " + mixer.currentSnapshot.name + ")");
            }
            if (Time.timeScale == 0f)
            {
                sb.AppendLine("time stopped");
            }
            return sb.ToString();
        }

        // The label a button shows (its first text below it).
        public static string Label(Button b)
        {
            // Takes the first Text or TMP_Text in the button's own hierarchy and returns null when
            // it has neither.
            var t = b.GetComponentsInChildren<Graphic>().FirstOrDefault(g => g is UnityEngine.UI.Text || g is TMP_Text);
            return t is UnityEngine.UI.Text u ? u.text : (t as TMP_Text)?.text;
        }

        // Texts and buttons in hierarchy order, each under the nearest game component above it (its screen, popup or part).
        static void Walk(Transform t, List<string> parts, List<(Component, List<string>)> items)
        {
            // An inactive object ends the walk for its whole subtree, so hidden popups and their
            // texts never appear.
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            // Only components from the game's own assembly count as owners, and UIAnimator is
            // skipped so that animated panels stay under their screen.
            var owner = t.GetComponents<MonoBehaviour>().FirstOrDefault(m => m.GetType().Assembly == typeof(GameManager).Assembly && !(m is UI.UIAnimator));
            if (owner != null)
            {
                // From here down, texts gather under this new owner until a deeper owner starts
                // its own list.
                parts = new List<string>();
                items.Add((owner, parts));
            }
            var button = t.GetComponent<Button>();
            if (button != null && button.enabled)
            {
                string label = Label(button), name = t.name;
                // For example a button named Play whose label is "PLAY" and which cannot be
                // pressed prints [Play "PLAY" off]; a label that is empty or equal to the name is
                // left out.
                parts?.Add("[" + name + (string.IsNullOrEmpty(label) || label == name ? "" : " \"" + label + "\"") + (button.IsInteractable() ? "" : " off") + "]");
                // Nothing below a button is walked, so its label text is not listed a second time.
                return;
            }
            string text = t.GetComponent<UnityEngine.UI.Text>()?.text ?? t.GetComponent<TMP_Text>()?.text;
            if (!string.IsNullOrEmpty(text))
            {
                parts?.Add("\"" + text + "\"");
            }
            var image = t.GetComponent<Image>();
            // Partly filled images are shown as a percentage, for example a fill of 0.37 prints
            // "Bar 37%", and full ones are left out.
            if (image != null && image.fillAmount < 1f)
            {
                parts?.Add(t.name + " " + Mathf.RoundToInt(image.fillAmount * 100) + "%");
            }
            foreach (Transform c in t)
            {
                Walk(c, parts, items);
            }
        }

        /// <summary>
        /// Prints the play field only while a level exists: the round, the cannon, the themes, the
        /// basket, then one line each for pegs, forcefields, balls and lasers.
        /// </summary>
        static void World(StringBuilder sb)
        {
            var level = Scene.Game != null ? Scene.Game.GetLevel() : null;
            if (level == null)
            {
                return;
            }
            sb.AppendLine("round " + Scene.Game.GetRoundNumber() + " " + Scene.Game.GetGameType());
            var cannon = level.GetCannonController().GetCurrentCannon();
            if (cannon != null)
            {
                // Euler z runs from 0 to 360, so values over 180 print as negative; 350 prints as
                // -10.
                float angle = ((Transform)Get(cannon, "m_rotationRoot")).eulerAngles.z;
                sb.AppendLine("cannon " + cannon.GetCannonType() + " balls " + ((TMP_Text)Get(cannon, "m_text")).text + " angle " + Mathf.RoundToInt(angle > 180 ? angle - 360 : angle)
                    + " spawns " + ((Transform[])Get(cannon, "m_spawnPos")).Length + " arc " + string.Join("/", ((LineRenderer[])Get(cannon, "m_lineRenderer")).Select(l => l.positionCount)));
            }
            sb.Append(Xp.Themes(level, cannon));
            // The basket is read from a private field, and no line is printed when none is active.
            var basket = (Basket)Get(level.GetBasketController(), "m_activeBasket");
            if (basket != null)
            {
                sb.AppendLine("basket " + basket.GetType().Name + " " + Get(basket, "m_count"));
            }
            if (Scene.Spawner.IsNoBudgeActive())
            {
                sb.AppendLine("no budge: pegs stay");
            }
            // Pegs are listed from the highest PosY down, and within a row from low PosX to high.
            foreach (var p in Hits.Pegs().OrderByDescending(p => p.GetPosY()).ThenBy(p => p.GetPosX()))
            {
                // "dying" comes before "held", so a dying peg whose collider is off prints only
                // "dying"; spinners add their turn and " loop" while the spinning channel plays.
                sb.AppendLine("peg " + p.GetPosY() + " " + p.GetPosX() + " " + p.GetPegType() + " " + p.GetValue() + (p.GetIsAwaitingDeath() ? " dying" : p.GetComponent<Collider2D>().enabled ? "" : " held")
                    + (p is PegSpinner ? " turn " + Mathf.RoundToInt(p.transform.eulerAngles.z) + (Core.Audio.AudioManager.Instance.GetAudioSourceForChannel((int)AudioRepetitionHandler.RepetitionTypes.PEG_SPINNING).isPlaying ? " loop" : "") : "") + (p.GetComponentInChildren<DeathPegVFX>() != null ? " hit-vfx" : ""));
            }
            foreach (var f in Object.FindObjectsOfType<Forcefield>())
            {
                sb.AppendLine("forcefield " + f.GetGridPosY() + " " + f.GetGridPosX() + " x " + f.transform.position.x.ToString("0.0"));
            }
            foreach (var b in Hits.Balls())
            {
                var pos = b.transform.position;
                sb.AppendLine("ball " + pos.x.ToString("0.0") + " " + pos.y.ToString("0.0") + " speed " + b.GetComponent<Rigidbody2D>().velocity.magnitude.ToString("0.0") + " size " + b.transform.localScale.x.ToString("0.0#") + (b is ExplosiveBall ? " explosive" : ""));
            }
            foreach (var l in Object.FindObjectsOfType<LaserBeam>())
            {
                // A kinematic laser body is shown as charging, and any other as firing.
                sb.AppendLine("laser " + l.transform.position.x.ToString("0.0") + " " + l.transform.position.y.ToString("0.0") + (l.GetComponent<Rigidbody2D>().isKinematic ? " charging" : " firing"));
            }
        }
    }
}
