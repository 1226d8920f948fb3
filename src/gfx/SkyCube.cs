/*
 * Skybox object. Load builds six 256x256 grayscale Perlin noise textures, one for each face of a
 * unit noise cube, and Render draws a textured cube centred on the camera. Render runs with depth
 * testing off, so the cube writes no depth and anything drawn after it appears in front. Update,
 * Draw and Unload are empty, and Render does not call the base, so this object's children are
 * neither updated nor rendered, and Enabled is not checked here.
 */
using OpenTK.Graphics.OpenGL;
using Bullet.sys;
using System.Drawing;

namespace Bullet.gfx
{
    public class SkyCube : GameObject
    {
        /// <summary>
        /// GL texture ids, filled in by Load and bound by Render.
        /// </summary>
        int front, back, left, right, bottom, top;
        Texture texture;

        Vector[] verts = new Vector[8];

        public SkyCube(GameObject parent)
            : base(parent)
        {
        }

        public override void Load()
        {
            texture = Texture.Load("testbild.png");

            // Indices 0 to 3 are the corners at z = +0.5 and 4 to 7 the matching corners at z =
            // -0.5. Render builds its faces from this order.
            verts[0] = new Vector(-0.5f, 0.5f, 0.5f);
            verts[1] = new Vector(0.5f, 0.5f, 0.5f);
            verts[2] = new Vector(0.5f, -0.5f, 0.5f);
            verts[3] = new Vector(-0.5f, -0.5f, 0.5f);
            verts[4] = new Vector(-0.5f, 0.5f, -0.5f);
            verts[5] = new Vector(0.5f, 0.5f, -0.5f);
            verts[6] = new Vector(0.5f, -0.5f, -0.5f);
            verts[7] = new Vector(-0.5f, -0.5f, -0.5f);
            verts = Calc.MergeVectors(verts, Vector.One * 2);
            // Each 256x256 pass samples one face of the unit noise cube: z=1, x=0, y=1, x=1, z=0,
            // then y=0, and is uploaded as the front, right, top, left, back and bottom face
            // before the next pass reuses the bitmap. Dividing by s-1 makes the edge pixels land
            // exactly on 0 and 1, so adjacent faces share border samples.
            int s = 256;
            Bitmap image = new Bitmap(s, s);
            Perlin perlin = new Perlin(12, 16, 0.8f, 6);
            float n;
            for (int y = 0; y < s; y++)
                for (int x = 0; x < s; x++)
                {
                    // Clamp keeps the noise within 0..1 before scaling, so n = 0.5 gives a = 127
                    // after truncation. The alpha channel gets the same value as the gray level.
                    n = Clamp(0, 1, perlin.Get((float)x / (s - 1), 1-(float)y / (s - 1), 1)); int a = (int)(n * 255);
                    image.SetPixel(x, y, Color.FromArgb(a, a, a, a));
                }
            front = Texture.Load(image).Id;

            // Writes the front-face bitmap to a file named perlin, relative to the working
            // directory, before the next pass overwrites the bitmap.
            image.Save("perlin");
            for (int y = 0; y < s; y++)
                for (int x = 0; x < s; x++)
                {
                    n = Clamp(0, 1, perlin.Get(0, 1-(float)y / (s - 1), (float)x / (s - 1))); int a = (int)(n * 255);
                    image.SetPixel(x, y, Color.FromArgb(a, a, a, a));
                }
            right = Texture.Load(image).Id;
            for (int y = 0; y < s; y++)
                for (int x = 0; x < s; x++)
                {
                    n = Clamp(0, 1, perlin.Get((float)x / (s - 1), 1, 1-(float)y / (s - 1))); int a = (int)(n * 255);
                    image.SetPixel(x, y, Color.FromArgb(a, a, a, a));
                }
            top = Texture.Load(image).Id;
            for (int y = 0; y < s; y++)
                for (int x = 0; x < s; x++)
                {
                    n = Clamp(0, 1, perlin.Get(1, 1-(float)y / (s - 1), 1-(float)x / (s - 1))); int a = (int)(n * 255);
                    image.SetPixel(x, y, Color.FromArgb(a, a, a, a));
                }
            left = Texture.Load(image).Id;

            for (int y = 0; y < s; y++)
                for (int x = 0; x < s; x++)
                {
                    n = Clamp(0, 1, perlin.Get(1-(float)x / (s - 1), 1-(float)y / (s - 1), 0)); int a = (int)(n * 255);
                    image.SetPixel(x, y, Color.FromArgb(a, a, a, a));
                }
            back = Texture.Load(image).Id;

            for (int y = 0; y < s; y++)
                for (int x = 0; x < s; x++)
                {
                    n = Clamp(0, 1, perlin.Get((float)x / (s - 1), 0, 1-(float)y / (s - 1))); int a = (int)(n * 255);
                    image.SetPixel(x, y, Color.FromArgb(a, a, a, a));
                }
            bottom = Texture.Load(image).Id;
            // Each Texture.Load(image) call was made while the bitmap held that face, so the
            // bitmap is disposed only after the last upload.
            image.Dispose();
            OldGame.Camera.AutoPosition = Vector.UnitZ * -2;

            

            // The base loads any children and sets Loaded.
            base.Load();
        }

