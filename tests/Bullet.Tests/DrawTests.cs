/*
 * Renders small scenes and checks read-back pixels to confirm that the sky, console, font atlas,
 * meshes, textures, envelope widget and spline draw where and how they should. Each test passes
 * Harness.Run a setup and a per-frame callback. The callback gets a frame index n starting at 0
 * and ends the run by returning true. Harness.Pixels(x, y, width, height) gives a [row, column,
 * channel] byte array, which the tests scan with thresholds rather than exact colours.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Bullet.gfx;
using Bullet.sys;
using Bullet.ui;
using Xunit;

namespace Bullet.Tests
{
    public class DrawTests
    {
        /// <summary>
        /// Draws what the test hands it in the 3D pass.
        /// </summary>
        class Renderer : GameObject
        {
            /// <summary>
            /// This must be set before the first frame, because Render calls it without a null
            /// check and then renders the base object.
            /// </summary>
            public Action Draw3D;
            public override void Render() { Draw3D(); base.Render(); }
        }

        /// <summary>
        /// Only near-white pixels pass: all three channels must exceed 128.
        /// </summary>
        static bool Bright(byte r, byte g, byte b) { return r > 128 && g > 128 && b > 128; }

        [Fact]
        public void SkyFacesHoldTheirOwnNoise()
        {
            var seen = new byte[2][,,];
            // Frame 0 samples a 200 by 200 square facing forward, then turns the camera 180
            // degrees about Y so that frame 1 samples the opposite face.
            Harness.Run(() => new SkyCube(null), n =>
            {
                seen[n] = Harness.Pixels(300, 200, 200, 200);
                Game.CurrentScene.Camera.Rotation = new Vector(0, 180, 0);
                return n == 1;
            });

            foreach (var face in seen)
            {
                // The first pixel's red value serves as the reference, and more than 1000 of the
                // 40000 pixels must differ from it by over 20, so a flat face fails.
                int grey = face[0, 0, 0];
                Assert.True(Harness.Count(face, (r, g, b) => Math.Abs(r - grey) > 20) > 1000);
            }
            // Red is compared along the square's diagonal, and more than 100 of the 200 pixels
            // must differ by over 5, so two faces showing the same noise fail.
            int differ = 0;
            for (int i = 0; i < 200; i++)
                if (Math.Abs(seen[0][i, i, 0] - seen[1][i, i, 0]) > 5)
                    differ++;
            Assert.True(differ > 100);
        }

        [Fact]
        public void ConsoleLinesShowOneFontHeightApart()
        {
            byte[,,] lines = null;
            Harness.Run(() =>
            {
                OldGame.Console.Print("########");
                OldGame.Console.Print("########");
            }, n =>
            {
                // The 80 by 48 region is read as three 16-pixel bands, one per line height.
                lines = Harness.Pixels(15, 50, 80, 48);
                return true;
            });

            for (int line = 0; line < 3; line++)
            {
                int lit = 0;
                for (int row = line * 16; row < line * 16 + 16; row++)
                    for (int col = 0; col < 80; col++)
                        if (Bright(lines[row, col, 0], lines[row, col, 1], lines[row, col, 2]))
                            lit++;
                // Each printed line must light more than 40 pixels in its band, and the third band
                // must stay dark, so a line drawn lower or over another fails.
                if (line < 2)
                    Assert.True(lit > 40);
                else
                    Assert.Equal(0, lit);
            }
        }

        [Fact]
        public void MonoFontDrawsTheAtlasCellOfEachCharacter()
        {
            byte[,,] drawn = null;
            Harness.Run(() => { }, n =>
            {
                // The text is queued and drawn in the same frame before the 16 by 16 cell at its
                // position is read back.
                MonoFont.Add(100, 200, "A");
                MonoFont.Draw();
                drawn = Harness.Pixels(100, 200, 16, 16);
                return true;
            });

            // 'A' is character 65: column 64 / 16 = 4, row 64 % 16 = 0 of the atlas.
            using (var atlas = new Bitmap("Data/Textures/MonoFont.png"))
            {
                int ink = 0, wrong = 0;
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++)
                    {
                        // Atlas alpha above 160 counts as ink, and drawn red above 110 counts as
                        // ink on screen. Fewer than 6 of the 256 pixels may disagree, and the cell
                        // needs more than 20 inked pixels so that an empty glyph cannot pass.
                        bool inked = atlas.GetPixel(4 * 16 + x, y).A > 160;
                        ink += inked ? 1 : 0;
                        if (inked != drawn[y, x, 0] > 110)
                            wrong++;
                    }
                Assert.True(ink > 20);
                Assert.True(wrong < 6);
            }
        }

        [Fact]
        public void MeshesAndVboDrawThroughTheTextureShader()
        {
            // There is one entry per mesh, in the order of the draw array: quad, cube, sphere,
            // cylinder, VBO.
            var centres = new bool[5];
            int mesh = 0, texCoordsOn = 0;
            Model quad = null, cube = null, sphere = null, cylinder = null;
            Harness.Run(() =>
            {
                VBO vbo = null;
                var renderer = new Renderer { Position = new Vector(0, 1, 0) };
                renderer.Draw3D = () =>
                {
                    // The models and the VBO are built on the first Render call, inside the
                    // drawing code, and reused on later frames.
                    if (quad == null)
                    {
                        quad = Model.Quad();
                        cube = Model.Cube();
                        sphere = Model.Sphere(8, 8, 0.5f);
                        cylinder = Model.Cylinder(8, 1, 0.5f);
                        // Two quads: the first far to the left, the second around the centre.
                        vbo = new VBO(new[] {
                            new Vector(-4, 0, 0), new Vector(-3, 0, 0), new Vector(-3, 1, 0), new Vector(-4, 1, 0),
                            new Vector(-0.5f, -0.5f, 0), new Vector(0.5f, -0.5f, 0), new Vector(0.5f, 0.5f, 0), new Vector(-0.5f, 0.5f, 0) },
                            new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7 });
                    }
                    // Only the mesh whose index matches the current frame is drawn, so each frame
                    // shows exactly one of them.
                    new Action[] { quad.Draw, cube.Draw, sphere.Draw, cylinder.Draw, vbo.Draw }[mesh]();
                    // The textured quad's coordinates are not left for the next mesh to read.
                    int on;
                    // This asks GL whether the shader's TexCoord attribute array is still enabled
                    // after the draw. Each enabled state adds 1, and the sum must stay 0 over all
                    // five meshes.
                    OpenTK.Graphics.OpenGL.GL.GetVertexAttrib(OpenTK.Graphics.OpenGL.GL.GetAttribLocation(quad.shader.program, "TexCoord"), OpenTK.Graphics.OpenGL.VertexAttribParameter.ArrayEnabled, out on);
                    texCoordsOn += on;
                };
            }, n =>
            {
                // Every mesh must cover the window centre (400, 300). Incrementing mesh here moves
                // the next frame on to the next mesh, and the run stops after the fifth.
                var centre = Harness.Pixels(400, 300, 1, 1);
                centres[mesh] = Harness.Drawn(centre[0, 0, 0], centre[0, 0, 1], centre[0, 0, 2]);
                return ++mesh == 5;
            });

            Assert.Equal(new[] { true, true, true, true, true }, centres);
            Assert.Equal(0, texCoordsOn);
            // The cylinder's normals turn with it: the caps face along its axis, the bottom away
            // from the top.
            Vector axis = (cylinder.vertices[0] - cylinder.vertices[1]).Normalize();
            Harness.Near(axis, cylinder.normals[0]);
            Harness.Near(-axis, cylinder.normals[1]);
            Harness.Near(-axis, cylinder.normals[4]);
        }

        [Fact]
        public void TexturesLoadOnceFallBackToTheCheckerAndDraw()
        {
            // The file is written before the run and deleted in finally, so it is removed even
            // when an assertion fails.
            string file = "Data/Textures/magenta.png";
            using (var bitmap = new Bitmap(2, 2))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Magenta);
                bitmap.Save(file, ImageFormat.Png);
            }
            try
            {
                Texture magenta = null;
                byte[,,] drawn = null, blended = null;
                Harness.Run(() => magenta = Texture.Load("magenta"), n =>
                {
                    // Loading the same name again returns the same object. An empty or unknown
                    // name returns one shared fallback, which is not the magenta texture.
                    Assert.Same(magenta, Texture.Load("magenta"));
                    Assert.Same(Texture.Load(""), Texture.Load("nosuchtexture"));
                    Assert.NotSame(magenta, Texture.Load(""));
                    // The unit quad is scaled to 64 by 64 and shifted to (100, 100), so (132, 132)
                    // lies inside it and must read pure magenta.
                    magenta.Draw(Calc.ShiftVectors(Calc.MergeVectors(Primitives.Quad, new Vector(64, 64, 1)), new Vector(100, 100, 0)), Primitives.QuadTexCoords);
                    drawn = Harness.Pixels(132, 132, 1, 1);
                    // The same quad is drawn at (200, 100) with alpha 0.5, so red must land near
                    // half of 255, between 120 and 135.
                    magenta.DrawBlended(Calc.ShiftVectors(Calc.MergeVectors(Primitives.Quad, new Vector(64, 64, 1)), new Vector(200, 100, 0)), Primitives.QuadTexCoords, new OpenTK.Vector4(1, 1, 1, 0.5f));
                    blended = Harness.Pixels(232, 132, 1, 1);
                    return true;
                });

                Assert.Equal(new byte[] { 255, 0, 255 }, new[] { drawn[0, 0, 0], drawn[0, 0, 1], drawn[0, 0, 2] });
                Assert.InRange(blended[0, 0, 0], 120, 135);
                Assert.InRange(blended[0, 0, 1], 5, 13);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void UiEnvelopeDrawsItsGraphsInsideItsBox()
        {
            byte[,,] box = null;
            Harness.Run(() => new UiEnvelope(new Box()) { Width = 150, Height = 60, Position = new Vector(100, 100, 0), Border = false }, n =>
            {
                // This reads the whole 150 by 60 box.
                box = Harness.Pixels(100, 100, 150, 60);
                return true;
            });

            // The box is filled in its colour, and the first graph climbs from 0.5 to 0.7 over
            // the first two thirds of its width: at x = 50 it stands at 0.6, 36 pixels up.
            Assert.Equal(new byte[] { 76, 102, 102 }, new[] { box[50, 10, 0], box[50, 10, 1], box[50, 10, 2] });
            Assert.True(Harness.Count(box, (r, g, b) => r > 200 && g > 200) > 100);
            // Rows 22 to 26 are scanned at column 50. The box is 60 rows tall and the line stands
            // 36 up, which gives row 24, with two rows either side for the line's width.
            bool line = false;
            for (int row = 22; row <= 26; row++)
                line |= box[row, 50, 0] > 200;
            Assert.True(line);
        }

        [Fact]
        public void SplineRendersThroughItsPoints()
        {
            byte[,,] centre = null;
            Harness.Run(() =>
            {
                var spline = new Spline();
                spline.AddPoint(new Vector(-1, 0.5f, 0));
                spline.AddPoint(new Vector(0, 1, 0));
                spline.AddPoint(new Vector(1, 0.5f, 0));
                new Renderer { Draw3D = spline.Render };
            }, n =>
            {
                // This is a 20 by 20 square around the window centre (400, 300).
                centre = Harness.Pixels(390, 290, 20, 20);
                return true;
            });

            // The curve passes the middle point, which is drawn as a red dot on it.
            Assert.True(Harness.Count(centre, (r, g, b) => r > 200 && g < 50) > 20);
            // Pixels with both red and green above 200 count as the curve itself.
            Assert.True(Harness.Count(centre, (r, g, b) => r > 200 && g > 200) > 0);
        }
    }
}
