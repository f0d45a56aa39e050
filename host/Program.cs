/*
 * Drives the game from text commands read one line at a time from standard input. The scene is
 * loaded before the first line is read. Each non-blank line is echoed and dispatched on its first
 * word. Input commands put a touch, tilt or key into Input, call a widget's handler, or send a
 * message, and then advance at least one frame so the game's scripts see the change. Show reads
 * widgets, the level's private state, the end of the built road and the saved player model back
 * out as text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Level;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Host
{
    /// <summary>
    /// The start: plays Unity's part. It loads the scene, runs the player loop at 60 frames a
    /// second of simulated time and feeds it the typed commands, one a line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The middle of the 720 by 1280 screen that Scene.Build sets. Double taps and swipes start
        /// here.
        /// </summary>
        private static readonly Vector2 Centre = new Vector2(360f, 640f);

        public static void Main()
        {
            // The seed is set before the scene loads, so any random draw made while building and
            // starting the scene comes from the same sequence at every start.
            Random.seed = 1;
            Engine.LoadScene(Scene.Build);
            string line;
            // QuitRequested is tested before reading, so no further line is consumed once the game
            // asks to quit. End of input also ends the loop.
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Repeated spaces collapse, so a blank or all-space line gives no words and is
                // skipped without an echo.
                var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (a.Length == 0) continue;
                // The echo puts each command in the output just before whatever it prints.
                Console.WriteLine("> " + line);
                switch (a[0])
                {
                    case "frames":
                        Frames(int.Parse(a[1]));
                        break;
                    case "tap":
                        Tap(new Vector2(Number(a[1]), Number(a[2])));
                        break;
                    case "doubletap":
                        // Each tap is a Began frame and an Ended frame at the same point, so a
                        // double tap spans four frames.
                        Tap(Centre);
                        Tap(Centre);
                        break;
                    case "swipe":
                        // A 200-pixel stroke from the centre. Any word other than up, down or left
                        // counts as right. For example, "swipe left" runs from (360, 640) to (160,
                        // 640).
                        var to = Centre + (a[1] == "up" ? new Vector2(0f, 200f) : a[1] == "down" ? new Vector2(0f, -200f) : a[1] == "left" ? new Vector2(-200f, 0f) : new Vector2(200f, 0f));
                        // Three frames: the finger lands at the centre, moves to the target, then
                        // lifts there.
                        Touch(Centre, TouchPhase.Began);
                        Touch(to, TouchPhase.Moved);
                        Touch(to, TouchPhase.Ended);
                        break;
                    case "tilt":
                        // Only the x axis is set. One frame then runs so the game can read the new
                        // value.
                        Input.SetAcceleration(new Vector3(Number(a[1]), 0f, 0f));
                        Frames(1);
                        break;
                    case "click":
                        // The optional second number picks among widgets with the same name.
                        // Without it, the first match is used.
                        Click(a[1], a.Length > 2 ? int.Parse(a[2]) : 1);
                        break;
                    case "back":
                        // Escape is the key Unity reports for the Android back button.
                        Input.PressKey(KeyCode.Escape);
                        Frames(1);
                        break;
                    case "pause":
                        // One frame paused, then one frame resumed, so the game handles both the
                        // pause and the resume.
                        Engine.Pause(true);
                        Frames(1);
                        Engine.Pause(false);
                        Frames(1);
                        break;
                    case "signin":
                        // The word "ok" sends the success message to the Main object. Any other
                        // word sends the failure message.
                        Scene.Main.SendMessage(a[1] == "ok" ? "GameServicesSignInSucceeded" : "GameServicesSignInFailed");
                        Frames(1);
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        // Ends at once, without running any more frames.
                        return;
                    default:
                        Console.WriteLine("unknown command: " + a[0]);
                        break;
                }
            }
        }

        private static float Number(string s)
        {
            // Invariant culture, so "0.5" parses the same whatever the machine's locale.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static void Frames(int n)
        {
            // Stops early if the game asks to quit partway through.
            for (var i = 0; i < n && !Application.QuitRequested; i++) Engine.Frame();
        }

        private static void Touch(Vector2 position, TouchPhase phase)
        {
            // A single touch with finger id 0, held for exactly one frame.
            Input.SetTouches(new Touch(0, position, phase));
            Frames(1);
        }

        /// <summary>A tap over the game world: no widget is under it.</summary>
        private static void Tap(Vector2 position)
        {
            // Clearing the hovered object makes NGUI's camera treat the touch as landing on the
            // game world, not on a widget left hovered by an earlier click.
            UICamera.hoveredObject = null;
            Touch(position, TouchPhase.Began);
            Touch(position, TouchPhase.Ended);
        }

        /// <summary>Clicks the n-th active widget of that name whose collider is on.</summary>
        private static void Click(string name, int n)
        {
            // Skips widgets whose collider is disabled, but keeps widgets with no collider. Skip(n
            // - 1) with n = 2 gives the second match. With n of 0 or less, nothing is skipped and
            // the first match is used.
            var button = Object.FindObjectsOfType<UIEventListener>()
                .Where(l => l.name == name && (!l.GetComponent<Collider>() || l.GetComponent<Collider>().enabled))
                .Skip(n - 1).FirstOrDefault();
            // When nothing is clicked, no frame runs.
            if (button == null || button.onClick == null)
            {
                Console.WriteLine("nothing to click: " + name);
                return;
            }
            // Calls the handler with the widget's own object, as NGUI's event would, then runs one
            // frame.
            button.onClick(button.gameObject);
            Frames(1);
        }

        /// <summary>The screen: active panels, labels and sprites, and the run.</summary>
        private static void Show()
        {
            // FindObjectsOfType returns only active objects, so prefabs under Scene's inactive
            // Assets holder never appear here.
            Console.WriteLine("panels: " + string.Join(", ", Object.FindObjectsOfType<Transform>()
                .Where(t => t.name.StartsWith("Panel") || t.name.StartsWith("Window")).Select(t => t.parent.name + "/" + t.name)));
            Console.WriteLine("labels: " + string.Join("; ", Object.FindObjectsOfType<UILabel>().Select(l => l.name + "=" + l.text)));
            Console.WriteLine("sprites: " + string.Join("; ", Object.FindObjectsOfType<UISprite>().Select(s => s.name + "=" + s.spriteName)));
            Console.WriteLine("effects: " + string.Join(", ", Object.FindObjectsOfType<ParticleSystem>().Where(p => p.isPlaying).Select(p => p.name)));
            // The level's state field is private, so it is read by reflection. A null state is
            // printed as "none"; otherwise the state's type name is printed.
            var state = typeof(LevelController).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene.Level);
            var road = Scene.Level.Model == null ? null : Scene.Level.Model.Road;
            while (road != null && road.RoadModel) road = road.RoadModel.ForwardTree;
            if (road != null) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "crossroads: exits={0} at {1:0.0}",
                road.CrossroadsModel.ActiveDirections, road.Transform.TransformPoint(road.CrossroadsModel.MinPoint).magnitude));
            // Game is null outside a run, so distance, coins and energy print 0. Velocity prints 0
            // when there is no state.
            var model = SerializationHelper.PlayerModel;
            var game = model.Game;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "run: state={0} distance={1:0.0} coins={2} energy={3:0.0} velocity={4:0.00} hardcore={5} gameover={6} currency={7} greater={8}",
                state == null ? "none" : state.GetType().Name, game == null ? 0 : game.Distance, game == null ? 0 : game.CollectedCoins,
                game == null ? 0 : game.Energy, state == null ? 0 : Scene.Level.Velocity, Scene.Level.IsHardcore,
                Scene.Level.Player.IsGameOver, model.CurrencyMain, model.CurrencyGreater));
        }
    }
}
