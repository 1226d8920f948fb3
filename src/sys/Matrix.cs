namespace Bullet.sys
{
    /// <summary>
    /// A 4x4 matrix, M(row)(column), in the row-vector convention of Calc.Transform: v' = v * M,
    /// with the translation in M30, M31 and M32. Its fields in order, M00, M01, ... M33, are the
    /// array that GL is handed.
    /// </summary>
    public struct Matrix
    {
        public float M00, M01, M02, M03;
        public float M10, M11, M12, M13;
        public float M20, M21, M22, M23;
        public float M30, M31, M32, M33;

        public static readonly Matrix Identity = Scale(Vector.One);

        /// <summary>
        /// a, then b.
        /// </summary>
        public static Matrix Mul(Matrix a, Matrix b)
        {
            return From(To(a) * To(b));
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return Mul(a, b);
        }

        public static Matrix Scale(Vector scale)
        {
            return From(OpenTK.Matrix4.CreateScale(scale.X, scale.Y, scale.Z));
        }

        public static Matrix Translation(float x, float y, float z)
        {
            return From(OpenTK.Matrix4.CreateTranslation(x, y, z));
        }

        /// <summary>
        /// The rotations take radians.
        /// </summary>
        public static Matrix RotationX(float angle)
        {
            return From(OpenTK.Matrix4.CreateRotationX(angle));
        }

        public static Matrix RotationY(float angle)
        {
            return From(OpenTK.Matrix4.CreateRotationY(angle));
        }

        public static Matrix RotationZ(float angle)
        {
            return From(OpenTK.Matrix4.CreateRotationZ(angle));
        }

        public static Matrix Transpose(Matrix m)
        {
            return From(OpenTK.Matrix4.Transpose(To(m)));
        }

        public static Matrix Invert(Matrix m)
        {
            return From(OpenTK.Matrix4.Invert(To(m)));
        }

        /// <summary>
        /// Inverts this matrix in place.
        /// </summary>
        public void Invert()
        {
            this = Invert(this);
        }

        public static implicit operator float[](Matrix m)
        {
            return new float[] { m.M00, m.M01, m.M02, m.M03, m.M10, m.M11, m.M12, m.M13,
                m.M20, m.M21, m.M22, m.M23, m.M30, m.M31, m.M32, m.M33 };
        }

        /// <summary>
        /// OpenTK's Matrix4 keeps the same convention, so the fields map one to one.
        /// </summary>
        internal static Matrix From(OpenTK.Matrix4 m)
        {
            return new Matrix
            {
                M00 = m.M11, M01 = m.M12, M02 = m.M13, M03 = m.M14,
                M10 = m.M21, M11 = m.M22, M12 = m.M23, M13 = m.M24,
                M20 = m.M31, M21 = m.M32, M22 = m.M33, M23 = m.M34,
                M30 = m.M41, M31 = m.M42, M32 = m.M43, M33 = m.M44
            };
        }

        private static OpenTK.Matrix4 To(Matrix m)
        {
            return new OpenTK.Matrix4(m.M00, m.M01, m.M02, m.M03, m.M10, m.M11, m.M12, m.M13,
                m.M20, m.M21, m.M22, m.M23, m.M30, m.M31, m.M32, m.M33);
        }
    }
}
