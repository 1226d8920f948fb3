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
            GC.KeepAlive(keeper);
            Game.Run(new TestScene { OnLoad = load, Frame = frame }, 800, 600);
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
            Send("OnPreviewKeyDown", new PreviewKeyDownEventArgs(key));
        }

        /// <summary>
        /// The colour at (x, y), y counted from the top as in the orthographic pass.
        /// </summary>
        public static byte[] Pixel(int x, int y)
        {
            byte[] rgb = new byte[3];
            GL.ReadPixels(x, 600 - 1 - y, 1, 1, PixelFormat.Rgb, PixelType.UnsignedByte, rgb);
            return rgb;
        }

        class TestScene : Scene
        {
            public Action OnLoad;
            public Func<int, bool> Frame;

            public override void Load()
            {
                OnLoad();
                new Driver { Frame = Frame };
                base.Load();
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
