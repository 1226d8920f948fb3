/*
 * Drives the engine through whole frames and checks callback order, camera projection, input
 * handling, timing, dragging of the gizmo and frames, and the OldGame window loop. Probe logs each
 * override it receives so that tests can compare call sequences. StateRecordingOldGame logs
 * window-state changes instead of applying them. Most tests use Harness.Run with a callback that
 * sends mouse or key events on chosen frames and returns true to stop, and an event sent in one
 * frame is read in the next. The OldGame test instead runs an OpenTK window loop and stops it with
 * Exit.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Bullet.sys;
using Bullet.sys.Manipulators;
using Bullet.ui;
using Xunit;

namespace Bullet.Tests
{
    /// <summary>
    /// Records the calls the scene makes to it.
    /// </summary>
    class Probe : GameObject
    {
        /// <summary>
        /// Names are logged in the order the calls arrive, and Count tallies one name.
        /// </summary>
        public List<string> Calls = new List<string>();
        public System.Action Drawn;

        public Probe(GameObject parent = null) : base(parent) { }

        public int Count(string call) { return Calls.FindAll(c => c == call).Count; }

        public override void Load() { Calls.Add("Load"); base.Load(); }
        public override void Update() { Calls.Add("Update"); base.Update(); }
        public override void DrawBackground() { Calls.Add("DrawBackground"); base.DrawBackground(); }
        public override void Render() { Calls.Add("Render"); base.Render(); }
        /// <summary>
        /// Drawn runs before base.Draw, so a test can inspect GL state or add objects mid-draw.
        /// </summary>
        public override void Draw() { Calls.Add("Draw"); Drawn?.Invoke(); base.Draw(); }
    }

    /// <summary>
    /// Records the window states OldGame asks for, and leaves the window as it is.
    /// </summary>
    class StateRecordingOldGame : OldGame
    {
        public List<OpenTK.WindowState> States = new List<OpenTK.WindowState>();

        public StateRecordingOldGame() : base(320, 240) { }

        /// <summary>
        /// The setter only appends, and the getter returns the last appended state, or Normal when
        /// there is none. Any toggle that reads WindowState therefore sees the recorded value while
        /// the real window never changes.
        /// </summary>
        public override OpenTK.WindowState WindowState
        {
            get { return States.Count == 0 ? OpenTK.WindowState.Normal : States[States.Count - 1]; }
            set { States.Add(value); }
        }
    }

    public class GameTests
    {
        [Fact]
        public void RunsTheStartSceneFrameByFrameUntilF12ClosesTheWindow()
        {
            var scene = new StartScene();
            Game.CurrentScene = scene;
            // The disabled probe is expected to load but never to update or draw.
            Probe root = new Probe(), disabled = new Probe { Enabled = false }, child = null;
            byte[,,] corner = null;
            int[] viewport = new int[4];
            bool blending = false;
            root.Drawn = () =>
            {
                blending = OpenTK.Graphics.OpenGL.GL.IsEnabled(OpenTK.Graphics.OpenGL.EnableCap.Blend);
                // On the first Draw a child is added to root mid-draw. On the second, the corner
                // pixels and viewport are read, and then F12 is sent, which ends the run.
                if (root.Count("Draw") == 1)
                    child = new Probe(root);
                if (root.Count("Draw") == 2)
                {
                    corner = Harness.Pixels(0, 540, 60, 60);
                    OpenTK.Graphics.OpenGL.GL.GetInteger(OpenTK.Graphics.OpenGL.GetPName.Viewport, viewport);
                    Harness.Send("OnKeyDown", new KeyEventArgs(Keys.F12));
                }
            };
            Harness.Run(scene);

            // After a single Load there are two frames, each calling Update, DrawBackground,
            // Render and Draw in that order.
            Assert.Equal(new[] { "Load", "Update", "DrawBackground", "Render", "Draw", "Update", "DrawBackground", "Render", "Draw" }, root.Calls);
            // The child came during a draw, which loads it lazily.
            Assert.Equal(new[] { "Draw", "Load", "Update", "DrawBackground", "Render", "Draw" }, child.Calls);
            Assert.Equal(new[] { "Load" }, disabled.Calls);
            // The viewport read during drawing has origin (0, 0) and the full 800 by 600 size.
            Assert.Equal(new[] { 0, 0, 800, 600 }, viewport);
            // The 2D pass blends again after the 3D pass turned blending off.
            Assert.True(blending);
            // The sky's noise fills the frame.
            Assert.Equal(3600, Harness.Count(corner, Harness.Drawn));
            // All 60 by 60 = 3600 corner pixels must count as drawn, and more than 100 must differ
            // in red by over 10 from the first, so a single colour fails.
            Assert.True(Harness.Count(corner, (r, g, b) => System.Math.Abs(r - corner[0, 0, 0]) > 10) > 100);
        }

        [Fact]
        public void CameraProjectsWhatIsAheadToTheCentreAndMovesTowardIt()
        {
            Vector centre = Vector.Zero, ahead = new Vector(-5, 0, 5);
            float before = 0, after = 0, unitX = 0, unitY = 0;
            Ray ray = null;
            Harness.Run(() => { }, n =>
            {
                Camera camera = Game.CurrentScene.Camera;
                // Unit sizes are measured before the rotation, as the projected lengths of UnitX
                // and UnitY from the projected origin.
                camera.Position = new Vector(0, 0, 5);
                Vector origin = Calc.Project(Vector.Zero, Matrix.Identity);
                unitX = (Calc.Project(Vector.UnitX, Matrix.Identity) - origin).Length;
                unitY = (Calc.Project(Vector.UnitY, Matrix.Identity) - origin).Length;
                // Turning 90 degrees about Y points the camera toward (-5, 0, 5), five units along
                // -X from its position, so that point must project to the centre (400, 300).
                camera.Rotation = new Vector(0, 90, 0);
                centre = Calc.Project(ahead, Matrix.Identity);
                // A ray cast back from the centre must start at the camera and head along -X.
                ray = Calc.ScreenToWorld(new Vector2(400, 300));
                before = (ahead - camera.Position).Length;
                // The distance to the point is taken before and after one forward step, and it
                // must shrink.
                camera.MoveForward();
                after = (ahead - camera.Position).Length;
                return true;
            });

            Assert.Equal(400, centre.X, 2);
            Assert.Equal(300, centre.Y, 2);
            Assert.True(after < before);
            // Width over height keeps a unit as wide as it is tall.
            Assert.True(unitX > 100);
            Assert.Equal(unitX, unitY, 1);
            Assert.Equal(new Vector(0, 0, 5), ray.Origin);
            Assert.Equal(-1, ray.Direction.X, 3);
        }

        [Fact]
        public void DraggingTheGizmosXTipMovesItAlongX()
        {
            VectorEditor gizmo = null;
            int x = 0, y = 0;
            Harness.Run(() => gizmo = new VectorEditor(), n =>
            {
                if (n == 0)
                {
                    // Frame 0 projects the X-axis tip through the gizmo's transform to screen
                    // pixels and hovers there. Frames 1 to 3 press, drag 40 pixels right and
                    // release, and frame 4 ends the run.
                    Vector tip = Calc.Project(Vector.UnitX, gizmo.Transform);
                    x = (int)tip.X;
                    y = (int)tip.Y;
                    Harness.Mouse("OnMouseMove", MouseButtons.None, x, y);
                }
                if (n == 1)
                    Harness.Mouse("OnMouseDown", MouseButtons.Left, x, y);
                if (n == 2)
                    Harness.Mouse("OnMouseMove", MouseButtons.Left, x + 40, y);
                if (n == 3)
                    Harness.Mouse("OnMouseUp", MouseButtons.Left, x + 40, y);
                return n == 4;
            });

            // The drag must move X only: X passes 0.2 while Y and Z stay exactly 0.
            Assert.True(gizmo.Position.X > 0.2f);
            Assert.Equal(0, gizmo.Position.Y);
            Assert.Equal(0, gizmo.Position.Z);
        }

        [Fact]
        public void DraggingTheTitleBarMovesTheFrame()
        {
            Frame frame = null;
            byte[,,] bar = null;
            // The frame starts at (100, 100), so the press at (150, 108) lands 8 pixels down in
            // its title bar.
            Harness.Run(() => frame = new Frame { Width = 200, Height = 100, Position = new Vector(100, 100, 0) }, n =>
            {
                if (n == 6)
                    bar = Harness.Pixels(130, 110, 200, 16);
                if (n == 1)
                    Harness.Mouse("OnMouseMove", MouseButtons.None, 150, 108);
                if (n == 2)
                    Harness.Mouse("OnMouseDown", MouseButtons.Left, 150, 108);
                // Moving 30 right and 10 down while held, then releasing, shifts the frame by (30,
                // 10) to (130, 110). Frame 6 samples the bar at that position.
                if (n == 3)
                    Harness.Mouse("OnMouseMove", MouseButtons.Left, 180, 118);
                if (n == 4)
                    Harness.Mouse("OnMouseUp", MouseButtons.Left, 180, 118);
                return n == 6;
            });

            Assert.Equal(new Vector(130, 110, 0), frame.Position);
            // The title's text stands on the red bar that moved with it.
            Assert.True(Harness.Count(bar, (r, g, b) => r > 200 && g < 50 && b < 50) > 1600);
            Assert.True(Harness.Count(bar, (r, g, b) => g > 100) > 30);
        }

        [Fact]
        public void ViewportFormFeedsInputForOneFrame()
        {
            var seen = new List<object[]>();
            Harness.Run(() => { }, n =>
            {
                if (n == 0)
                    Harness.Mouse("OnMouseMove", MouseButtons.None, 10, 20);
                if (n == 1)
                {
                    // Frame 1 moves from (10, 20) to (15, 22), a delta of (5, 2), then presses,
                    // scrolls 240 and types 'a', all of which frame 2 reads. The 240 of scroll is
                    // read back as a Wheel value of 2.
                    Harness.Mouse("OnMouseMove", MouseButtons.None, 15, 22);
                    Harness.Mouse("OnMouseDown", MouseButtons.Left, 15, 22);
                    Harness.Mouse("OnMouseWheel", MouseButtons.None, 15, 22, 240);
                    Harness.Send("OnKeyPress", new KeyPressEventArgs('a'));
                }
                if (n >= 2)
                    seen.Add(new object[] { Input.Position, Input.Delta, Input.GetOnce(MouseButtons.Left), Input.Get(MouseButtons.Left), Input.Text, Input.Wheel });
                // The Left arrow key is not the left button.
                if (n == 2)
                    Harness.Send("OnKeyUp", new KeyEventArgs(Keys.Left));
                if (n == 3)
                    Harness.Mouse("OnMouseUp", MouseButtons.Left, 15, 22);
                return n == 4;
            });

            Assert.Equal(new object[] { new Vector2(15, 22), new Vector2(5, 2), true, true, "a", 2 }, seen[0]);
            // In frame 3 the delta, text, wheel and one-frame press are reset, but the button is
            // still held despite the Left arrow key release.
            Assert.Equal(new object[] { new Vector2(15, 22), Vector2.Zero, false, true, "", 0 }, seen[1]);
            // In frame 4, after the mouse-up sent in frame 3, the button is no longer held.
            Assert.Equal(new object[] { new Vector2(15, 22), Vector2.Zero, false, false, "", 0 }, seen[2]);
        }

        [Fact]
        public void TimeCapsTheStepAddsItUpAndCountsFramesEachSecond()
        {
            float total = 0, capped = 0, added = 0;
            int frames = 0;
            Stopwatch clock = Stopwatch.StartNew();
            Harness.Run(() => { }, n =>
            {
                if (n == 1)
                {
                    total = Time.Total;
                    // Sleeping 50 ms makes the next step far longer than a sixtieth of a second,
                    // so frame 2's Delta shows the cap.
                    Thread.Sleep(50);
                }
                if (n == 2)
                {
                    capped = Time.Delta;
                    added = Time.Total - total;
                }
                frames = n + 1;
                // The run lasts past 2.2 seconds so that at least two whole seconds of frames are
                // counted. FPS must then lie between 10 and the number of frames run.
                return clock.ElapsedMilliseconds > 2200;
            });

            // Delta is capped at 1/60 s, and Total advances by that capped step rather than by the
            // real elapsed time.
            Assert.Equal(1 / 60f, capped, 4);
            Assert.Equal(capped, added, 4);
            Assert.InRange(Time.FPS, 10, frames);

            Time.StartWatch();
            Thread.Sleep(100);
            // The watch reports the 100 ms sleep in seconds, with room for scheduling delay.
            Assert.InRange(Time.StopWatch(), 0.09f, 0.5f);
        }

        [Fact]
        public void OldGameRunsTheSceneUntilItExits()
        {
            // Game.Run left its window's SwapBuffer and the orthographic size there.
            OldGame.Loader.SwapBuffer = null;
            Settings.OrthoWidth = Settings.OrthoHeight = 0;
            var scene = new StartScene();
            Game.CurrentScene = scene;
            var probe = new Probe();
            bool blending = false;
            int additiveSource = 0;
            probe.Drawn = () =>
            {
                blending = OpenTK.Graphics.OpenGL.GL.IsEnabled(OpenTK.Graphics.OpenGL.EnableCap.Blend);
                // This switches to additive blending to read its source factor, then restores
                // translucency blending for the rest of the draw.
                OldGame.AdditiveBlending();
                additiveSource = OpenTK.Graphics.OpenGL.GL.GetInteger(OpenTK.Graphics.OpenGL.GetPName.BlendSrc);
                OldGame.TranslucencyBlending();
            };
            OldGame.AddScene(scene);
            using (var game = new StateRecordingOldGame())
            {
                game.Context.ErrorChecking = false;
                game.UpdateFrame += (sender, e) =>
                {
                    // F12 goes down after the first frame and stays held.
                    if (probe.Count("Update") == 1)
                    {
                        // A KeyboardState with F12 down is built through its non-public
                        // SetKeyState, wrapped in key event arguments and passed to the window
                        // keyboard's non-public HandleKeyDown.
                        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                        object keys = new OpenTK.Input.KeyboardState();
                        typeof(OpenTK.Input.KeyboardState).GetMethod("SetKeyState", flags).Invoke(keys, new object[] { OpenTK.Input.Key.F12, true });
                        var press = new OpenTK.Input.KeyboardKeyEventArgs();
                        typeof(OpenTK.Input.KeyboardKeyEventArgs).GetProperty("Keyboard").SetValue(press, keys);
                        typeof(OpenTK.Input.KeyboardDevice).GetMethod("HandleKeyDown", flags).Invoke(game.Keyboard, new object[] { game, press });
                    }
                    // Exit is requested once the probe has rendered three times, and Run then
                    // returns.
                    if (probe.Count("Render") >= 3)
                        game.Exit();
                };
                game.Run();

                // Holding F12 toggles full screen once.
                Assert.Equal(new[] { OpenTK.WindowState.Normal, OpenTK.WindowState.Fullscreen }, game.States.ToArray());
            }

            // The probe loads once over the whole run and is updated and drawn on every frame
            // before the exit.
            Assert.Equal(1, probe.Count("Load"));
            Assert.True(probe.Count("Update") >= 3);
            Assert.True(probe.Count("Draw") >= 3);
            Assert.NotNull(OldGame.Console);
            // The 2D pass blends, and additive blending weighs the source by its alpha.
            Assert.True(blending);
            Assert.Equal((int)OpenTK.Graphics.OpenGL.BlendingFactorSrc.SrcAlpha, additiveSource);
        }
    }
}
