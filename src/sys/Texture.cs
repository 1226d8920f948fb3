/*
 * Wraps OpenGL texture names and draws textured quads in immediate mode. Load(string) reads
 * "Data/Textures/<name>.png" and caches the result by name. An empty name or a missing file falls
 * back to a generated 2x2 texture, which is cached under "DefaultTexture". Load(Bitmap) uploads
 * the pixels and sets sampling. The Draw and DrawBlended methods read the vertex arrays in groups
 * of four, one quad per group.
 */
using System;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Bullet.sys
{
    public class Texture
    {
        /// <summary>
        /// A single static cache keyed by the requested name, or by "DefaultTexture" for the
        /// fallback; nothing here removes entries.
        /// </summary>
        private static Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();

        private TextureTarget Target = TextureTarget.Texture2D;
        /// <summary>
        /// The GL texture name. It is 0 on a Texture made with the public constructor, and every
        /// draw method returns at once when Id &lt; 1.
        /// </summary>
        public int Id { get; private set; }

        public Texture() { }

        public static Texture Load(string filename)
        {
            string path = Path.Combine("Data/Textures/" + filename + ".png");
            if (string.IsNullOrEmpty(filename) || !File.Exists(path))
                filename = "DefaultTexture";

            Texture texture;
            // A cache hit returns the same instance, so every caller of one name shares one GL
            // texture.
            if (Textures.TryGetValue(filename, out texture))
                return texture;

            Bitmap bitmap;
            if (filename == "DefaultTexture")
            {
                // The fallback is four single coloured pixels, which makes a missing texture easy
                // to spot.
                bitmap = new Bitmap(2, 2);
                bitmap.SetPixel(0, 0, Color.Red);
                bitmap.SetPixel(1, 0, Color.Green);
                bitmap.SetPixel(0, 1, Color.Blue);
                bitmap.SetPixel(1, 1, Color.Yellow);
            }
            else
            {
                // Copying into a new Bitmap lets the Image be disposed, which releases the file
                // that GDI+ keeps open for Image.FromFile.
                using (Image image = Image.FromFile(path))
                    bitmap = new Bitmap(image);
            }

            texture = Load(bitmap);
            // TexImage2D has already copied the pixels to GL, so the bitmap can be freed.
            bitmap.Dispose();
            if (texture != null)
                Textures.Add(filename, texture);

            return texture;
        }


        /// <summary>
        /// Uncached; each call creates a new GL texture. 32bpp ARGB is stored in memory as B, G, R,
        /// A on little-endian machines, which is why the upload states Bgra.
        /// </summary>
        internal static Texture Load(Bitmap bitmap)
        {

            int id = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, id);
            BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, data.Width, data.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
            bitmap.UnlockBits(data);

            // Only level 0 is uploaded, so a Nearest minification filter (no mipmaps) is what
            // keeps the texture usable for sampling.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            if (id == 0)
                throw new Exception("File Not Found: " + bitmap.ToString());
            return new Texture() { Id = id };
        }

        /// <summary>
        /// Binds and enables nothing, so it draws with whatever texture and program are current.
        /// Every fourth vertex starts a quad whose normal (negated cross of the first two edges)
        /// and tangent are computed from its first three vertices and kept for all four. The
        /// tangent is sent to vertex attribute loc. The texture coordinates always come from
        /// Primitives.QuadTexCoords.
        /// </summary>
        public void Draw(Vector[] verts, int loc)
        {
            if (this.Id < 1)
                return;

            Vector Normal = Vector.Zero;

            Vector Tangent = Vector.Zero;

            GL.Begin(BeginMode.Quads);
            for (int i = 0; i < verts.Length; i++)
            {
                if ((i % 4) == 0)
                {
                    Normal = -Calc.Cross(verts[i + 1] - verts[i], verts[i + 2] - verts[i]);

                    Tangent = Calc.TangentUniform(new Vector[] { verts[i], verts[i + 1], verts[i + 2] }, new Vector2[] { Bullet.gfx.Primitives.QuadTexCoords[0], Bullet.gfx.Primitives.QuadTexCoords[1], Bullet.gfx.Primitives.QuadTexCoords[2] }, Normal);
                }
                GL.TexCoord2((float[])Bullet.gfx.Primitives.QuadTexCoords[i % 4]);
                GL.Normal3((float[])Normal);
                GL.VertexAttrib3(loc, (float[])Tangent);
                GL.Vertex3((float[])verts[i]);
            }
            GL.End();
            GL.Disable(EnableCap.Texture2D);
        }

        /// <summary>
        /// More than four texCoords means one per vertex; otherwise the same four are reused for
        /// each quad through i % 4, so eight vertices with four coordinates texture two quads
        /// alike.
        /// </summary>
        public void Draw(Vector[] verts, Vector2[] texCoords)
        {
            if (this.Id < 1)
                return;
            GL.Color3(1f, 1f, 1f);
            GL.BindTexture(Target, Id);
            GL.Enable(EnableCap.Texture2D);

            GL.Begin(BeginMode.Quads);
            for (int i = 0; i < verts.Length; i++)
            {
                if (texCoords.Length > 4)
                    GL.TexCoord2(texCoords[i].Array);
                else
                    GL.TexCoord2(texCoords[i % 4].Array);

                GL.Vertex3((float[])verts[i]);
            }
            GL.End();
            GL.Disable(EnableCap.Texture2D);
        }

        /// <summary>
        /// The colour tints every vertex. Blending is on and depth testing off while drawing.
        /// Afterwards depth testing is switched back on and blending off, whatever they were
        /// before.
        /// </summary>
        public void DrawBlended(Vector[] verts, Vector2[] texCoords, OpenTK.Vector4 color)
        {
            if (this.Id < 1)
                return;
            GL.Color4(color);
            GL.BindTexture(Target, Id);
            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.Blend);
            GL.Disable(EnableCap.DepthTest);

            GL.Begin(BeginMode.Quads);
            for (int i = 0; i < verts.Length; i++)
            {
                if (texCoords.Length > 4)
                    GL.TexCoord2(texCoords[i].Array);
                else
                    GL.TexCoord2(texCoords[i % 4].Array);
                GL.Vertex3((float[])verts[i]);
            }
            GL.End();
            GL.Disable(EnableCap.Texture2D);
            GL.Disable(EnableCap.Blend);
            GL.Enable(EnableCap.DepthTest);

        }

        /// <summary>
        /// One colour per quad: vertices 0 to 3 use color[0] and 4 to 7 use color[1], so color
        /// needs verts.Length / 4 entries. The texture is bound explicitly on unit 0.
        /// </summary>
        public void DrawBlended(Vector[] verts, Vector2[] texCoords, OpenTK.Vector4[] color)
        {
            if (this.Id < 1)
                return;

            GL.BindTexture(Target, Id);
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, Id);
            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.Blend);
            GL.Disable(EnableCap.DepthTest);
            GL.Begin(BeginMode.Quads);
            for (int i = 0; i < verts.Length; i++)
            {
                GL.Color4(color[i / 4]);
                if (texCoords.Length > 4)
                    GL.TexCoord2(texCoords[i].Array);
                else
                    GL.TexCoord2(texCoords[i % 4].Array);
                GL.Vertex3((float[])verts[i]);
            }
            GL.End();

            GL.Disable(EnableCap.Texture2D);
            GL.Disable(EnableCap.Blend);
            GL.Enable(EnableCap.DepthTest);
        }

        /// <summary>
        /// Draws with opaque white, which leaves the texture's own colours unchanged.
        /// </summary>
        public void DrawBlended(Vector[] verts, Vector2[] texCoords)
        {
            this.DrawBlended(verts, texCoords, OpenTK.Vector4.One);
        }
    }
}
