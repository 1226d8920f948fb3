using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using Bullet.sys;
using Console = Bullet.sys.Console;

namespace Bullet
{
    /// <summary>
    /// Runs a scene in a ViewportForm, one frame after another, until Shutdown.
    /// </summary>
    public static class Game
    {
        public static Scene CurrentScene;

        private static bool running;

        /// <summary>
        /// Opens the window, loads the scene and runs its frames; returns after Shutdown, with
        /// the scene unloaded.
        /// </summary>
        public static void Run(Scene scene, int width, int height)
        {
            Settings.Width = Settings.OrthoWidth = width;
            Settings.Height = Settings.OrthoHeight = height;
            Calc.Init();
            Time.Init();

            ViewportForm form = new ViewportForm(width, height);
            form.Show();
            // The OpenTK build this code was written for never checked GL errors; Debian's
            // throws on every one, and loading sets uniforms with no program bound.
            GraphicsContext.CurrentContext.ErrorChecking = false;
            GL.ClearColor(0, 0.07f, 0.1f, 1);
            GL.Enable(EnableCap.Blend);
            OldGame.TranslucencyBlending();

            CurrentScene = scene;
            scene.Camera.Init();
            OldGame.Console = new Console();
            OldGame.Loader.SwapBuffer = form.SwapBuffer;
            OldGame.Loader.Init();
            scene.Load();
            // GL.End turns the checking back on, and would report what loading left behind.
            while (GL.GetError() != ErrorCode.NoError) { }

            running = true;
            while (running)
            {
                Input.UpdatePreEvent();
                Application.DoEvents();
                // Closing the form shuts down, and its context is gone.
                if (!running)
                    break;
                Input.UpdatePostEvent();
                OldGame.MouseCoords = Input.Position;
                Time.Update();
                scene.Update();

                GL.Disable(EnableCap.DepthTest);
                scene.DrawBackground();
                scene.Camera.Update();
                GL.Enable(EnableCap.DepthTest);
                GL.Disable(EnableCap.Blend);
                scene.Render();
                OldGame.Orthographic();
                GL.Disable(EnableCap.DepthTest);
                GL.Enable(EnableCap.Blend);
                scene.Draw();
                form.SwapBuffer();
            }
            scene.Unload();
        }

        /// <summary>
        /// Ends the frame loop; closing the ViewportForm calls it.
        /// </summary>
        public static void Shutdown()
        {
            running = false;
        }
    }
}
