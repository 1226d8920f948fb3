/*
 * Runs the game window and the scene lifecycle. The constructor copies the window size into
 * Settings, starts the camera, sets the GL clear colour and blending, and initialises BASS audio
 * with the native window handle. OnLoad starts the Loader and loads each registered scene. OpenTK
 * then calls OnUpdateFrame and OnRenderFrame each frame, and these pass the same static scene list
 * through update and then through the background, 3D and 2D passes. The static Camera, Loader,
 * Console, MouseCoords and Loading fields are shared with the rest of the program.
 */
using System;
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using OpenTK.Graphics;
using System.Reflection;

using Un4seen.Bass;
using Bullet.sys;
using Vector2 = Bullet.sys.Vector2;
using Console = Bullet.sys.Console;

namespace Bullet
{
    public class OldGame: GameWindow
    {
        /// <summary>
        /// InitLoader hooks SwapBuffer into this loader, so it can present frames while loading
        /// runs.
        /// </summary>
        public static Loader Loader = new Loader();
        public static Vector2 MouseCoords;
        public static Camera Camera = new Camera();
        public static Scene CurrentScene;
        public static Vector2 MouseDirectionFromCenter;
        public static Console Console;
        /// <summary>
        /// Stays true until OnLoad has loaded every registered scene.
        /// </summary>
        public static bool Loading = true;

        /// <summary>
        /// Shared by every pass; null entries are skipped each time the list is walked.
        /// </summary>
        private static List<Scene> scenes = new List<Scene>();
        /// <summary>
        /// Holds the F12 state from the previous update, so fullscreen toggles on the press and not
        /// on each held frame.
        /// </summary>
        private bool fullScreenKeyHeld;
        /// <summary>
        /// The trailing arguments ask OpenTK for a 1.2 context with the debug and
        /// forward-compatible flags.
        /// </summary>
        public OldGame(int width, int height)
            : base(width, height, new GraphicsMode(), String.Empty, GameWindowFlags.Default, OpenTK.DisplayDevice.Default,
            1, 2, GraphicsContextFlags.Debug | GraphicsContextFlags.ForwardCompatible)
        {
            // The ortho size starts equal to the window size, so Orthographic maps one 2D unit to
            // one pixel; only this constructor sets it.
            Settings.Width = width;
            Settings.Height = height;
            Settings.OrthoWidth = width;
            Settings.OrthoHeight = height;
            Calc.Init();
            Camera.Init();

            WindowState = Settings.FullScreen ? OpenTK.WindowState.Fullscreen : OpenTK.WindowState.Normal;
            GL.ClearColor(0, 0.07f, 0.1f, 1);

            GL.Enable(EnableCap.Blend);
            // Sound Initalization
            var windowHandle = (IntPtr)WindowInfo.GetType().GetProperty("WindowHandle").GetValue(WindowInfo, null);
            // Bass.Net Initalization
            BassNet.Registration("registered.user@mail.example", "YOUR-BASSNET-REGISTRATION-KEY");
            // Device -1 is the default output at 44100 Hz; the handle comes from WindowInfo's
            // WindowHandle property, read by reflection.
            Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, windowHandle, null);
            Mouse.Move += new EventHandler<MouseMoveEventArgs>(Mouse_Move);
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            // Settings.WindowCenter is in screen coordinates, so it must be recomputed whenever
            // the window moves; OnResize does the same.
            Settings.WindowCenter = PointToScreen(new System.Drawing.Point(ClientRectangle.Width / 2, ClientRectangle.Height / 2));
        }

        private void Mouse_Move(object sender, MouseMoveEventArgs e)
        {
            // Offset of the mouse from the window centre: in an 800x600 window, a mouse at (500,
            // 200) gives (100, -100), so the rotation becomes (-100, 100, 0), with the vertical
            // offset first.
            Vector2 pos = new Vector2(e.X, e.Y) - new Vector2(Settings.Width / 2, Settings.Height / 2);
            Camera.Rotation = new Vector(pos.Y, pos.X, 0);

            MouseCoords = new Vector2(e.X, e.Y);

            // MouseDirectionFromCenter changes only while Camera.Auto is set, and is a unit vector
            // taken from the viewport centre, not the window centre.
            if (Camera.Auto)
            {
                MouseDirectionFromCenter = new Vector2(e.X, e.Y) - Settings.ViewportCenter;
                MouseDirectionFromCenter.Normalize();
            }
        }

