/*
 * Collects printed lines in a private list that only grows. Each draw lays the lines out as a
 * column of text that starts near the top-left, one font height apart.
 */
using System;
using System.Collections.Generic;

namespace Bullet.sys
{
    public class Console : GameObject
    {
        public bool Show;
        List<string> log = new List<string>();


        public void Print(string text)
        {
            log.Add(text);
        }

        public override void Draw()
        {
            Vector2 pos = new Vector2(15, 50);
            foreach (string str in log)
            {
                MonoFont.Add(pos, str);
                pos.Y += MonoFont.Height;
            }
            MonoFont.Draw();

        }
    }
}
