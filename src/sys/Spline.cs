/*
 * A cubic Hermite spline through a list of points. After every AddPoint, each tangent is
 * recomputed as half the difference of its point's neighbours. Interpolate maps a parameter from 0
 * to 1 onto a segment index and a local fraction. It then evaluates the Hermite basis as a matrix
 * product with the segment's two end points and two tangents. A curve whose first and last points
 * are equal counts as closed, so both ends share one tangent. Render samples the curve in steps of
 * 0.001 as a white line strip and draws the points in red.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Bullet.sys;

namespace Bullet.sys
{
	public class Spline
	{
		private List<Vector> points;
		private List<Vector> tangents;
		private bool autoCalculateTangents;

		public int PointCount
		{
			get { return points.Count; }
		}

		public bool AutoTangnets
		{
			get { return autoCalculateTangents; }
			set { autoCalculateTangents = value; }
		}

		/// <summary>
		/// The rows hold the basis coefficients for t cubed, t squared, t and 1. Multiplied by the
		/// geometry rows p1, p2, t1 and t2, they give the curve.
		/// </summary>
		readonly Matrix4 hermitePoly = new Matrix4(
			2.0f, -2.0f, 1.0f, 1.0f,
		   -3.0f, 3.0f, -2.0f, -1.0f,
		   0.0f, 0.0f, 1.0f, 0.0f,
		   1.0f, 0.0f, 0.0f, 0.0f);

		public Spline()
		{
			points = new List<Vector>();
			tangents = new List<Vector>();
		}

		public void AddPoint(Vector point)
		{
			points.Add(point);
			RecalculateTangents();
		}
		public void Clear()
		{
			points.Clear();
			tangents.Clear();
		}
		public Vector GetPoint(int index)
		{
			if (index >= points.Count)
				return Vector.Zero;

			return points[index];
		}
		public Vector Interpolate(float dis)
		{
			// Maps 0 to 1 over all segments: with 4 points, 0.6 gives segment 1 at local 0.8.
			float frac = dis * (points.Count - 1);
			int i = (int)frac;
			dis = frac - i;
			return Interpolate(i, dis);
		}
		public Vector Interpolate(int index, float dis)
		{
			// With no points there is nothing to follow.
			if (points.Count == 0)
				return Vector.Zero;

			// The last point starts no segment. With 4 points, Interpolate(1) makes frac 3, so
			// index 3 returns here.
			if (index + 1 == points.Count)
				return points[index];

			if (dis == 0)
				return points[index];

			if (dis == 1)
				return points[index + 1];

			float dis_pow2 = dis * dis;
			float dis_pow3 = dis_pow2 * dis;

			Vector4 h = new Vector4(dis_pow3, dis_pow2, dis, 1.0f);
			Vector p1 = points[index];
			Vector p2 = points[index+1];
			Vector t1 = tangents[index];
			Vector t2 = tangents[index + 1];

			Matrix4 g = new Matrix4(
				new Vector4(p1.X, p1.Y, p1.Z, 1),
				new Vector4(p2.X, p2.Y, p2.Z, 1),
				new Vector4(t1.X, t1.Y, t1.Z, 1),
				new Vector4(t2.X, t2.Y, t2.Z, 1));

			Vector3 v = MatrixByVector4((hermitePoly * g), h).Xyz;

			return new Vector(v.X, v.Y, v.Z);
		}

		/// <summary>
		/// Treats v as a row vector: each output component is v summed against one matrix column.
		/// </summary>
		private Vector4 MatrixByVector4(Matrix4 m, Vector4 v)
		{
			Vector4 s = new Vector4();
			s.X = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41;
			s.Y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42;
			s.Z = v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43;
			s.W = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44;
			return s;
		}
		public void RecalculateTangents()
		{
			tangents.Clear();

			int i;
			int k = points.Count;

			// With fewer than two points the tangent list stays empty. Interpolate never reads it
			// then, because a single point returns at the last-point check.
			if (k < 2)
				return;
			bool closed;

			if (points[0] == points[k - 1])
				closed = true;
			else
				closed = false;

			for (i = 0; i < k; i++)
			{
				if (i == 0)
				{
					if (closed)
						tangents.Add(0.5f * (points[1] - points[k - 2]));
					else
						tangents.Add(0.5f * (points[1] - points[0]));
				}
				else if (i == k - 1)
				{
					if (closed)
						tangents.Add(tangents[0]);
					else
						tangents.Add(0.5f * (points[i] - points[i - 1]));
				}
				else
				{
					tangents.Add(0.5f * (points[i + 1] - points[i - 1]));
				}
			}
		}

		public void Render()
		{
			GL.Color3(1.0f, 1.0f, 1.0f);
			GL.Begin(BeginMode.LineStrip);
			for (float dis = 0; dis <= 1; dis += 0.001f)
			{
				GL.Vertex3(Interpolate(dis));
			}
			GL.End();

			GL.Color3(1.0f, 0f, 0f);

			GL.PointSize(10);
			GL.Begin(BeginMode.Points);
			for (int i = 0; i < PointCount; i++)
			{
				GL.Vertex3(GetPoint(i));
			}
			GL.End();
		}
	}
}
