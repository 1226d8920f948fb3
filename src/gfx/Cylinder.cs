/*
 * Builds a closed cylinder standing on its local origin. The constructor works out one ring of rim
 * points in the XZ plane. Render then draws a bottom fan, a top fan made by lifting that ring by
 * Height, and a quad strip joining the two rings, all in the one Color set at construction.
 */
using Bullet.sys;

namespace Bullet.gfx
{
	public class Cylinder : GameObject
	{
		private Bullet.sys.Vector[] verts;

		public int Segments;
		public float Height;
		public Bullet.sys.Vector Color;

		/// <summary>
		/// segments must be at least 1, since index 1 is written. Calc.Init must have run, because
		/// Calc.Rand reads the generator that Init creates with seed 1.
		/// </summary>
		public Cylinder(GameObject parent, int segments, float radius, float height) : base(parent)
		{
			Segments = segments;
			Height = height;
			verts = new Vector[segments + 1];
			verts[0] = Vector.Zero;
			verts[1] = new Vector(0, height, 0);
			// Slots 1 to segments hold rim points at 360/segments*i degrees; with 4 segments that
			// is 90, 180, 270 and 360.
			for(int i = 1; i < segments + 1; i++)
			{
				// Float division, so the last rim point lands on 360 degrees for any count.
				OpenTK.Vector3 v = OpenTK.Vector3.TransformNormal(OpenTK.Vector3.UnitZ, OpenTK.Matrix4.CreateRotationY((360f / segments * i) * Calc.Rad)) * radius;
				verts[i] = new Vector(v.X, v.Y, v.Z);
			}

			Color = new Vector(sys.Calc.Rand, sys.Calc.Rand, sys.Calc.Rand);
		}

		public override void Render()
		{
			Vector y = Vector.UnitY * Height;

			OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.BeginMode.TriangleFan);
			OpenTK.Graphics.OpenGL.GL.Color3(Color);
			OpenTK.Graphics.OpenGL.GL.Vertex3(verts[0]);
			// Render reads Segments, so it must not exceed the count the verts array was built
			// for.
			for (int i = 1; i < Segments + 1; i++)
			{
				OpenTK.Graphics.OpenGL.GL.Vertex3(verts[i]);
			}
			// Repeating the first rim point closes the fan.
			OpenTK.Graphics.OpenGL.GL.Vertex3(verts[1]);
			OpenTK.Graphics.OpenGL.GL.End();

			OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.BeginMode.TriangleFan);
			OpenTK.Graphics.OpenGL.GL.Vertex3(verts[0] + y);
			for (int i = 1; i < Segments + 1; i++)
			{
				OpenTK.Graphics.OpenGL.GL.Vertex3(verts[i] + y);
			}
			OpenTK.Graphics.OpenGL.GL.Vertex3(verts[1] + y);
			OpenTK.Graphics.OpenGL.GL.End();

			OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.BeginMode.QuadStrip);
			for (int i = 1; i < Segments + 1; i++)
			{
				OpenTK.Graphics.OpenGL.GL.Vertex3(verts[i]);
				OpenTK.Graphics.OpenGL.GL.Vertex3(verts[i] + y);
			}
			OpenTK.Graphics.OpenGL.GL.Vertex3(verts[1]);
			OpenTK.Graphics.OpenGL.GL.Vertex3(verts[1] + y);
			OpenTK.Graphics.OpenGL.GL.End();
		}
	}
}