        /// <summary>
        /// Source times alpha is added to what is already drawn, so overlapping draws brighten.
        /// </summary>
        public static void AdditiveBlending()
        {
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.One);
        }

        public static void TranslucencyBlending()
        {
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
        }

        public static void NegativeBlending()
        {
            GL.BlendFunc(BlendingFactorSrc.OneMinusSrcAlpha, BlendingFactorDest.SrcColor);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Title = "awesome";
            GL.FrontFace(FrontFaceDirection.Cw);
            GL.PolygonMode(MaterialFace.FrontAndBack, OpenTK.Graphics.OpenGL.PolygonMode.Fill);
            Console = new Console();
            // Translucency is the blend mode in effect until a scene picks another.
            TranslucencyBlending();

            // The loader must be running before scenes load, because it is what can swap buffers
            // during loading.
            InitLoader();

            // Scenes load in the order they were added; a scene added after this point is updated
            // and drawn but never loaded here.
            for (int i = 0; i < scenes.Count; i++)
                if (scenes[i] != null)
                    scenes[i].Load();
            // GL.End turns Debian's OpenTK error checking back on, and would report what loading
            // left behind.
            while (GL.GetError() != ErrorCode.NoError) { }

            Loading = false;
        }

        private void InitLoader()
        {
            // The viewport covers the whole client area before anything is drawn while loading.
            GL.Viewport(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height);
            Loader.SwapBuffer += SwapBuffer;
            Loader.Init();
        }


        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            GL.Viewport(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height);
            Settings.WindowCenter = PointToScreen(new System.Drawing.Point(ClientRectangle.Width / 2, ClientRectangle.Height / 2));
            // Runs the camera update again once the viewport is resized.
            Camera.Update();
            
        }

        /// <summary>
        /// Resets whichever matrix is current, then switches to the projection matrix. Top is 0 and
        /// bottom is OrthoHeight, so y grows downward like mouse coordinates. The matrix mode stays
        /// on Projection afterwards.
        /// </summary>
        public static void Orthographic()
        {
            GL.LoadIdentity();
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            GL.Ortho(0, Settings.OrthoWidth, Settings.OrthoHeight, 0, -1, 1);
        }

        protected override void OnUpdateFrame(FrameEventArgs e)
        {
            // Time is updated first, so any movement and scene update this frame sees the new
            // delta.
            Time.Update();
            if (Keyboard[OpenTK.Input.Key.Escape])
                Exit();
            if (Keyboard[OpenTK.Input.Key.W])
                Camera.MoveForward();
            if (Keyboard[OpenTK.Input.Key.S])
                Camera.MoveBackward();
            if (Keyboard[OpenTK.Input.Key.A])
                Camera.MoveLeft();
            if (Keyboard[OpenTK.Input.Key.D])
                Camera.MoveRight();
            // The right mouse button raises the camera and the left one lowers it.
            if (Mouse[OpenTK.Input.MouseButton.Right])
                Camera.MoveUp();
            if (Mouse[OpenTK.Input.MouseButton.Left])
                Camera.MoveDown();
            // Toggles once a press, not every frame the key is held.
            if (Keyboard[OpenTK.Input.Key.F12] && !fullScreenKeyHeld)
            {
                if (WindowState != OpenTK.WindowState.Fullscreen)
                {
                    WindowState = OpenTK.WindowState.Fullscreen;
                }
                else
                {
                    WindowState = OpenTK.WindowState.Normal;
                }
            }
            fullScreenKeyHeld = Keyboard[OpenTK.Input.Key.F12];
            // Scenes update after the camera has taken this frame's input.
            for (int i = 0; i < scenes.Count; i++)
                if (scenes[i] != null)
                    scenes[i].Update();

            base.OnUpdateFrame(e);
        }

        protected override void OnRenderFrame(FrameEventArgs e)
        {
            // Draw order: backgrounds without depth testing, then the camera and 3D scenes with
            // depth on and blending off, then the orthographic 2D overlay without depth testing and
            // with blending.
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            GL.Disable(EnableCap.DepthTest);
            for (int i = 0; i < scenes.Count; i++)
                if (scenes[i] != null)
                    scenes[i].DrawBackground();

            // The camera update sits between the background pass and the 3D pass, so backgrounds
            // are drawn before it applies.
            Camera.Update();
            GL.Enable(EnableCap.DepthTest);
           GL.Disable(EnableCap.Blend);
            for (int i = 0; i < scenes.Count; i++)
                if (scenes[i] != null)
                    scenes[i].Render();

            Orthographic();

            GL.Disable(EnableCap.DepthTest);
            GL.Enable(EnableCap.Blend);
            for (int i = 0; i < scenes.Count; i++)
                if (scenes[i] != null)
                    scenes[i].Draw();

           // All three passes are presented together in one swap.
           SwapBuffers();
            base.OnRenderFrame(e);
        }

        /// <summary>
        /// Matches the Loader's SwapBuffer event.
        /// </summary>
        private void SwapBuffer()
        {
            SwapBuffers();
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);

            // Scenes unload after the base window's unload.
            for (int i = 0; i < scenes.Count; i++)
                if (scenes[i] != null)
                    scenes[i].Unload();
        }

        /// <summary>
        /// To receive Load, a scene must be added before OnLoad runs.
        /// </summary>
        public static void AddScene(Scene scene)
        {
            scenes.Add(scene);
        }

        /// <summary>
        /// Never returns; it always throws a System.Exception that carries the message.
        /// </summary>
        public static void Exception(string message)
        {
            throw new Exception(message);
        }
    }
}