        /// <summary>
        /// The arguments are min, max, then value. A value at or beyond a bound returns that bound.
        /// </summary>
        private float Clamp(float min, float max, float value)
        {
            if (value <= min) return min;
            else if (value >= max) return max;
            else return value;
        }

        public override void Update()
        {
            
        }
        
        /// <summary>
        /// Load must already have run. A parent's GameObject.Render loads unloaded children before
        /// calling this.
        /// </summary>
        public override void Render()
        {
            GL.Disable(EnableCap.DepthTest);
            // White vertex colour, so under the default modulate mode the texels show unchanged.
            GL.Color3(1f, 1f, 1f);
            GL.Enable(EnableCap.Texture2D);

            GL.BindTexture(TextureTarget.Texture2D, front);
            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(1, 0);
            // Each corner is scaled by 3 and offset by the camera position, so the cube moves with
            // the camera and the viewer never reaches its walls.
            GL.Vertex3(verts[0] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 0);
            GL.Vertex3(verts[1] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 1);
            GL.Vertex3(verts[2] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 1);
            GL.Vertex3(verts[3] * 3 + OldGame.Camera.Position);
            GL.End();

            GL.BindTexture(TextureTarget.Texture2D, back);
            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(0, 0);
            GL.Vertex3(verts[4] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 0);
            GL.Vertex3(verts[5] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 1);
            GL.Vertex3(verts[6] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 1);
            GL.Vertex3(verts[7] * 3 + OldGame.Camera.Position);
            GL.End();

            GL.BindTexture(TextureTarget.Texture2D, top);
            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(1, 0);
            GL.Vertex3(verts[0] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 0);
            GL.Vertex3(verts[1] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 1);
            GL.Vertex3(verts[5] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 1);
            GL.Vertex3(verts[4] * 3 + OldGame.Camera.Position);
            GL.End();

            GL.BindTexture(TextureTarget.Texture2D, bottom);
            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(0, 0);
            GL.Vertex3(verts[2] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 0);
            GL.Vertex3(verts[3] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 1);
            GL.Vertex3(verts[7] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 1);
            GL.Vertex3(verts[6] * 3 + OldGame.Camera.Position);
            GL.End();

            GL.BindTexture(TextureTarget.Texture2D, left);
            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(1, 0);
            GL.Vertex3(verts[1] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 1);
            GL.Vertex3(verts[2] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 1);
            GL.Vertex3(verts[6] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 0);
            GL.Vertex3(verts[5] * 3 + OldGame.Camera.Position);
            GL.End();

            GL.BindTexture(TextureTarget.Texture2D, right);
            GL.Begin(BeginMode.Quads);
            GL.TexCoord2(0, 0);
            GL.Vertex3(verts[0] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(0, 1);
            GL.Vertex3(verts[3] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 1);
            GL.Vertex3(verts[7] * 3 + OldGame.Camera.Position);
            GL.TexCoord2(1, 0);
            GL.Vertex3(verts[4] * 3 + OldGame.Camera.Position);
            GL.End();
            // Turns texturing back off and depth testing back on, so later geometry tests depth as
            // usual.
            GL.Disable(EnableCap.Texture2D);
            GL.Enable(EnableCap.DepthTest);
        }

        public override void Unload()
        {
        }

        public override void Draw()
        {
        }
    }
}
