/*
 * A drag handle that moves an object along one axis with the left mouse button. Draw projects the
 * tip of each local axis to the screen. When the cursor is within 10 units of a tip and no other
 * axis is active, it sets that axis flag and draws the point white instead of orange. While the
 * button is held and the mouse has moved, Update casts a ray from the cursor onto a plane through
 * the saved start position and moves only along the flagged axis. Releasing the button clears the
 * flags and saves the new start position. Render draws the three axis lines.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Windows.Forms;
using Bullet.sys;
using Bullet;
using Bullet.gfx;

namespace Bullet.sys.Manipulators
{
	public class VectorEditor : GameObject
	{
		private bool moveX;
		private bool moveY;
		private bool moveZ;

		private Vector prevPosition;

		/// <summary>
		/// True on every frame the left button is held, even when the mouse has not moved. False
		/// otherwise.
		/// </summary>
		public bool Changed;

		public VectorEditor()
			: base(null) { }

		public override void Load()
		{
			base.Load();
		}
		public override void Update()
		{
			base.Update();

			if (Input.Get(MouseButtons.Left))
			{
				if (!Calc.EpsilonDistance(Input.Delta.Xy, Vector.Zero))
				{
					Vector intersection = new Vector();

					Vector deltaY = Calc.Transform(Input.Delta.Xy, Camera.Transform) - Position;

					if (moveX)
					{
						Intersection3d.RayToPlane(Calc.ScreenToWorld(Input.Position), new Plane(Vector.UnitY, prevPosition), ref intersection);
						Position = prevPosition + new Vector(intersection.X - prevPosition.X - 1, 0f, 0f);
					}

					if (moveY)
					{
						Intersection3d.RayToPlane(Calc.ScreenToWorld(Input.Position), new Plane(Vector.UnitZ, prevPosition), ref intersection);
						Position = prevPosition + new Vector(0f, intersection.Y - prevPosition.Y - 1, 0f);
					}

					if (moveZ)
					{
						Intersection3d.RayToPlane(Calc.ScreenToWorld(Input.Position), new Plane(Vector.UnitY, prevPosition), ref intersection);
						Position = prevPosition + new Vector(0, 0f, intersection.Z - prevPosition.Z - 1);
					}
				}
				Changed = true;

			}
			else
			{
				moveZ = moveY = moveX = false;
				// Saved on release, so each drag is measured from where the object stood when the
				// button was last released.
				prevPosition = Position;
				Changed = false;
			}
		}
		public override void Render()
		{
			GL.LineWidth(2f);
			GL.Begin(BeginMode.Lines);
			GL.Color3(Colors.Red);
			GL.Vertex3(Vector.Zero);
			GL.Vertex3(Vector.UnitX);
			GL.Color3(Colors.Green);
			GL.Vertex3(Vector.Zero);
			GL.Vertex3(Vector.UnitY);
			GL.Color3(Colors.Blue);
			GL.Vertex3(Vector.Zero);
			GL.Vertex3(Vector.UnitZ);
			GL.End();
			GL.LineWidth(1f);
			base.Render();
		}
		public override void Draw()
		{
			base.Draw();
			GL.PointSize(5f);
			GL.Begin(BeginMode.Points);

			Vector pos = Calc.Project(Vector.UnitX, Transform);
			if (!moveZ && !moveY && Calc.LessDistance(Input.Position.Xy, pos, 10f))
			{
				moveX = true;
				GL.Color3(Colors.White);
			}
			else
				GL.Color3(Colors.Orange);
			GL.Vertex2(pos.Xy);

			pos = Calc.Project(Vector.UnitY, Transform);
			if (!moveX && !moveZ && Calc.LessDistance(Input.Position.Xy, pos, 10f))
			{
				moveY = true;
				GL.Color3(Colors.White);
			}
			else
				GL.Color3(Colors.Orange);
			GL.Vertex2(pos.Xy);

			pos = Calc.Project(Vector.UnitZ, Transform);
			if (!moveX && !moveY && Calc.LessDistance(Input.Position.Xy, pos, 10f))
			{
				moveZ = true;
				GL.Color3(Colors.White);
			}
			else
				GL.Color3(Colors.Orange);
			GL.Vertex2(pos.Xy);


			GL.End();
			GL.PointSize(1f);
		}


	}

}
