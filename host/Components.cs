// Scene components and example scripts: the remote settings handler in the scene, and `demo NAME` that runs one of the
// components no prefab of the game holds (or one the game never calls) and prints what it did.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Core.Audio;
using Newtonsoft.Json.Linq;
using TMPro;
using TMPro.Examples;
using UI;
using UnityEngine;
using static PlinkoHost.Build;

namespace PlinkoHost
{
    public static class Components
    {
        static void AddToScene()
        {
            Add<RemoteSettingHandler>(null, "RemoteSettingHandler");
            Resources.Register("MediationConfiguration", ScriptableObject.CreateInstance<MediationConfiguration>());
        }

        // `demo NAME [ARGS]`: runs one component in the scene; returns what it did, a line each.
        public static string Demo(string[] w)
        {
            try
            {
                return Run(w);
            }
            catch (Exception e)
            {
                return "! " + string.Join(" ", w) + ": " + e.GetType().Name + ": " + e.Message + "\n";
            }
        }

        static string Run(string[] w)
        {
            string a = w.Length > 2 ? w[2] : null, config = a ?? "MediationConfiguration";
            switch (w.Length > 1 ? w[1] : "")
            {
                case "camera":
                    return "PlayerCamera: screen " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " size " + Camera.main.orthographicSize.ToString("0.00") + "\n";
                case "autodestroy":
                    var live = UnityEngine.Object.FindObjectsOfType<AutoDestroy>();
                    return live.Length == 0 ? "AutoDestroy: none live\n" : string.Concat(live.Select(d => "AutoDestroy: " + d.name + " lifetime " + d.lifetime + "s\n"));
                case "move":
                    return Move();
                case "spinner":
                    return Spinner();
                case "audio":
                    return Toggle();
                case "morelevels":
                    var p = AddUI<MoreLevelsPopup>(Scene.Canvas, "MoreLevelsPopup");
                    Text(p.gameObject, "Text", "More levels coming soon!");
                    Button(p.gameObject, "OK", p, "OnPressed");
                    return "";
                case "video":
                    var v = AddUI<WatchVideoForPowerUp>(Scene.Canvas, "WatchVideoForPowerUp");
                    Text(v.gameObject, "Text", "Watch a video for a power-up?");
                    Button(v.gameObject, "Watch", v, "OnConfirmPressed");
                    Button(v.gameObject, "Cancel", v, "OnCancelPressed");
                    v.Initialise(() => Done(v, "confirmed"), () => Done(v, "cancelled"));
                    return "";
                case "speech":
                    return Speech();
                case "remote":
                    return Remote();
                case "push":
                    return Try("EventPush.InitTD(" + config + ")", () => EventPush.InitTD(config))
                        + Try("EventPush.PushEvent, PushEventWithLabel", () => { EventPush.PushEvent("demo"); EventPush.PushEventWithLabel("demo", "label"); });
                case "pay":
                    return Try("Payment.Init(" + config + ")", () => Payment.Init(config))
                        + Try("Payment.Pause, Resume, DoPause, Exit", () => { Payment.Pause(); Payment.Resume(); Payment.DoPause(); Payment.Exit(); })
                        + "Payment.NeedExit: " + Payment.NeedExit() + "; its object: " + GameObject.Find("PAYMENT_UNDESTROY_GAMEOBJECT")?.name + "\n";
                case "dict":
                    return Dict();
                case "bench":
                    return Bench(a == null ? 12 : int.Parse(a), w.Length > 3 ? int.Parse(w[3]) : 0);
                case "events":
                    return Events();
            }
            return "! demo NAME: camera autodestroy move spinner audio morelevels video speech remote push pay dict bench events\n";
        }

        static void Done(Component popup, string what)
        {
            Debug.Log("WatchVideoForPowerUp: " + what);
            UnityEngine.Object.Destroy(popup.gameObject);
        }

        static string Try(string what, Action run)
        {
            try
            {
                run();
                return what + ": done\n";
            }
            catch (Exception e)
            {
                return what + ": " + e.GetType().Name + ": " + e.Message + "\n";
            }
        }

        static string State(Animator a)
        {
            return (string)Get(a.GetCurrentAnimatorStateInfo(0), "m_name");
        }

        static string V(Vector3 p)
        {
            return "(" + p.x.ToString("0.0") + ", " + p.y.ToString("0.0") + ")";
        }

