/*
 * Queues text as quads textured from a 16 by 16 glyph atlas and draws the whole queue in one
 * blended call. Each Add places a string's characters left to right from a start point. It appends
 * four corners and four atlas coordinates per character to shared static lists. Draw hands those
 * lists to the texture and clears them, so all text added between two Draw calls goes out
 * together.
 */
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;

namespace Bullet.sys
{
	public static class MonoFont
	{
		static Texture texture = Texture.Load("MonoFont");
		public readonly static int Width = 16;
		public readonly static int Height = 16;

		public static float Scale = 1f;

		static List<Vector> verts = new List<Vector>();
		static List<Vector2> coords = new List<Vector2>();
		static List<OpenTK.Vector4> colors = new List<OpenTK.Vector4>();

		static int top, bottom, left, right;

		public static void Add(Vector2 position, string text)
		{
			Add((int)position.X, (int)position.Y, text, new OpenTK.Vector4(1, 1, 1, 1));
		}

		public static void Add(int x, int y, string text)
		{
			Add(x, y, text, new OpenTK.Vector4(1, 1, 1, 1));
		}

		/// <summary>
		/// Scale is read here, so changing it later does not move text already queued.
		/// </summary>
		public static void Add(int X, int Y, string text, OpenTK.Vector4 color)
		{
			top = Y;
			bottom = Y + (int)(Height * Scale);
			left = X;
			right = X + (int)(Width * Scale);

			foreach(char c in text)
			{
				verts.AddRange(NextChar());
				coords.AddRange(GetCoord(c));
				// One colour entry is added per character, against four vertices and four
				// coordinates.
				colors.Add(color);
			}
		}

		public static void Draw()
		{
			texture.DrawBlended(verts.ToArray(), coords.ToArray(), colors.ToArray());
			verts.Clear();
			coords.Clear();
			colors.Clear();
		}

		#region internals

		private static Vector[] NextChar()
		{
			Vector[] vs = new Vector[]
			{
				new Vector(left, top, 0),
				new Vector(right, top, 0),
				new Vector(right, bottom, 0),
				new Vector(left, bottom, 0)
			};

			// Cells are Width wide but the pen moves Width minus 8, so at Scale 1 a 16-pixel glyph
			// advances 8 and neighbours overlap.
			int add = (int)((Width - 8) * Scale);
			left += add;
			right += add;

			return vs;
		}

		private static Vector2[] GetCoord(char c)
		{
			// The atlas index is the character code minus one; for example 'A' (65) gives index
			// 64, tile_u 4 and tile_v 0, so u spans 0.25 to 0.3125.
			int index = c - 1;
			int tile_u = index / 16;
			int tile_v = index % 16;
			const float sixteenth = 1f / 16;

			return new Vector2[]
			{
				new Vector2(tile_u * sixteenth, tile_v * sixteenth),
				new Vector2(tile_u * sixteenth + sixteenth, tile_v * sixteenth),
				new Vector2(tile_u * sixteenth + sixteenth, tile_v * sixteenth + sixteenth),
				new Vector2(tile_u * sixteenth, tile_v * sixteenth + sixteenth)
			};
		}

		#endregion
	}
}
