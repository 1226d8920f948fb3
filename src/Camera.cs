using OpenTK.Graphics.OpenGL;
using Bullet.sys;

namespace Bullet
{
    /// <summary>
    /// The view and perspective of a scene, in Matrix's row-vector convention.
    /// </summary>
    public class Camera
    {
        public Vector Position;
        /// <summary>
        /// Degrees, applied X, then Y, then Z.
        /// </summary>
        public Vector Rotation;
        public float Near;
        public float Far;
        /// <summary>
        /// While set, Update puts the camera at AutoPosition.
        /// </summary>
        public bool Auto;
        public Vector AutoPosition;
        /// <summary>
        /// Units a second that the Move methods go.
        /// </summary>
        public float Speed = 5;

        private Matrix RotationMatrix
        {
            get { return Matrix.RotationX(Rotation.X * Calc.Rad) * Matrix.RotationY(Rotation.Y * Calc.Rad) * Matrix.RotationZ(Rotation.Z * Calc.Rad); }
        }

        /// <summary>
        /// The view matrix: the inverse of the camera's rotation, then its position.
        /// </summary>
        public Matrix Transform
        {
            get { return Matrix.Invert(RotationMatrix * Matrix.Translation(Position.X, Position.Y, Position.Z)); }
        }

        public Matrix Projection
        {
            get { return Matrix.From(OpenTK.Matrix4.CreatePerspectiveFieldOfView(Calc.PI / 4, Settings.Aspect, Near, Far)); }
        }

        /// <summary>
        /// Looks down -Z at the origin, where the start's scene stands.
        /// </summary>
        public void Init()
        {
            Position = new Vector(0, 1, 6);
            Rotation = Vector.Zero;
            Near = 0.1f;
            Far = 100;
        }

        /// <summary>
        /// Loads the projection and the view into GL, leaving the modelview matrix current.
        /// </summary>
        public void Update()
        {
            if (Auto)
                Position = AutoPosition;
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadMatrix((float[])Projection);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadMatrix((float[])Transform);
        }

        public void MoveForward() { Move(-Vector.UnitZ); }
        public void MoveBackward() { Move(Vector.UnitZ); }
        public void MoveLeft() { Move(-Vector.UnitX); }
        public void MoveRight() { Move(Vector.UnitX); }
        public void MoveUp() { Move(Vector.UnitY); }
        public void MoveDown() { Move(-Vector.UnitY); }

        /// <summary>
        /// Moves along one of the camera's own axes.
        /// </summary>
        private void Move(Vector axis)
        {
            Position += Calc.Transform(axis, RotationMatrix) * Speed * Time.Delta;
        }
    }
}