        // A body moving through three positions at speed 4 for 2.5 s: a line each time it takes its next target.
        static string Move()
        {
            var go = Child(null, "MovingBody", false);
            go.AddComponent<Rigidbody2D>().gravityScale = 0f;
            var m = Set(go.AddComponent<MoveBetween>(), "m_movePostions", new[] { new Vector3(2, 0, 0), new Vector3(2, 2, 0), Vector3.zero }, "m_moveSpeed", 4f);
            go.SetActive(true);
            string s = "";
            for (int i = 0, target = -1; i <= 150; i++, Engine.Frame())
            {
                if ((int)Get(m, "m_currentMovePosIndex") != target)
                {
                    target = (int)Get(m, "m_currentMovePosIndex");
                    s += "MoveBetween: " + (i / 60f).ToString("0.00") + "s at " + V(go.transform.position) + " next target " + target + " " + V((Vector3)Get(m, "m_moveToPos")) + "\n";
                }
            }
            UnityEngine.Object.Destroy(go);
            return s;
        }

        // A peg turning 2 degrees a frame with its text held upright, for half a second, then half a second with time stopped.
        static string Spinner()
        {
            var go = Child(null, "FTUESpinningPeg", false);
            var text = Tmp3D(go, "Value", "3");
            Set(go.AddComponent<FTUEPegSpinner>(), "m_speed", 2f, "m_textObject", text);
            go.SetActive(true);
            Engine.Run(0.5f);
            string s = "FTUEPegSpinner: 0.5s: peg " + Mathf.RoundToInt(go.transform.eulerAngles.z) + " deg, text " + Mathf.RoundToInt(text.transform.eulerAngles.z) + " deg";
            float scale = Time.timeScale;
            Time.timeScale = 0f;
            Engine.Run(0.5f);
            Time.timeScale = scale;
            UnityEngine.Object.Destroy(go);
            return s + "; 0.5s more at time scale 0: peg " + Mathf.RoundToInt(go.transform.eulerAngles.z) + " deg\n";
        }

        static string Toggle()
        {
            var go = Panel(Scene.Canvas, "AudioToggle", false);
            var anim = Anim(go, "AudioOn", 0.5f, "AudioOff", 0.5f, "AudioOn2Off", 0.5f, "AudioOff2On", 0.5f);
            go.AddComponent<UIAnimator>();
            var t = go.AddComponent<AudioToggle>();
            go.SetActive(true);
            string s = "AudioToggle: " + State(anim) + " (sound " + AudioManager.Instance.AudioEnabled + ")";
            t.OnToggleSFX();
            UnityEngine.Object.Destroy(go);
            return s + "; OnToggleSFX: " + State(anim) + " (sound " + AudioManager.Instance.AudioEnabled + ")\n";
        }

        // On the tutorial's speech bubble when the tutorial is on screen, else on one of its own.
        static string Speech()
        {
            var s = UnityEngine.Object.FindObjectOfType<TutorialSpeech>();
            GameObject own = null;
            if (s == null)
            {
                own = Panel(Scene.Canvas, "TutorialSpeech", false);
                s = Set(own.AddComponent<TutorialSpeech>(), "m_tutorialText", Text(own, "Text"), "m_animator", Anim(own, "Idle", 0.5f, "Enter", 0.5f, "CloseAndOpen", 0.5f, "Exit", 0.5f));
                own.SetActive(true);
            }
            var text = (UnityEngine.UI.Text)Get(s, "m_tutorialText");
            var anim = (Animator)Get(s, "m_animator");
            s.ShowWithText("Drag to aim.");
            string r = "TutorialSpeech: ShowWithText \"" + text.text + "\" " + State(anim);
            s.NextText("Let go to fire!");
            r += "; NextText \"" + text.text + "\" " + State(anim);
            s.Hide();
            if (own != null)
            {
                UnityEngine.Object.DestroyImmediate(own);
            }
            return r + "; Hide " + State(anim) + "\n";
        }

