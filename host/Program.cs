// The start: builds the scene, runs frames at 60/s and turns typed commands into input, collisions and `show`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PlinkoHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The save folder comes from the PLINKO_SAVE environment variable, or the relative
            // folder "save" when it is unset; a "--save" option below replaces either.
            string save = Environment.GetEnvironmentVariable("PLINKO_SAVE") ?? "save";
            // Each option takes the next argument as its value, so the loop stops one short of the
            // end and an option in the last position is not read; any other argument is passed
            // over one at a time.
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--save")
                {
                    // The pre-increment consumes the value, so the loop's own increment then moves
                    // past it.
                    save = args[++i];
                }
                else if (args[i] == "--screen")
                {
                    // Expects WIDTHxHEIGHT: "--screen 1080x1920" gives width 1080 and height 1920,
                    // full screen. The Canvas built later takes its size from this resolution.
                    var wh = args[++i].Split('x');
                    UnityEngine.Screen.SetResolution(int.Parse(wh[0]), int.Parse(wh[1]), true);
                }
            }
            // The folder is created before its absolute path becomes the game's persistent data
            // path, so saving has a real directory from the first frame.
            Directory.CreateDirectory(save);
            Application.SetPersistentDataPath(Path.GetFullPath(save));
            // The scene must exist before any command runs, since Commands and Hits read
            // Scene.Game, Scene.Spawner and the live objects.
            Scene.Build();
            Host.Run(Console.In, Console.Out);
        }
    }

    /// <summary>
    /// Drives the command loop; FRAMES sets how much game time a plain command advances.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Three frames at 60 per second: most commands advance 3 / 60 = 0.05 seconds after acting.
        /// </summary>
        public const int FRAMES = 3;

        // Runs commands read one a line until `quit` or the end of input; `show` and errors go to output.
        public static void Run(TextReader input, TextWriter output)
        {
            // Advances 0.1 s before the first command, so the scene's startup frames have already
            // run.
            Engine.Run(0.1f);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                // Surrounding spaces are ignored, so " quit " also stops; the loop also ends when
                // ReadLine returns null at the end of input.
                if (line.Trim() == "quit")
                {
                    break;
                }
                // Flushing after every command puts each result on the output at once instead of
                // holding it in a buffer.
                output.Write(Commands.Execute(line));
                output.Flush();
            }
            // Sent whichever way the loop ended, by quit or by end of input.
            Engine.SendApplicationQuit();
        }
    }

    /// <summary>
    /// Parses one text command, applies it to input state or to Hits, then advances game time.
    /// </summary>
    public static class Commands
    {
        // Runs one command line and returns what it prints (`show`'s text, or a line starting "!" when it fails).
        public static string Execute(string line)
        {
            // Empty entries are dropped, so a run of spaces between words counts as one.
            var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with "#" print nothing and advance no
            // time.
            if (w.Length == 0 || w[0].StartsWith("#"))
            {
                return "";
            }
            // show and demo return their own text directly; they sit outside the try below and
            // advance no time through Run.
            if (w[0] == "show")
            {
                return Show.Text();
            }
            if (w[0] == "demo")
            {
                return Components.Demo(w);
            }
            string err;
            try
            {
                err = Run(w);
            }
            catch (Exception e)
            {
                // An exception becomes "TypeName: message". For example, "wait" with no number
                // gives an IndexOutOfRangeException, and "wait x" gives a FormatException from
                // float.Parse.
                err = e.GetType().Name + ": " + e.Message;
            }
            // Success prints nothing. A failure prints one line, such as "! press Foo: no such
            // button".
            return err == null ? "" : "! " + line.Trim() + ": " + err + "\n";
        }

        /// <summary>
        /// Applies one command, then runs the engine for the chosen time; returns null on success
        /// or an error text.
        /// </summary>
        static string Run(string[] w)
        {
            string err = null;
            // The default step is 0.05 s; touch drag and wait replace it.
            float seconds = Host.FRAMES / 60f;
            switch (w[0])
            {
                case "press":
                    // The remaining words are rejoined with single spaces, so "press Watch video"
                    // looks for a button called "Watch video".
                    err = Press(string.Join(" ", w.Skip(1)));
                    break;
                case "touch":
                    // Takes the form "touch down|drag|up X Y", a screen position with z 0. The
                    // button is held for every first word except "up".
                    Input.SetMouse(new Vector3(float.Parse(w[2]), float.Parse(w[3]), 0f), w[1] != "up");
                    // A drag runs 0.15 s, nine frames at 60 per second, instead of three.
                    seconds = w[1] == "drag" ? 0.15f : seconds;
                    break;
                case "back":
                    Input.SetKeyDown(KeyCode.Escape);
                    break;
                case "wait":
                    // "wait 2" advances two seconds of game time in one step.
                    seconds = float.Parse(w[1]);
                    break;
                case "app":
                    // "app pause" pauses; any other word resumes.
                    Engine.SendApplicationPause(w[1] == "pause");
                    break;
                case "net":
                    // "net off" makes the network unreachable; any other word makes it reachable
                    // over a local network.
                    Application.internetReachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "hit":
                case "basket":
                case "out":
                case "allout":
                case "wall":
                    // Hits returns its own error text; time still advances after a failed hit.
                    err = Hits.Execute(w);
                    break;
                default:
                    // Returns before Engine.Run, so an unknown command advances no time and
                    // Execute prints it as an error line.
                    return "unknown command";
            }
            // Reached by every recognised command that did not throw, including ones that set err,
            // so the frames after the action still play out.
            Engine.Run(seconds);
            return err;
        }

        // Taps the topmost (last found) active, interactable button whose object name or label is name.
        static string Press(string name)
        {
            Button found = null;
            // Every live object is checked and a later match overwrites an earlier one, so the
            // last match in Engine.Live order wins.
            foreach (var go in Engine.Live)
            {
                var b = go.GetComponent<Button>();
                // A button qualifies only when it is active, enabled and interactable, and either
                // its object name or its label equals name ignoring case. For example, "press
                // play" finds the HomeMenu button named "Play".
                if (b != null && b.isActiveAndEnabled && b.IsInteractable() && (Matches(go.name, name) || Matches(Show.Label(b), name)))
                {
                    found = b;
                }
            }
            if (found == null)
            {
                return "no such button";
            }
            found.Press();
            return null;
        }

        /// <summary>
        /// Only the object's side is trimmed; name has no outer spaces because it was rebuilt from
        /// split words. A null name or label never matches.
        /// </summary>
        static bool Matches(string a, string b)
        {
            return a != null && string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);
        }
    }

    // The physics engine's part: collisions and triggers between the oldest live ball (collider on) and what it meets.
    public static class Hits
    {
        /// <summary>
        /// Returns the non-null balls in the current cannon's m_balls list, or an empty list when
        /// there is no game, level or cannon yet.
        /// </summary>
        public static List<Ball> Balls()
        {
            var level = Scene.Game != null ? Scene.Game.GetLevel() : null;
            var cannon = level != null ? level.GetCannonController().GetCurrentCannon() : null;
            // A new list is returned, so callers can filter it without touching the cannon's own
            // list.
            return cannon == null ? new List<Ball>() : ((List<Ball>)Build.Get(cannon, "m_balls")).Where(b => b != null).ToList();
        }

        /// <summary>
        /// Non-null pegs from the spawner's m_pegs list, or an empty list when that list is null.
        /// </summary>
        public static List<Peg> Pegs()
        {
            var pegs = (List<Peg>)Build.Get(Scene.Spawner, "m_pegs");
            return pegs == null ? new List<Peg>() : pegs.Where(p => p != null).ToList();
        }

        /// <summary>
        /// "hit ROW COL", "wall", "basket" and "out" act on the first ball in the list; "allout"
        /// acts on each ball.
        /// </summary>
        public static string Execute(string[] w)
        {
            var level = Scene.Game.GetLevel();
            // The physics engine sends nothing to a disabled collider (an exploding ball switches its own off).
            var balls = Balls().Where(b => b.GetComponent<Collider2D>().enabled).ToList();
            if (level == null || balls.Count == 0)
            {
                return "no ball in play";
            }
            // Looked up for every subcommand. First throws when the level has no collider tagged
            // "Finish", and Commands turns that into an error line.
            var finish = level.GetComponentsInChildren<Collider2D>().First(c => c.CompareTag("Finish"));
            switch (w[0])
            {
                case "hit":
                    // The first number is the row (PosY) and the second the column (PosX): "hit 2
                    // 5" means row 2, column 5.
                    var peg = Pegs().FirstOrDefault(p => p.GetPosY() == int.Parse(w[1]) && p.GetPosX() == int.Parse(w[2]));
                    var col = peg != null ? peg.GetComponent<Collider2D>() : null;
                    if (col == null || !col.enabled)
                    {
                        return "no peg there";
                    }
                    // The normal points from the peg centre to the ball. With the peg at (0,0) and
                    // the ball at (0,1), n = (0,1) and the contact point is (0,0.4), one round-peg
                    // radius out.
                    Vector2 at = peg.transform.position, n = ((Vector2)balls[0].transform.position - at).normalized;
                    // A ball exactly on the peg centre normalises to zero, so up is used instead.
                    n = n == Vector2.zero ? Vector2.up : n;
                    Collide(balls[0], col, n, at + n * 0.4f);
                    break;
                case "wall":
                    var wall = level.GetComponentInChildren<Wall>().GetComponent<Collider2D>();
                    // The normal is -sign(x): a wall at x = -5.7 gives (1,0), pointing back into
                    // the playfield. Contact is at the wall's x and the ball's current height.
                    // Only the first Wall found under the level is used.
                    Collide(balls[0], wall, new Vector2(-Mathf.Sign(wall.transform.position.x), 0), new Vector2(wall.transform.position.x, balls[0].transform.position.y));
                    break;
                case "basket":
                    // Reads the basket controller's m_activeBasket, then that basket's child
                    // collider tagged "WINNER".
                    var basket = (Basket)Build.Get(level.GetBasketController(), "m_activeBasket");
                    Trigger(balls[0], basket.GetComponentsInChildren<Collider2D>().First(c => c.CompareTag("WINNER")));
                    break;
                case "out":
                    Trigger(balls[0], finish);
                    break;
                default:
                    // allout: each ball with an enabled collider enters the Finish trigger, in
                    // list order.
                    balls.ForEach(b => Trigger(b, finish));
                    break;
            }
            return null;
        }

        // Both sides get OnCollisionEnter2D with one contact (normal from the collider toward the receiver's); the ball bounces off.
        static void Collide(Ball ball, Collider2D other, Vector2 n, Vector2 point)
        {
            var bc = ball.GetComponent<Collider2D>();
            var body = ball.GetComponent<Rigidbody2D>();
            Vector2 v = body.velocity;
            // The ball is moved so it just touches the point. With point (0,0.4), n = (0,1) and
            // radius 0.25, its centre goes to (0,0.65). The cast needs a CircleCollider2D on the
            // ball.
            ball.transform.position = point + n * ((CircleCollider2D)bc).radius;
            // Reflects only when the ball moves into the surface. With v = (0,-3) and n = (0,1),
            // the dot product is -3 and the new velocity is (0,-3) + 6·(0,1) = (0,3). A ball
            // already moving away keeps its velocity.
            if (Vector2.Dot(v, n) < 0)
            {
                body.velocity = v - 2 * Vector2.Dot(v, n) * n;
            }
            // Both messages carry v from before the bounce: the other object sees v and the ball
            // sees -v. Objects without the handler are passed over.
            other.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(bc, other, v, new ContactPoint2D(point, -n, bc, other, v)), SendMessageOptions.DontRequireReceiver);
            ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(other, bc, -v, new ContactPoint2D(point, n, other, bc, -v)), SendMessageOptions.DontRequireReceiver);
        }

        static void Trigger(Ball ball, Collider2D trigger)
        {
            // The ball is moved onto the trigger first, so handlers that read its position see it
            // inside; the trigger is told next, then the ball.
            ball.transform.position = trigger.transform.position;
            trigger.gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>(), SendMessageOptions.DontRequireReceiver);
            ball.gameObject.SendMessage("OnTriggerEnter2D", trigger, SendMessageOptions.DontRequireReceiver);
        }
    }
}
