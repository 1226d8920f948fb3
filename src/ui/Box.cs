/*
 * Flat UI rectangle. Draw renders child objects first, then a Width by Height quad from the local
 * origin in Color with Alpha blending, then optionally a lighter outline just outside it. Both
 * constructors set the default colour (0.3, 0.4, 0.4) at full alpha; the parameterless one makes a
 * root object.
 */
using Bullet.sys;
using OpenTK.Graphics.OpenGL;

namespace Bullet.ui
{
    public class Box : GameObject
    {
        public int Width;
        public int Height;
        public Vector Color;
        public float Alpha;

        public string Name;

        public bool Border = true;

        public Box(GameObject parent)
            : base(parent)
        {
            Color = new Vector(0.3f, 0.4f, 0.4f);
            Alpha = 1.0f;
        }

        public Box() : base(null)
        {
            Color = new Vector(0.3f, 0.4f, 0.4f);
            Alpha = 1.0f;
        }

        public override void Draw()
        {
            base.Draw();

            int borderWidth = 3;
            // Blending is on only for the fill. The border is drawn opaque with Color3.
            GL.Enable(EnableCap.Blend);
            GL.Enable(EnableCap.DepthTest);
            GL.Begin(BeginMode.Quads);
            GL.Color4(Color.X, Color.Y, Color.Z, Alpha);
            GL.Vertex2(0, 0);
            GL.Vertex2(Width, 0);
            GL.Vertex2(Width, Height);
            GL.Vertex2(0, Height);
            GL.End();
            GL.Disable(EnableCap.Blend);
            if (Border)
            {
                GL.Begin(BeginMode.LineStrip);
                // Each channel is raised by 0.3, so the default colour gives a (0.6, 0.7, 0.7)
                // border.
                GL.Color3((Color + new Vector(0.3f, 0.3f, 0.3f)));
                // For Width 100 and Height 50, the strip runs through (-3,-4), (104,-4), (104,53)
                // and (-3,53), then back to the start to close the loop.
                GL.Vertex2(-borderWidth, -borderWidth - 1);
                GL.Vertex2(Width + borderWidth + 1, -borderWidth - 1);
                GL.Vertex2(Width + borderWidth + 1, Height + borderWidth);
                GL.Vertex2(-borderWidth, Height + borderWidth);
                GL.Vertex2(-borderWidth, -borderWidth - 1);
                GL.End();
            }
            // Leaves depth testing disabled after each box, whatever its earlier state.
            GL.Disable(EnableCap.DepthTest);
        }
    }
}