        // RemoteSettings.Updated (a fresh fetch) -> OnRemoteSettingsUpdated a frame later; then each key of the settings file
        // through its type's getter, and a missing key through all four.
        static string Remote()
        {
            int updated = Time.frameCount, handled = -1;
            RemoteSettingHandler.OnUpdated h = () => handled = Time.frameCount;
            RemoteSettingHandler.OnRemoteSettingsUpdated += h;
            RemoteSettings.ForceUpdate();
            Engine.Run(2 / 60f);
            RemoteSettingHandler.OnRemoteSettingsUpdated -= h;
            string s = "RemoteSettings.Updated at frame " + updated + ", OnRemoteSettingsUpdated at frame " + handled + "\n";
            string file = Path.Combine(Resources.Root, "RemoteSettings.json");
            foreach (var p in File.Exists(file) ? JObject.Parse(File.ReadAllText(file)).Properties() : Enumerable.Empty<JProperty>())
            {
                var t = p.Value.Type;
                s += p.Name + ": " + (t == JTokenType.Integer ? RemoteSettingHandler.GetRemoteSettingINT(p.Name, -1).ToString() : t == JTokenType.Float ? RemoteSettingHandler.GetRemoteSettingFLOAT(p.Name, -1f).ToString()
                    : t == JTokenType.Boolean ? RemoteSettingHandler.GetRemoteSettingBOOL(p.Name, false).ToString() : "\"" + RemoteSettingHandler.GetRemoteSettingSTRING(p.Name, "none") + "\"") + "\n";
            }
            return s + "missing: " + RemoteSettingHandler.GetRemoteSettingINT("missing", 7) + " " + RemoteSettingHandler.GetRemoteSettingFLOAT("missing", 0.5f) + " \""
                + RemoteSettingHandler.GetRemoteSettingSTRING("missing", "none") + "\" " + RemoteSettingHandler.GetRemoteSettingBOOL("missing", true) + "\n";
        }

        static string Dict()
        {
            var d = new SerializableDictionary<string, int>();
            d._myDictionary["red"] = 1;
            d._myDictionary["gold"] = 2;
            string json = JsonUtility.ToJson(d);
            var back = JsonUtility.FromJson<SerializableDictionary<string, int>>(json);
            return "SerializableDictionary: " + json + " -> " + string.Join(", ", back._myDictionary.Select(p => p.Key + "=" + p.Value)) + "\n";
        }

        // Benchmark03 with n labels of spawn type t; counts the labels it made, by type, text and place.
        static string Bench(int n, int t)
        {
            var before = Engine.Live.ToList();
            var go = Child(null, "Benchmark03", false);
            Set(go.AddComponent<Benchmark03>(), "NumberOfNPC", n, "SpawnType", t, "TheFont", new Font());
            go.SetActive(true);
            Engine.Frame();
            var made = Engine.Live.Except(before).Where(g => g != go).ToList();
            string s = "Benchmark03: " + made.Count + " labels: " + string.Join(", ", made.GroupBy(g => (g.GetComponent<TextMeshPro>() != null ? "TextMeshPro \"" + g.GetComponent<TextMeshPro>().text
                : g.GetComponent<TextMesh>() != null ? "TextMesh \"" + g.GetComponent<TextMesh>().text : "other \"") + "\" at " + V(g.transform.position)).Select(x => x.Count() + " " + x.Key)) + "\n";
            made.Add(go);
            made.ForEach(UnityEngine.Object.Destroy);
            return s;
        }

        // Each Send with no listener, then with one on every event: the events raised.
        static string Events()
        {
            var got = new List<string>();
            Action sendAll = () =>
            {
                foreach (var e in typeof(GameplayEvents).GetEvents())
                {
                    var m = typeof(GameplayEvents).GetMethod("Send" + e.Name + "Event");
                    m.Invoke(null, m.GetParameters().Length == 0 ? null : new object[] { 5 });
                }
            };
            sendAll();
            string s = "GameplayEvents: no listeners: " + got.Count + " raised; listening: ";
            var handlers = typeof(GameplayEvents).GetEvents().Select(e => (e, d: Delegate.CreateDelegate(e.EventHandlerType, new Heard(e.Name, got),
                e.EventHandlerType.GetMethod("Invoke").GetParameters().Length == 0 ? "On" : "OnInt"))).ToList();
            handlers.ForEach(x => x.e.AddEventHandler(null, x.d));
            sendAll();
            handlers.ForEach(x => x.e.RemoveEventHandler(null, x.d));
            return s + string.Join(" ", got) + "\n";
        }

        class Heard
        {
            readonly string m_name;
            readonly List<string> m_got;
            public Heard(string name, List<string> got) { m_name = name; m_got = got; }
            public void On() => m_got.Add(m_name);
            public void OnInt(int v) => m_got.Add(m_name + "(" + v + ")");
        }
    }
}
