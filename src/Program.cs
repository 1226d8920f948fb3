using System;
using Bullet.gfx;
using Bullet.sys;
using Bullet.sys.Manipulators;
using Bullet.ui;

namespace Bullet
{
    static class Program
    {
        /// <summary>
        /// Runs the start's scene in an 800 x 600 ViewportForm, or with the argument "old" in
        /// OldGame's GameWindow.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            StartScene scene = new StartScene();
            if (args.Length > 0 && args[0] == "old")
            {
                // OldGame.OnLoad creates a Console, which registers with the current scene.
                Game.CurrentScene = scene;
                OldGame.AddScene(scene);
                using (OldGame game = new OldGame(800, 600))
                {
                    game.Context.ErrorChecking = false;
                    game.Run();
                }
            }
            else
                Game.Run(scene, 800, 600);
        }
    }

    /// <summary>
    /// The engine's own objects: the sky, a cylinder, the axis gizmo, a UI frame and a lit cube.
    /// </summary>
    public class StartScene : Scene
    {
        public override void Load()
        {
            new SkyCube(null);
            new Cylinder(null, 16, 0.5f, 1f) { Position = new Vector(-2, 0, 0) };
            new VectorEditor();
            new Frame { Width = 200, Height = 100, Position = new Vector(580, 20, 0) };
            new LitCube { Position = new Vector(2, 0.5f, 0) };

            OldGame.Console.Print("F9: vertex shader editor   F11: fragment shader editor");
            OldGame.Console.Print("F5: save the shaders and rebuild   F12: quit");
            OldGame.Console.Print("Drag a gizmo tip or the frame's title bar with the left button");
            base.Load();
        }
    }

    /// <summary>
    /// Draws Model.Cube() through a FragmentLighting shader, whose editors F9, F11 and F5 reach.
    /// </summary>
    public class LitCube : GameObject
    {
        public FragmentLighting Shader;
        Model cube;

        public override void Load()
        {
            Shader = new FragmentLighting();
            cube = Model.Cube();
            cube.shader = Shader;
            cube.textureID = Shader.texture.Id;
            base.Load();
        }

        /// <summary>
        /// The shader's Update leaves its program bound for BindTextures, and the cube's Draw
        /// unbinds it, so the fixed-function drawing of the other objects goes on unshaded.
        /// </summary>
        public override void Render()
        {
            Shader.Update();
            Shader.BindTextures();
            cube.Draw();
            base.Render();
        }
    }
}
