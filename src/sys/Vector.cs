/*
 * Holds a 3D vector as a mutable struct with the arithmetic, equality and conversions used for
 * points, directions and vertex data. Operators always build new vectors, and only Normalize
 * changes the instance it is called on. Equality compares components exactly. Conversion to
 * float[] gives a fresh three-element array in X, Y, Z order.
 */
using System;

namespace Bullet.sys
{
    /// <summary>
    /// Three floats X, Y, Z in that order, so an array of vectors uploads as 12 bytes a vertex.
    /// </summary>
    public struct Vector
    {
        public float X;
        public float Y;
        public float Z;

        /// <summary>
        /// These are static readonly fields of a mutable struct, so calling Normalize on one of
        /// them works on a copy and the stored value stays unchanged.
        /// </summary>
        public static readonly Vector Zero = new Vector(0, 0, 0);
        public static readonly Vector One = new Vector(1, 1, 1);
        public static readonly Vector UnitX = new Vector(1, 0, 0);
        public static readonly Vector UnitY = new Vector(0, 1, 0);
        public static readonly Vector UnitZ = new Vector(0, 0, 1);

        public Vector(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// This is the sum of squares without the root: (3, 0, 4) gives 25, and Length takes its
        /// root, 5.
        /// </summary>
        public float LengthSquared { get { return X * X + Y * Y + Z * Z; } }
        public float Length { get { return Calc.Sqrt(LengthSquared); } }
        public Vector2 Xy { get { return new Vector2(X, Y); } }

        /// <summary>
        /// Changes this vector in place and returns a copy; a zero-length vector stays zero.
        /// </summary>
        public Vector Normalize()
        {
            // For (3, 0, 4) the length is 5, so the vector becomes (0.6, 0, 0.8). A zero length
            // returns before any division, so no NaN components appear and the instance keeps its
            // value.
            float len = Length;
            if (len == 0) return Zero;

            X /= len;
            Y /= len;
            Z /= len;
            return this;
        }

        /// <summary>
        /// Multiplies the vector, as a point, by an OpenTK matrix.
        /// </summary>
        public static Vector Transform(Vector v, OpenTK.Matrix4 m)
        {
            OpenTK.Vector3 r = OpenTK.Vector3.Transform(new OpenTK.Vector3(v.X, v.Y, v.Z), m);
            return new Vector(r.X, r.Y, r.Z);
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector operator -(Vector a)
        {
            return new Vector(-a.X, -a.Y, -a.Z);
        }

        public static Vector operator *(Vector a, float f)
        {
            return new Vector(a.X * f, a.Y * f, a.Z * f);
        }

        public static Vector operator *(float f, Vector a)
        {
            return a * f;
        }

        public static Vector operator /(Vector a, float f)
        {
            // Dividing by zero follows float rules and yields infinities or NaN rather than
            // throwing.
            return new Vector(a.X / f, a.Y / f, a.Z / f);
        }

        public static bool operator ==(Vector a, Vector b)
        {
            // The comparison is exact, so vectors that differ only by rounding are unequal, and a
            // vector with a NaN component is unequal even to itself.
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector a, Vector b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector && this == (Vector)obj;
        }

        public override int GetHashCode()
        {
            // Y is shifted left and Z right before the XOR, so the same three values in a
            // different order usually hash differently.
            return X.GetHashCode() ^ (Y.GetHashCode() << 2) ^ (Z.GetHashCode() >> 2);
        }

        public static implicit operator float[](Vector v)
        {
            return new float[] { v.X, v.Y, v.Z };
        }
    }
}
