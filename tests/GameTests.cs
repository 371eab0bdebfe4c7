/*
 * Tests the game end to end through the example's Scene. Each test builds a fresh scene, drives it
 * with typed commands or direct calls, and checks the transforms, materials, sounds, records and
 * logs the engine keeps. Start clears PlayerPrefs, records each started level in a shared field
 * and runs three seconds so level one is up; other levels load through ChangeLevel and six more
 * seconds. The frame loop, Options, Social and PlayerPrefs are static, so the tests run one at a
 * time and clear that state where they need it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Ixritra;
using Ixritra.Controller;
using Ixritra.Example;
using UnityEngine;
using Xunit;

// The tests share the engine's frame loop, Options and PlayerPrefs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixritra.Tests
{
    public class GameTests
    {
        /// <summary>
        /// These are compared through Vector3 ==, which allows 1e-5, so turned axes match them
        /// despite rounding.
        /// </summary>
        static readonly Vector3 Right = new Vector3(1, 0, 0), Up = Vector3.up;
        /// <summary>
        /// The level last announced by OnPuzzleStarted, written by the handler Start adds.
        /// </summary>
        LevelInfo started;

        // A first run of the example's scene, then the level asked for.
        Scene Start(int level = 1, LevelMode mode = LevelMode.HANDMADE)
        {
            PlayerPrefs.DeleteAll();
            Scene s = Scene.Build();
            s.controller.OnPuzzleStarted += l => started = l;
            s.Run(3);
            if (level != 1 || mode != LevelMode.HANDMADE) { s.controller.ChangeLevel(level, mode); s.Run(6); }
            return s;
        }

        static Transform Piece(Scene s, float x, float y) => s.structure.GetPiece(new Vector3(x, y, 0)).transform;

        /// <summary>
        /// With the camera unturned at (0, 0, -6) and fieldOfView 60, a piece at the origin gives
        /// '540 960' and one at (0, 1, 0) gives '540 1237'.
        /// </summary>
        static string At(Transform t)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(t.position);
            return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
        }

        /// <summary>
        /// Console.Out is restored in finally even if the action throws; the stub's Debug.Log
        /// writes to the console, so game messages are captured too.
        /// </summary>
        static string Log(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try { action(); } finally { Console.SetOut(console); }
            return log.ToString();
        }

        /// <summary>
        /// Two z button presses, each a quarter turn of the focused piece, solve level 3 as it
        /// loads; each Execute also runs a second so the turn completes.
        /// </summary>
        static void SolveLevel3(Scene s)
        {
            s.controller.ChangeLevel(3, LevelMode.HANDMADE);
            s.Run(3);
            s.Execute("button piece z");
            s.Execute("button piece z");
            Assert.True(s.controller.isSolved());
        }

        [Fact]
        public void StartOpensLevelOneThenTheStoredLevelAndMode()
        {
            Scene s = Start();
            Assert.Equal(1, started.index);
            Assert.StartsWith("Swipe a piece to turn it.\nConnect", started.message);
            Assert.All(s.structure.transform.Cast<Transform>(), t => Assert.Equal(0, t.position.z));
            // Build put the camera at z -10, so -6 shows the level moved it; the color is the
            // first levelColorTable entry.
            Assert.True(Camera.main.transform.position == new Vector3(0, 0, -6));
            Assert.Equal(new Color(0.2f, 0.4f, 0.8f), Camera.main.backgroundColor);
            Assert.Equal(LayerMask.NameToLayer("Focused"), Piece(s, 0, 0).gameObject.layer);

            // A new Build doesn't clear PlayerPrefs, so the level and mode stored by ChangeLevel
            // carry over into the next start.
            s.controller.ChangeLevel(4, LevelMode.INFINITY);
            s = Scene.Build();
            s.controller.OnPuzzleStarted += l => started = l;
            s.Run(6);
            Assert.Equal(4, started.index);
            Assert.Equal(LevelMode.INFINITY, s.controller.levelManager.GetLevelMode());
        }

        [Fact]
        public void VerticalSwipeTurnsThePieceAboutXWithABeepAndConnects()
        {
            Scene s = Start(2);
            Transform top = Piece(s, 0, 1), bar = Piece(s, 0, 0);
            // Swipes 200 pixels up from the top piece: its local right axis must end up pointing
            // up, and a beep, index 3 onward, must be the last clip.
            s.Execute("swipe " + At(top) + " 0 200");
            Assert.True(top.localRotation * Right == Up);
            Assert.Contains(s.sound.clip, s.clips.Skip(3));
            s.Execute("swipe " + At(bar) + " 0 200");
            // Turning the bar joins it to the piece below, and the connect clip, index 1, plays
            // last.
            Assert.True(bar.GetComponent<PieceInfo>().GetConnectedPieces().Contains(Piece(s, 0, -1).GetComponent<PieceInfo>()));
            Assert.Same(s.clips[1], s.sound.clip);
        }

        [Fact]
        public void TapFocusesAPieceAndTheButtonsTurnIt()
        {
            Scene s = Start(3);
            Transform curve = Piece(s, 0, 0), top = Piece(s, 0, 1);
            s.Execute("tap " + At(top));
            // The tapped piece takes the Focused layer, and the previously focused one goes back
            // to layer 0.
            Assert.Equal(LayerMask.NameToLayer("Focused"), top.gameObject.layer);
            Assert.Equal(0, curve.gameObject.layer);
            s.Execute("tap " + At(curve));
            s.Execute("button piece z");
            Assert.True(curve.localRotation * Right == new Vector3(0, -1, 0));
        }

        [Fact]
        public void ButtonsSwapXAndZWhileTheStructureStandsAQuarterTurned()
        {
            Scene s = Start(3);
            s.Execute("button structure 1");
            Transform curve = Piece(s, 0, 0);
            // Taken after the structure's quarter turn and before the press: x must now act as a
            // 90-degree turn about the structure's forward axis.
            Quaternion expected = Quaternion.AngleAxis(90, s.structure.transform.forward) * curve.rotation;
            s.Execute("button piece x");
            Assert.True(curve.rotation * Right == expected * Right && curve.rotation * Up == expected * Up);
        }

        [Fact]
        public void StructureTurnsAQuarterAndTakesNoInputMeanwhile()
        {
            Scene s = Start(3);
            Transform curve = Piece(s, 0, 0);
            Vector3 before = curve.localRotation * Right;
            // No frames run between these calls, so the piece request arrives mid-turn; a second
            // later the structure's right is -z and the piece is unchanged.
            s.ui.RotateStructure(1);
            s.ui.RotatePiece("z");
            s.Run(1);
            Assert.True(s.structure.transform.rotation * Right == new Vector3(0, 0, -1));
            Assert.True(curve.localRotation * Right == before);
        }

        [Fact]
        public void PinchZoomsWithinLimitsAndTwoFingersPanWeightedByZoom()
        {
            Scene s = Start();
            // A 100-pixel spread narrows the view from 60 to 55. Moving both fingers by (-40, -40)
            // shifts the camera to (1, 1, -6). A wide closing pinch ends at 90 and recenters the
            // camera.
            s.Execute("pinch 100");
            Assert.Equal(55, Camera.main.fieldOfView);
            s.Execute("pinch 0 -40 -40");
            Assert.True(Camera.main.transform.position == new Vector3(1, 1, -6));
            s.Execute("pinch -500");
            Assert.Equal(90, Camera.main.fieldOfView);
            Assert.True(Camera.main.transform.position == new Vector3(0, 0, -6));
        }

        [Fact]
        public void ClosingTheLastConnectionSolvesThePuzzle()
        {
            Scene s = Start();
            int[] solvedWith = null;
            s.controller.OnPuzzleSolve += (time, moves) => solvedWith = new[] { time, moves };
            Transform piece = Piece(s, 0, 0);
            // Right, left, left: the third swipe closes the last connection, so three moves are
            // reported and the captured log has the solve message.
            string log = Log(() => { foreach (string dx in new[] { "200", "-200", "-200" }) s.Execute("swipe " + At(piece) + " " + dx + " 0"); });
            Assert.Contains("Puzzle Solved", log);
            Assert.True(piece.localRotation * Right == new Vector3(-1, 0, 0));
            Assert.Equal(3, solvedWith[1]);
            LevelManager records = s.controller.levelManager;
            Assert.Equal(new[] { records.GetCompletitionTime(1, LevelMode.HANDMADE), 3 }, new[] { solvedWith[0], records.GetCompletitionMoves(1, LevelMode.HANDMADE) });
            // Solved state: every renderer takes the first solved material, the animators get
            // 'solved', the camera recenters and the structure stays turned.
            Assert.All(s.structure.GetComponentsInChildren<Renderer>(), r => Assert.Equal("Solved Gold", r.material.name));
            Assert.All(s.animators, a => Assert.True(a.GetBool("solved")));
            Assert.True(Camera.main.transform.position == new Vector3(0, 0, -6));
            Assert.Equal(Color.white, Camera.main.backgroundColor);
            Assert.False(s.structure.transform.rotation * Right == Right);
        }

        [Fact]
        public void ATapFourSecondsAfterSolvingAdvances()
        {
            Scene s = Start();
            s.Execute("swipe " + At(Piece(s, 0, 0)) + " -200 0");
            // Each Execute ends with a second of frames, so this tap comes about a second after
            // the solve and changes nothing. After 'wait 3', four more seconds have passed, and
            // the next tap starts level 2.
            s.Execute("tap 540 960");
            Assert.Equal(1, s.controller.levelManager.currentLevel.index);
            s.Execute("wait 3");
            s.Execute("tap 540 960");
            s.Run(3);
            Assert.Equal(2, started.index);

            // Level 3 is the last handmade level, since level 1 counts as 33.3% in the social
            // test, so advancing past it opens infinity level 1.
            SolveLevel3(s);
            s.Execute("wait 4");
            s.Execute("tap 540 960");
            s.Run(6);
            Assert.Equal(1, started.index);
            Assert.Equal(LevelMode.INFINITY, s.controller.levelManager.GetLevelMode());

            SolveLevel3(s);
            // The advance follows the mode set before the tap, opening level 4 in INFINITY.
            s.controller.levelManager.SetLevelMode(LevelMode.INFINITY);
            s.Execute("wait 4");
            s.Execute("tap 540 960");
            s.Run(6);
            Assert.Equal(4, started.index);
        }

        [Fact]
        public void InfinityLevelsRepeatStayInsideTheGridAndFixOnlyEnclosedPieces()
        {
            Scene s = Start(7, LevelMode.INFINITY);
            // Uses the turn of (1, 2, 3), whose three parts differ, so any difference in rotation
            // shows; Vector3 prints two decimals.
            string Layout() => string.Join(";", s.structure.transform.Cast<Transform>().Select(t => t.localPosition + "" + t.localRotation * new Vector3(1, 2, 3)));
            string first = Layout();
            s.controller.ChangeLevel(7, LevelMode.INFINITY);
            s.Run(6);
            Assert.Equal(first, Layout());
            Transform[] pieces = s.structure.transform.Cast<Transform>().ToArray();

            Vector3[] at = pieces.Select(t => t.localPosition).ToArray();
            Assert.All(at, p => Assert.True(Math.Abs(p.x) < 1.6f && Math.Abs(p.y) < 1.6f && Math.Abs(p.z) < 1.1f));
            // The layout is centered in x, so the smallest and largest x add to 0.
            Assert.Equal(0, at.Min(p => p.x) + at.Max(p => p.x), 3);
            // Pieces from x -1 to 1 are 2 wide, giving camera z -4 - 2 = -6.
            Assert.Equal(-4 - (at.Max(p => p.x) - at.Min(p => p.x)), s.controller.levelManager.currentLevel.cameraPosition.z, 3);
            bool Same(float a, float b) => Math.Abs(a - b) < 0.1f;
            // True when the row holds a piece more than half a unit below p and another more than
            // half a unit above it along the given axis.
            bool Row(Vector3 p, Func<Vector3, bool> sameRow, Func<Vector3, float> along) =>
                at.Any(q => sameRow(q) && along(q) < along(p) - 0.5f) && at.Any(q => sameRow(q) && along(q) > along(p) + 0.5f);
            foreach (Transform t in pieces)
            {
                Vector3 p = t.localPosition;
                // A piece is enclosed when it has neighbours on both sides in x within its y and z
                // row and on both sides in z within its x and y row; only those pieces get the
                // 'Fixed Piece' material.
                bool enclosed = Row(p, q => Same(q.y, p.y) && Same(q.z, p.z), q => q.x) && Row(p, q => Same(q.x, p.x) && Same(q.y, p.y), q => q.z);
                Assert.Equal(enclosed ? "Fixed Piece" : "Piece", t.GetComponent<Renderer>().material.name);
            }
        }

        [Fact]
        public void RecordsKeepTheBestPerLevelAndModeAndAFirstRunRaisesTheHighestLevel()
        {
            PlayerPrefs.DeleteAll();
            // A stored time for level 5 alone makes GetMaxLevel report 5.
            PlayerPrefs.SetInt("5.COMPLETITION_TIME", 40);
            LevelManager m = new LevelManager();
            Assert.Equal(5, m.GetMaxLevel(LevelMode.HANDMADE));
            m.SetCompletitionTime(5, 50);
            // The slower 50 leaves 40 in place; the faster 30 then replaces it, and for moves 9
            // stays ahead of 12.
            Assert.Equal(40, m.GetCompletitionTime(5));
            m.SetCompletitionTime(5, 30);
            m.SetCompletitionMoves(2, 9);
            m.SetCompletitionMoves(2, 12);
            Assert.Equal(new[] { 30, 9 }, new[] { m.GetCompletitionTime(5), m.GetCompletitionMoves(2) });

            m.SetLevelMode(LevelMode.INFINITY);
            // After the mode switch, times and the level index go to INFINITY, while the HANDMADE
            // records stay 30 and 1.
            m.SetCompletitionTime(5, 70);
            m.SetLevelIndex(8);
            Assert.Equal(new[] { 70, 30, 8, 1 }, new[] { m.GetCompletitionTime(5, LevelMode.INFINITY), m.GetCompletitionTime(5, LevelMode.HANDMADE),
                m.GetLevelIndex(LevelMode.INFINITY), m.GetLevelIndex(LevelMode.HANDMADE) });
        }

        [Fact]
        public void ChangeLevelJumpsToTheLevelAndModeRecordsFollow()
        {
            Scene s = Start(3);
            LevelManager m = s.controller.levelManager;
            Assert.Equal(3, started.index);
            // Level 3 has three pieces; reaching it raises the handmade maximum to 3, while
            // infinity stays at 1.
            Assert.Equal(3, s.structure.transform.childCount);
            Assert.Equal(new[] { 3, 3, 1 }, new[] { m.GetLevelIndex(LevelMode.HANDMADE), m.GetMaxLevel(LevelMode.HANDMADE), m.GetMaxLevel(LevelMode.INFINITY) });
        }

        [Fact]
        public void OptionsAreStoredAndAppliedAtOnce()
        {
            Scene s = Start();
            Options o = Options.Get();
            Assert.True(s.weather[0].activeSelf && s.music.enabled && s.plainBackground.activeSelf);
            o.SetMusicEnabled(false);
            o.SetWeatherEnabled(false);
            o.SetBackgroundEnabled(true);
            o.SetSocialEnabled(false);
            Assert.False(o.IsMusicEnabled() || o.IsWeatherEnabled() || o.IsSocialEnabled() || !o.IsBackgroundEnabled());
            // The setters change the scene at once, with no frames run.
            Assert.False(s.music.enabled || s.weather[0].activeSelf || s.plainBackground.activeSelf);
            Assert.True(s.background.activeSelf);

            // A destroyed music object leaves no handler behind to throw on the next toggle.
            UnityEngine.Object.Destroy(s.music.gameObject);
            // Destroys are carried out at the end of a frame, with OnDestroy, so frames must pass
            // before the next toggle.
            s.Run(0.1f);
            o.SetMusicEnabled(true);
            Assert.True(o.IsMusicEnabled());
        }

        [Fact]
        public void SocialReportsProgressAndInfinityLevelsOnlyWhileSignedIn()
        {
            Social.reports.Clear();
            Scene s = Start();
            // The same progress line can be reported more than once, so only distinct entries are
            // compared.
            Assert.Equal(new[] { "progress HANDMADE_LEVELS 33.3%" }, Social.reports.Distinct());
            s.controller.ChangeLevel(2, LevelMode.INFINITY);
            // In infinity mode the level index is reported as the score.
            Assert.Equal("score INFINITY_LEVEL 2", Social.reports.Last());

            Options.Get().SetSocialEnabled(false);
            Social.reports.Clear();
            s.controller.ChangeLevel(3, LevelMode.INFINITY);
            Assert.Empty(Social.reports);
            Options.Get().SetSocialEnabled(true);
            Assert.NotEmpty(Social.reports);
        }

        [Fact]
        public void StringsAndMessagesFollowTheSystemLanguageWithEnglishAsFallback()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("pt-BR");
                I18n.LoadSystemLanguage();
                Assert.Equal("Nível 7", I18n.Get("LEVEL", 7));
                Scene s = Start();
                Assert.Equal("Música", s.label.text);
                Assert.StartsWith("Deslize", started.message);

                CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
                // English is used for Japanese, both for I18n.Get and for the level message that
                // ChangeLevel loads.
                I18n.LoadSystemLanguage();
                Assert.Equal("Music", I18n.Get("OPTION_MUSIC"));
                s.controller.ChangeLevel(1, LevelMode.HANDMADE);
                Assert.StartsWith("Swipe", s.controller.levelManager.currentLevel.message);
                // A missing key comes back as the key itself, and a console line naming it is
                // written.
                Assert.Contains("NO_KEY", Log(() => Assert.Equal("NO_KEY", I18n.Get("NO_KEY"))));
            }
            finally
            {
                // Later tests share I18n, so the culture is restored and the strings are reloaded.
                CultureInfo.CurrentUICulture = culture;
                I18n.LoadSystemLanguage();
            }
        }

        [Fact]
        public void QuoteIsOneOfTheQuoteLines()
        {
            // Every one of twenty draws must equal a whole line of the quotes file.
            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "quotes.txt"));
            LevelManager m = new LevelManager();
            for (int i = 0; i < 20; i++) Assert.Contains(m.Quote(), lines);
        }

        [Fact]
        public void BackgroundScrollsAndLoops()
        {
            Scene s = Start();
            Options.Get().SetBackgroundEnabled(true);
            Transform clouds = s.background.transform.GetChild(0);
            s.Run(1);
            // One second at speed 2 takes the clouds from z 20 to 18; after 10.5 seconds they
            // would reach -1 without looping, so this range shows they wrapped.
            Assert.Equal(18, clouds.position.z, 2);
            s.Run(9.5f);
            Assert.InRange(clouds.position.z, 18.5f, 20);
        }

        [Fact]
        public void BackgroundAnimationTurnsOffAndOn()
        {
            Scene s = Start();
            s.controller.SetBackgroundAnimationEnabled(false);
            Assert.All(s.animators, a => Assert.False(a.enabled));
            s.controller.SetBackgroundAnimationEnabled(true);
            Assert.All(s.animators, a => Assert.True(a.enabled));
        }

        [Fact]
        public void HaltedTakesNoInputAndEscapeQuits()
        {
            Scene s = Start();
            // With halted set, the swipe leaves the piece as it was, but escape still reaches the
            // quit handler Build added.
            s.controller.halted = true;
            Transform piece = Piece(s, 0, 0);
            Vector3 before = piece.localRotation * Right;
            s.Execute("swipe " + At(piece) + " -200 0");
            Assert.True(piece.localRotation * Right == before);
            s.Execute("escape");
            Assert.True(s.quit);
        }

        [Fact]
        public void PiecesConnectOnlyWhenBothSidesFaceEachOther()
        {
            PuzzleStructure structure = new GameObject("Structure").AddComponent<PuzzleStructure>();
            PieceInfo Add(float x, float yaw)
            {
                // Each piece is a copy of the PieceO resource, placed under the structure at (x,
                // 0, 0) and turned about y.
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Pieces/PieceO"));
                go.transform.SetParent(structure.transform);
                go.transform.localPosition = new Vector3(x, 0, 0);
                go.transform.localRotation = Quaternion.Euler(new Vector3(0, yaw, 0));
                return go.GetComponent<PieceInfo>();
            }
            PieceInfo a = Add(0, 0), b = Add(1, 0);
            // Connections are checked only after IndexPieces has run over the placed pieces.
            structure.IndexPieces();
            // a at x 0 and b at x 1, both unturned, don't meet. Turning b 180 degrees makes the
            // faces meet and the structure fully connected, and turning a 90 degrees breaks it
            // again.
            Assert.False(a.isConnected(0));
            b.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            Assert.True(a.isConnected(0) && structure.FullyConnected());
            a.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
            Assert.False(b.isConnected(0) || structure.FullyConnected());
        }
    }
}
