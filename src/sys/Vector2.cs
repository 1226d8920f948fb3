/*
 * A two-float vector with a fixed memory layout: x at byte 0 and y at byte 4. Its operators return
 * new values, and only Normalize changes the instance in place. It converts to a new float array
 * and lifts into the three-component Vector on either the XY or the XZ plane.
 */
using System;
using System.Runtime.InteropServices;

namespace Bullet.sys
{
    [StructLayout(LayoutKind.Explicit)]
    public struct Vector2
    {
        [FieldOffsetAttribute(0)]
        private float x;
        [FieldOffsetAttribute(4)]
        private float y;

        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        /// <summary>
        /// Z is another name for y, just as Xz puts y into the third component.
        /// </summary>
        public float Z { get { return y; } set { y = value; } }
        /// <summary>
        /// Each read builds a new array, so writing to that array leaves the vector unchanged.
        /// </summary>
        public float[] Array { get { return new float[2] { x,y }; } }
        public Vector Xy { get { return new Vector(x,y,0); } }
        public Vector Xz { get { return new Vector(x,0,y); } }
        public float LengthSquared { get { return Calc.Square(x) + Calc.Square(y); } }
        public float Length { get { return Calc.Sqrt(LengthSquared); } }
        public static readonly Vector2 Zero = new Vector2(0f);
        public static readonly Vector2 UnitX = new Vector2(1, 0);
        public static readonly Vector2 UnitY = new Vector2(0, 1);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        public Vector2(float allValues)
        {
            this.x = this.y = allValues;
        }

        public static Vector2 operator +(Vector2 val1, Vector2 val2)
        {
            return new Vector2(val1.X + val2.X, val1.Y + val2.Y);
        }
        
        public static Vector2 operator -(Vector2 val1, Vector2 val2)
        {
            return new Vector2(val1.X - val2.X, val1.Y - val2.Y);
        }
        public static Vector2 operator -(Vector2 val1)
        {
            return new Vector2(-val1.X, -val1.Y);
        }
        public static Vector2 operator *(Vector2 val1, float val2)
        {
            return new Vector2(val1.X * val2, val1.Y * val2);
        }

        public static Vector2 operator *(float val2, Vector2 val1)
        {
            return new Vector2(val1.X * val2, val1.Y * val2);
        }

        public static implicit operator float[](Vector2 v)
        {
            return v.Array;
        }


        public Vector2 Normalize()
        {
            float len = Length;
            // A zero vector returns Zero instead of dividing by zero, and this instance is left as
            // it was.
            if (len == 0) return Zero;

            x /= len;
            y /= len;
            // The instance is changed, and a copy is returned. For example, (3,4) has length 5 and
            // becomes (0.6,0.8).
            return this;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }


    }
}
