/*
 * Runs the puzzle game without a device. Scene.Build resets the engine, creates every object the
 * controller needs and fills its private fields by reflection. It also hooks console output and a
 * quit flag onto the controller's and the application's events. Time moves only through Frame,
 * which shows a set of touches to exactly one engine frame. Execute turns a typed line into
 * touches, button calls, a wait or a printout, then runs a second of frames. Main feeds console
 * lines to Execute until input ends or quit is set.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ixritra;
using Ixritra.Controller;
using Ixritra.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Ixritra.Example
{
    /// <summary>
    /// Does the engine's part: builds the game's scene from its classes, runs the frames at 60 a
    /// second and turns typed commands into what a phone's screen gives the engine.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// A frame is a sixtieth of a second, so Run(3) gives 180 frames and Run(0.1f) gives 6.
        /// </summary>
        public const float FrameTime = 1 / 60f;
        public PuzzleController controller;
        public PuzzleUI ui;
        public PuzzleStructure structure;
        public AudioSource sound, music;
        public AudioClip[] clips;
        public Animator[] animators;
        public GameObject[] weather;
        public GameObject background, plainBackground;
        public Text label;
        /// <summary>
        /// Set by the Application.quitting handler that Build adds; once true, Run stops its loop
        /// and Main stops reading lines.
        /// </summary>
        public bool quit;

        // The scene's serialized fields, filled as the scene file would fill them.
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        public static Scene Build()
        {
            // Reset drops the objects, coroutines and pending destroys of any earlier Build, as
            // happens between tests, so only the objects created here get frames.
            Engine.Reset();
            Scene s = new Scene();
            new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
            s.structure = new GameObject("Structure").AddComponent<PuzzleStructure>();
            s.ui = new GameObject("UI").AddComponent<PuzzleUI>();
            s.label = new GameObject("Music Label").AddComponent<Text>();
            Set(s.label.gameObject.AddComponent<I18nText>(), "Key", "OPTION_MUSIC");
            s.animators = new[] { new GameObject("Sky").AddComponent<Animator>(), new GameObject("Sea").AddComponent<Animator>() };
            s.sound = new GameObject("Sound").AddComponent<AudioSource>();
            // Order matters: the controller gets indices 0, 1 and 2 as the solve, connect and
            // initialize sounds and the rest as beeps, and the tests compare sound.clip against
            // these indices.
            s.clips = new[] { "solve", "connect", "initialize", "beep1", "beep2" }.Select(n => new AudioClip(n)).ToArray();
            s.weather = new[] { new GameObject("Rain"), new GameObject("Snow"), new GameObject("Fog") };
            foreach (GameObject fx in s.weather) fx.SetActive(false);
            s.background = new GameObject("Background");
            Background clouds = new GameObject("Clouds").AddComponent<Background>();
            clouds.transform.SetParent(s.background.transform);
            clouds.transform.position = new Vector3(0, 5, 20);
            Set(clouds, "zLoop", 0);
            Set(clouds, "speed", 2f);
            s.plainBackground = new GameObject("Plain Background");
            GameObject connectionEffect = new GameObject("Connection Effect");
            connectionEffect.SetActive(false);

            // Each name passed to Set must match a controller field exactly; for a name GetField
            // can't find it returns null, and SetValue then throws a NullReferenceException.
            PuzzleController c = s.controller = new GameObject("Puzzle").AddComponent<PuzzleController>();
            Set(c, "puzzleUI", s.ui);
            Set(c, "structure", s.structure);
            Set(c, "animators", s.animators);
            Set(c, "soundSource", s.sound);
            Set(c, "sfxSolve", s.clips[0]);
            Set(c, "sfxConnect", s.clips[1]);
            Set(c, "sfxInitialize", s.clips[2]);
            Set(c, "sfxBeeps", s.clips.Skip(3).ToArray());
            Set(c, "backgroundFXTable", s.weather);
            Set(c, "levelColorTable", new[] { new Color(0.2f, 0.4f, 0.8f), new Color(0.8f, 0.4f, 0.2f), new Color(0.3f, 0.7f, 0.4f) });
            Set(c, "unsolvedPieceMaterial", new Material("Unsolved"));
            Set(c, "levelMaterialTable", new[] { new Material("Piece"), new Material("Fixed Piece") });
            Set(c, "levelSolvedMaterialTable", new[] { new Material("Solved Gold"), new Material("Solved Silver") });
            Set(c, "particleConnection", connectionEffect);
            Set(c, "backgroundRootObject", s.background);
            Set(c, "plainBackgroundRootObject", s.plainBackground);

            GameObject musicObject = new GameObject("Music");
            s.music = musicObject.AddComponent<AudioSource>();
            musicObject.AddComponent<Music>();

            c.OnPuzzleStarted += level => Console.WriteLine("Level " + level.index + " (" + c.levelManager.GetLevelMode() + ") started: " + level.message);
            c.OnPuzzleSolve += (time, moves) => Console.WriteLine("Solved in " + time + " s with " + moves + " moves");
            c.OnPuzzleUnload += level => Console.WriteLine("Level " + level + " unloaded");
            Application.quitting += () => s.quit = true;
            return s;
        }

        /// <summary>
        /// With params, Frame() runs a frame with no fingers; touches are cleared after the frame,
        /// so a Began touch is never seen twice.
        /// </summary>
        public void Frame(params Touch[] touches)
        {
            Input.touches = touches;
            Engine.RunFrame(FrameTime);
            Input.touches = new Touch[0];
        }

        public void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime) && !quit; i++) Frame();
        }

        /// <summary>
        /// position is at + delta, so a Moved touch reports where the finger ends and deltaPosition
        /// how far it went in that frame.
        /// </summary>
        static Touch Finger(Vector2 at, Vector2 delta, TouchPhase phase) => new Touch { position = at + delta, deltaPosition = delta, phase = phase };

        // One finger down at 'at', moved by 'move', then up.
        void Drag(Vector2 at, Vector2 move)
        {
            // For 'swipe 540 960 0 200': Began at (540, 960), one Moved frame at (540, 1160) with
            // delta (0, 200), then Ended at (540, 1160); a tap skips the Moved frame.
            Frame(Finger(at, Vector2.zero, TouchPhase.Began));
            if (move.magnitude > 0) Frame(Finger(at, move, TouchPhase.Moved));
            Frame(Finger(at + move, Vector2.zero, TouchPhase.Ended));
        }

        // Two fingers moving apart by 'spread' pixels while both move by 'move'.
        void Pinch(float spread, Vector2 move)
        {
            // Integer halves put the center at (540, 960) and the fingers at x 240 and 840. 'pinch
            // 100' moves them by -50 and +50, to 700 apart, and both also shift by move. No Ended
            // frame follows; the next frame just has no touches.
            Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2), half = new Vector2(300, 0), open = new Vector2(spread / 2, 0);
            Frame(Finger(center - half, Vector2.zero, TouchPhase.Began), Finger(center + half, Vector2.zero, TouchPhase.Began));
            Frame(Finger(center - half, move - open, TouchPhase.Moved), Finger(center + half, move + open, TouchPhase.Moved));
        }

        public void Execute(string command)
        {
            // F parses with the invariant culture, so '1.5' works under any system language; a
            // missing word gives 0, and a word that isn't a number makes float.Parse throw.
            string[] w = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float F(int i) => i < w.Length ? float.Parse(w[i], CultureInfo.InvariantCulture) : 0;
            // An empty line gives null and falls to the help text.
            switch (w.FirstOrDefault())
            {
                case "tap": Drag(new Vector2(F(1), F(2)), Vector2.zero); break;
                case "swipe": Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4))); break;
                case "pinch": Pinch(F(1), new Vector2(F(2), F(3))); break;
                // Only 'button piece' reaches RotatePiece with the axis word; any other second
                // word is treated as the structure, with the third word as the direction.
                case "button" when w[1] == "piece": ui.RotatePiece(w[2]); break;
                case "button": ui.RotateStructure(F(2)); break;
                case "wait": Run(F(1)); break;
                case "pieces": Console.Write(Pieces()); break;
                case "escape": Input.keys.Add(KeyCode.Escape); Frame(); Input.keys.Remove(KeyCode.Escape); break;
                default: Console.WriteLine("Commands: tap X Y, swipe X Y DX DY, pinch D [DX DY], button piece x|y|z, button structure 1|-1, wait S, pieces, escape"); break;
            }
            // Every command, help and printouts included, is followed by a second of frames, so
            // the turns and animations it starts finish before the next line.
            Run(1);
        }

        // The host's display: each piece with its screen point and how many of its connections meet.
        public string Pieces()
        {
            string text = "";
            // Lists only direct children of the structure, each with its rounded screen point and
            // how many of its connections have a non-null connected piece.
            foreach (Transform t in structure.transform)
            {
                Vector3 p = Camera.main.WorldToScreenPoint(t.position);
                PieceInfo piece = t.GetComponent<PieceInfo>();
                text += t.gameObject.name + " at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y) + ": " +
                    piece.GetConnectedPieces().Count(x => x != null) + " of " + piece.GetConnections().Length + " connections meet\n";
            }
            return text;
        }
    }

    static class Program
    {
        static void Main()
        {
            Scene scene = Scene.Build();
            scene.Run(3);
            string line;
            while (!scene.quit && (line = Console.ReadLine()) != null) scene.Execute(line);
            // Records and options are written out once, after input ends or the game quits.
            PlayerPrefs.Save();
        }
    }
}
