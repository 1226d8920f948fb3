using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;

namespace Bullet.Tests
{
    /// <summary>
    /// Runs Game with a scene of the test's making, and feeds input the way ViewportForm's
    /// GLControl receives it: as events handled in the next frame's Application.DoEvents.
    /// </summary>
    static class Harness
    {
        /// <summary>
        /// Every GL context shares its objects with the first one, and the caches of textures and
        /// shaders outlive a test's window, so the first window stays open.
        /// </summary>
        static readonly ViewportForm keeper = Open();

        static ViewportForm Open()
        {
            var form = new ViewportForm(8, 8);
            form.Show();
            return form;
        }

        /// <summary>
        /// load runs in the scene's Load, before the scene loads its objects; frame(n) runs in
        /// frame n's Draw pass, after everything else is drawn, until it answers true.
        /// </summary>
        public static void Run(Action load, Func<int, bool> frame)
        {
            Run(new TestScene { OnLoad = load, Frame = frame });
        }

        public static void Run(Scene scene)
        {
            GC.KeepAlive(keeper);
            Game.Run(scene, 800, 600);
        }

        /// <summary>
        /// Raises a GLControl event (OnMouseMove, OnKeyPress, ...) on the running window.
        /// </summary>
        public static void Send(string handler, EventArgs e)
        {
            Control gl = Application.OpenForms.OfType<ViewportForm>().Last().Controls[0];
            MethodInfo raise = typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null);
            gl.BeginInvoke((Action)(() => raise.Invoke(gl, new object[] { e })));
        }

        public static void Mouse(string handler, MouseButtons button, int x, int y, int delta = 0)
        {
            Send(handler, new MouseEventArgs(button, 1, x, y, delta));
        }

        public static void Key(Keys key)
        {
            Send("OnKeyDown", new KeyEventArgs(key));
        }

        /// <summary>
        /// The colours of a w x h block at (x, y), y counted from the top as in the orthographic
        /// pass: [row, column, channel], rows from the top.
        /// </summary>
        public static byte[,,] Pixels(int x, int y, int w, int h)
        {
            byte[] rgb = new byte[w * h * 3];
            GL.PixelStore(PixelStoreParameter.PackAlignment, 1);
            GL.ReadPixels(x, 600 - y - h, w, h, PixelFormat.Rgb, PixelType.UnsignedByte, rgb);
            var block = new byte[h, w, 3];
            for (int row = 0; row < h; row++)
                for (int i = 0; i < w * 3; i++)
                    block[h - 1 - row, i / 3, i % 3] = rgb[(row * w * 3) + i];
            return block;
        }

        /// <summary>
        /// How many pixels of the block match.
        /// </summary>
        public static int Count(byte[,,] block, Func<byte, byte, byte, bool> match)
        {
            int n = 0;
            for (int row = 0; row < block.GetLength(0); row++)
                for (int col = 0; col < block.GetLength(1); col++)
                    if (match(block[row, col, 0], block[row, col, 1], block[row, col, 2]))
                        n++;
            return n;
        }

        public static void Near(Bullet.sys.Vector expected, Bullet.sys.Vector actual)
        {
            Xunit.Assert.True(Bullet.sys.Calc.LessDistance(expected, actual, 0.001f),
                string.Format("({0}, {1}, {2}) != ({3}, {4}, {5})", expected.X, expected.Y, expected.Z, actual.X, actual.Y, actual.Z));
        }

        /// <summary>
        /// Differs from the clear colour (0, 18, 25).
        /// </summary>
        public static bool Drawn(byte r, byte g, byte b)
        {
            return r > 8 || Math.Abs(g - 18) > 8 || Math.Abs(b - 25) > 8;
        }

        class TestScene : Scene
        {
            public Action OnLoad;
            public Func<int, bool> Frame;

            public override void Load()
            {
                OnLoad();
                base.Load();
                new Driver { Frame = Frame };
            }
        }

        class Driver : GameObject
        {
            public Func<int, bool> Frame;
            int n;

            public override void Draw()
            {
                if (Frame(n++))
                    Game.Shutdown();
            }
        }
    }
}
