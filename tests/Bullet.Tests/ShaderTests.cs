/*
 * Exercises the shader pipeline inside the Harness render loop: loading and linking programs, the
 * on-screen shader editors driven by function keys, saving an edit to disk and rebuilding,
 * colouring error lines from the log, and ShaderEditor's own key handling. Each Harness test
 * creates objects in the first callback and reads GL state in the per-frame callback, so GL
 * queries run where the harness has the context. Results are stored in captured locals and
 * asserted only after the loop ends. Link status is read from the GL program object itself rather
 * than from the wrapper.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using Bullet.gfx;
using Bullet.sys;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace Bullet.Tests
{
    public class ShaderTests
    {
        /// <summary>
        /// Reads the raw GL link status of the shader's program. It is 1 when linked and 0 when
        /// not, which lets callers compare several programs against a plain int array.
        /// </summary>
        static int Linked(Shader shader)
        {
            int linked;
            GL.GetProgram(shader.program, GetProgramParameterName.LinkStatus, out linked);
            return linked;
        }

        [Fact]
        public void ShadersCompileAndLinkFromDataShaders()
        {
            // Assigned inside the harness callbacks and checked after Run returns.
            Shader texture = null;
            FragmentLighting lighting = null;
            TextureShader textured = null;
            int[] linked = null;
            // Starts at -1 so that a sampler query that never runs cannot pass the check for unit
            // 0.
            int unit = -1;
            Harness.Run(() =>
            {
                texture = Shader.Load("Texture");
                lighting = new FragmentLighting();
            }, n =>
            {
                // Made mid-frame, where GL errors throw.
                textured = new TextureShader("MonoFont");
                // Reads the current integer value of the "texture" sampler uniform, which is the
                // texture unit it samples.
                GL.GetUniform(textured.program, GL.GetUniformLocation(textured.program, "texture"), out unit);
                linked = new[] { Linked(texture), Linked(lighting), Linked(textured) };
                return true;
            });

            Assert.Equal(new[] { 1, 1, 1 }, linked);
            // The sampler reads texture unit 0.
            Assert.Equal(0, unit);
            // A second Load of the same name must return the cached instance, not a new program.
            Assert.Same(texture, Shader.Load("Texture"));
            Assert.False(lighting.VertexEditor.CompilationFailed || lighting.FragmentEditor.CompilationFailed);
            // The shader must hold the very instance that Texture.Load returns for the same name.
            Assert.Same(Texture.Load("MonoFont"), textured.texture);
        }

        [Fact]
        public void F9AndF11ToggleTheEditorsAndF5SavesAndRebuilds()
        {
            // F5 writes the edited source back to these files, so the originals are kept and
            // restored in the finally block.
            string vertex = File.ReadAllText("Data/Shaders/FragmentLighting.vs");
            string fragment = File.ReadAllText("Data/Shaders/FragmentLighting.fs");
            LitCube lit = null;
            string source = null;
            try
            {
                Harness.Run(() => lit = new LitCube(), n =>
                {
                    // Frame 0 opens both editors. At frame 2 the second F11 closes the fragment
                    // editor again, which is why the asserts expect only the vertex editor to be
                    // enabled.
                    if (n == 0)
                    {
                        Harness.Key(Keys.F9);
                        Harness.Key(Keys.F11);
                    }
                    if (n == 1)
                    {
                        // A line that compiles with a warning in the log.
                        Harness.Key(Keys.End);
                        // End then Return opens a new line after the caret's line. The assert on
                        // the saved file shows that the typed text lands right after "#version
                        // 120", so the caret starts on the first line.
                        Harness.Key(Keys.Return);
                        // Characters go one at a time through OnKeyPress, as typed text would.
                        foreach (char c in "#extension GL_EXT_none : enable")
                            Harness.Send("OnKeyPress", new KeyPressEventArgs(c));
                    }
                    if (n == 2)
                    {
                        Harness.Key(Keys.F11);
                        // F5 saves the edited source and rebuilds the program. The result is read
                        // one frame later, at n == 3.
                        Harness.Key(Keys.F5);
                    }
                    if (n == 3)
                    {
                        int count;
                        int[] shaders = new int[2];
                        // Collects the source of up to two attached shaders, so the check passes
                        // whichever stage holds the edit. The buffer capacity matches the 4096
                        // limit passed to GetShaderSource.
                        GL.GetAttachedShaders(lit.Shader.program, 2, out count, shaders);
                        var text = new StringBuilder(4096);
                        int length;
                        foreach (int shader in shaders)
                        {
                            GL.GetShaderSource(shader, 4096, out length, text);
                            source += text.ToString();
                        }
                    }
                    return n == 3;
                });

                Assert.True(lit.Shader.VertexEditor.Enabled);
                Assert.False(lit.Shader.FragmentEditor.Enabled);
                // The edit is saved with CRLF line endings, directly after the version line.
                Assert.StartsWith("#version 120\r\n#extension GL_EXT_none : enable\r\n", File.ReadAllText("Data/Shaders/FragmentLighting.vs"));
                Assert.Contains("#extension GL_EXT_none : enable", source);
                // The rebuilt program must still link even with the extension line in place.
                Assert.Equal(1, Linked(lit.Shader));
            }
            finally
            {
                File.WriteAllText("Data/Shaders/FragmentLighting.vs", vertex);
                File.WriteAllText("Data/Shaders/FragmentLighting.fs", fragment);
            }
        }

        [Fact]
        public void AnErrorLineInTheLogShowsRed()
        {
            LitCube lit = null;
            // Indexed as [row, column, channel], with channel 0 as red and 1 as green.
            byte[,,] lines = null;
            Harness.Run(() => lit = new LitCube(), n =>
            {
                if (n == 0)
                {
                    lit.Shader.VertexEditor.Enabled = true;
                    lit.Shader.VertexEditor.Log = "ERROR:0:3:bad\n";
                }
                // With the caret on the first line, line i stands at y = 300 + (i - 1) * 16.
                lines = Harness.Pixels(18, 300, 400, 48);
                return n == 1;
            });

            for (int line = 1; line <= 3; line++)
            {
                int red = 0;
                for (int row = (line - 1) * 16; row < line * 16; row++)
                    for (int col = 0; col < 400; col++)
                        if (lines[row, col, 0] > 150 && lines[row, col, 1] < 60)
                            red++;
                Assert.Equal(line == 3, red > 20);
            }
        }

        /// <summary>
        /// Simulates one keystroke: the key is down for a single editor.Update, then released, and
        /// UpdatePreEvent advances the input state so the next Press starts from a released key.
        /// </summary>
        static void Press(ShaderEditor editor, Keys key)
        {
            Input.Set(key, true);
            editor.Update();
            Input.Set(key, false);
            Input.UpdatePreEvent();
        }

        [Fact]
        public void EditorKeysEditTheLines()
        {
            // A current scene and an input frame are set up before any editor is created.
            Game.CurrentScene = new Scene();
            Input.UpdatePreEvent();
            // As the first assert shows, the editor drops the empty middle line and ends every
            // line with CRLF.
            var editor = new ShaderEditor("ab\r\n\r\ncd", "test.vs");

            // Right moves the caret past "a", so the typed X lands between "a" and "b".
            Press(editor, Keys.Right);
            Input.SetText("X");
            editor.Update();
            Input.UpdatePreEvent();
            Assert.Equal("aXb\r\ncd\r\n", editor.Text);

            // Return splits "aXb" at the caret into "aX" and "b". Tab then inserts two spaces at
            // the start of the new line.
            Press(editor, Keys.Return);
            Press(editor, Keys.Tab);
            Assert.Equal("aX\r\n  b\r\ncd\r\n", editor.Text);

            // Back removes one of the two spaces. Back at column 0, after Home, joins the line
            // onto "aX", which gives "aX b".
            Press(editor, Keys.Back);
            Press(editor, Keys.Home);
            Press(editor, Keys.Back);
            Assert.Equal("aX b\r\ncd\r\n", editor.Text);

            // Down followed by Delete on the last line leaves the text unchanged. Up, End and
            // Delete then join "cd" to give "aX bcd". Left and Delete remove the "b".
            Press(editor, Keys.Down);
            Press(editor, Keys.Delete);
            Press(editor, Keys.Up);
            Press(editor, Keys.End);
            Press(editor, Keys.Delete);
            Press(editor, Keys.Left);
            Press(editor, Keys.Delete);
            Assert.Equal("aX cd\r\n", editor.Text);

            // An empty editor still accepts typing and produces a single CRLF-terminated line.
            var blank = new ShaderEditor("", "blank.vs");
            Input.SetText("X");
            blank.Update();
            Assert.Equal("X\r\n", blank.Text);
        }
    }
}
