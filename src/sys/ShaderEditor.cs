/*
 * Edits shader source as a list of lines on screen, as a game object. Each Update applies arrow,
 * edit and Return keys to the line list and caret, then inserts the typed text at the caret. Draw
 * shows a translucent panel (red-tinted when CompilationFailed is set) and the lines around the
 * caret, fading out toward the edges. Lines that appear in the parsed compiler log are drawn in
 * red, and the caret line's message is shown at the bottom. Setting Log refills the error table
 * that Draw reads, and Text joins the lines back into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;
using OpenTK;

namespace Bullet.sys
{
    public class ShaderEditor: GameObject
    {
        /// <summary>
        /// Drawn at the top left of the screen, at (10, 10).
        /// </summary>
        private string filename;

        private string log;
        /// <summary>
        /// Write-only. A null or empty log is ignored and the old errors are kept. Each line is
        /// split on ':', so "ERROR: 0:12: 'x' : undeclared" gives 12 from words[2] (int.Parse
        /// allows the spaces) and " 'x' " from words[3]. A second error on the same line is
        /// appended to the first. Any exception, such as a non-numeric line number or fewer than
        /// four parts, skips that log line.
        /// </summary>
        public string Log
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    log = value;
                    // Each new log replaces the earlier errors and does not add to them.
                    errorLines.Clear();
                    string[] lines = log.Split('\n');
                    foreach (string line in lines)
                    {
                        string[] words = line.Split(':');
                        if (words[0] == "ERROR" && words.Length >= 3)
                        {
                            try
                            {
                                int line_num = int.Parse(words[2]);
                                string other;
                                if (errorLines.TryGetValue(line_num, out other))
                                    errorLines[line_num] = other + words[3];
                                else
                                    errorLines.Add(line_num, words[3]);
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every line, the last one too, ends in "\r\n", so a single empty line gives just "\r\n".
        /// </summary>
        public string Text
        {
            get
            {
                string s = "";
                for (int i = 0; i < lines.Count; i++)
                {
                    s += lines[i] + "\r\n";
                }
                return s;
            }
        }


        /// <summary>
        /// Line indexes lines; Char is a position within that line, from 0 up to its length.
        /// </summary>
        private class Caret
        {
            public int Line;
            public int Char;
        }

        public bool CompilationFailed = false;
        /// <summary>
        /// Keyed by 1-based source line number, as the compiler log reports it; Draw looks lines up
        /// with i + 1.
        /// </summary>
        Dictionary<int, string> errorLines = new Dictionary<int, string>();

        private Vector2 Position;
        private Vector2 Size;

        /// <summary>
        /// Never empty: the constructor adds a blank line if needed, Backspace merges only when
        /// Line &gt; 0, and Delete merges only when a following line exists, so lines[caret.Line]
        /// always exists.
        /// </summary>
        private List<string> lines = new List<string>();
        private Caret caret = new Caret();

        public ShaderEditor(string text, string file)
            : base(null)
        {
            // Blank lines are dropped by RemoveEmptyEntries; blank text still gives the caret one
            // empty line to stand on.
            lines.AddRange(text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            if (lines.Count == 0)
                lines.Add("");
            filename = file;
            Position = new Vector2(50, 50);
            // The panel is inset 50 units on every side; an 800x600 ortho space gives a 700x500
            // panel.
            Size = new Vector2(Settings.OrthoWidth - Position.X * 2, Settings.OrthoHeight - Position.Y * 2);
        }

        /// <summary>
        /// Only the displayed file name changes; the text is kept.
        /// </summary>
        public void Load(string file)
        {
            filename = file;
        }

        public override void Update()
        {
            // Up and Down leave Char as it is; the clamp further down brings it back inside a
            // shorter line.
            if (Input.GetOnce(System.Windows.Forms.Keys.Up) && caret.Line > 0)
                caret.Line--;
            if (Input.GetOnce(System.Windows.Forms.Keys.Down) && caret.Line < lines.Count - 1)
                caret.Line++;
            if (Input.GetOnce(System.Windows.Forms.Keys.Left) && caret.Char > 0)
                caret.Char -= 1;
            if (Input.GetOnce(System.Windows.Forms.Keys.Right) && caret.Char < lines[caret.Line].Length)
                caret.Char += 1;
            if (Input.GetOnce(System.Windows.Forms.Keys.Home))
                caret.Char = 0;
            if (Input.GetOnce(System.Windows.Forms.Keys.End))
                caret.Char = lines[caret.Line].Length;

            // Backspace at the start of a line joins that line to the one above: with "ab", "cd"
            // and the caret at (1, 0), the result is "abcd" with the caret at (0, 2).
            if (Input.GetOnce(System.Windows.Forms.Keys.Back))
            {
                if (caret.Char > 0)
                {
                    lines[caret.Line] = lines[caret.Line].Remove(caret.Char - 1, 1);
                    caret.Char -= 1;
                }
                else if (caret.Char == 0 && caret.Line > 0)
                {
                    string s = lines[caret.Line];
                    lines.RemoveAt(caret.Line);
                    caret.Line -= 1;
                    caret.Char = lines[caret.Line].Length;
                    lines[caret.Line] += s;
                }
            }

            // Delete at the end of a line pulls the next line up onto it; the caret stays put.
            if (Input.GetOnce(System.Windows.Forms.Keys.Delete))
            {
                if (caret.Char < lines[caret.Line].Length)
                    lines[caret.Line] = lines[caret.Line].Remove(caret.Char, 1);
                else if (caret.Char == lines[caret.Line].Length && caret.Line < lines.Count - 1)
                {
                    lines[caret.Line] = lines[caret.Line] + lines[caret.Line + 1];
                    lines.RemoveAt(caret.Line + 1);
                }
            }
            // Return splits the line at the caret: "abcd" with the caret at 2 becomes "ab" and
            // "cd", and the caret moves to (1, 0).
            if (Input.GetOnce(System.Windows.Forms.Keys.Return))
            {
                string s = lines[caret.Line].Substring(caret.Char);
                if (caret.Char < lines[caret.Line].Length)
                    lines[caret.Line] = lines[caret.Line].Remove(caret.Char);
                lines.Insert(caret.Line + 1, s);
                caret.Line++;
                caret.Char = 0;
            }
            if (Input.GetOnce(System.Windows.Forms.Keys.Tab))
            {
                lines[caret.Line] = lines[caret.Line].Insert(caret.Char, "  ");
                caret.Char += 2;
            }
            // Keeps Char within the current line's length, so the Insert below has a valid index
            // after Up or Down landed on a shorter line.
            if (!(caret.Char < lines[caret.Line].Length))
                caret.Char = lines[caret.Line].Length;


            // The typed text goes in after all key handling, and the caret moves past it.
            lines[caret.Line] = lines[caret.Line].Insert(caret.Char, Input.Text);
            caret.Char += Input.Text.Length;

            base.Update();
        }

        public override void Draw()
        {
            GL.Enable(EnableCap.Blend);
            GL.Begin(BeginMode.Quads);
            if (CompilationFailed)
                GL.Color4(0.5f, 0, 0, 0.3f);
            else
                GL.Color4(0f, 0, 0, 0.3f);
            GL.Vertex2((float[])Position);
            GL.Vertex2(Position.X + Size.X, Position.Y);
            GL.Vertex2((float[])(Position + Size));
            GL.Vertex2(Position.X, Position.Y + Size.Y);
            GL.End();
            GL.Disable(EnableCap.Blend);

            // The caret line sits at the vertical middle of the panel; every other line is placed
            // one MonoFont.Height per line of distance from it.
            Vector2 MonoPos = new Vector2(Position.X, Position.Y + Size.Y / 2);
            MonoFont.Add(10, 10, filename);
            string error = null;
            for (int i = Calc.Max(caret.Line - 12, 0); i < Calc.Min((caret.Line + 12), lines.Count); i++)
            {
                OpenTK.Vector4 vcolor = new OpenTK.Vector4(1, 1, 1, 1);
                string serror;
                if (errorLines.TryGetValue(i + 1, out serror))
                    vcolor = new OpenTK.Vector4(1, 0, 0, 1);

                int height = (int)(MonoPos.Y + (i - caret.Line) * MonoFont.Height);
                // Lines more than eight above the caret fade: i = caret.Line - 9 has alpha 1 and
                // caret.Line - 12 has 0.25. Lines below fade faster, since caret.Line + 9 already
                // gets 1/2 and caret.Line + 11 gets 1/4.
                if (i < caret.Line - 8)
                    vcolor = new OpenTK.Vector4(vcolor.Xyz, 1f / (caret.Line - 8 - i));
                else if (i > caret.Line + 8)
                    vcolor = new OpenTK.Vector4(vcolor.Xyz, 1f / Calc.Abs((caret.Line + 7) - i));

                // Drawn 32 units left of the panel edge so that the line-number prefix comes
                // before the text.
                MonoFont.Add((int)MonoPos.X - 32, height, GetLineString(i + 1) + lines[i], vcolor);
            }

            GL.Begin(BeginMode.Quads);
            GL.Color4(1f, 1f, 1f, 1f);
            // A 2-unit-wide bar placed caret.Char times half of MonoFont.Width, plus 4, past the
            // panel's left edge, and 2 units taller than a text row at each end.
            GL.Vertex2(Position.X + caret.Char * MonoFont.Width / 2 + 4, MonoPos.Y - 2);
            GL.Vertex2(Position.X + caret.Char * MonoFont.Width / 2 + 4 + 2, MonoPos.Y - 2);
            GL.Vertex2(Position.X + caret.Char * MonoFont.Width / 2 + 4 + 2, MonoPos.Y + MonoFont.Height + 2);
            GL.Vertex2(Position.X + caret.Char * MonoFont.Width / 2 + 4, MonoPos.Y + MonoFont.Height + 2);
            GL.End();

            // Shows the error text for the caret's own line near the bottom of the screen.
            if (errorLines.TryGetValue(caret.Line + 1, out error))
                MonoFont.Add(10, Settings.OrthoHeight - 20, error, new OpenTK.Vector4(1, 0, 0, 1)); 

            MonoFont.Draw();

            base.Draw();
        }

        /// <summary>
        /// Pads the line number to three digits and a space: 7 gives "007 ", 42 gives "042 ", 123
        /// gives "123 ".
        /// </summary>
        private string GetLineString(int i)
        {
            if (i < 10)
                return "00" + i + " ";
            else if (i < 100)
                return "0" + i + " ";
            else
                return i + " ";
        }
    }
}
