using System;
using OpenTK;

namespace Bullet.sys
{
	/// <summary>
	///  A class that provides an encapsulation of other commonly used
	///  math tools.
	/// </summary>
	public class Calc
	{
		/// <summary>
		/// Single-precision approximation of pi; Rad and Deg below are derived from it, so changing
		/// it changes every degree conversion.
		/// </summary>
		public const float PI = 3.14159265f;
		/// <summary>
		/// The smallest positive float value.
		/// </summary>
		public const float Epsilon = float.Epsilon;
		/// <summary>
		/// Converts a degree value to radians.
		/// </summary>
		public const float Rad = PI / 180;
		/// <summary>
		/// Converts a radian value to degrees.
		/// </summary>
		public const float Deg = 180 / PI;

		/// <summary>
		/// Providing a random static variable.
		/// </summary>
		static System.Random rnd;
		/// <summary>
		/// Gets the next random float.
		/// </summary>
		public static float Rand
		{
			// Throws if Init has not been called first, because rnd is only assigned there.
			get { return (float)rnd.NextDouble(); }
		}

		/// <summary>
		/// Creates a random class that allows for predictability if needed.
		/// </summary>
		public static void Init()
		{
			// A fixed seed of 1 makes every run produce the same sequence of random values,
			// including Cylinder colours and random directions.
			rnd = new Random(1);
		}

		/// <summary>
		/// Multiplies a vector and a matrix.
		/// </summary>
		/// <param name="world">The matrix to multiply by.</param>
		/// <returns>Returns the multiplied vector.</returns>
		public static Vector Project(Matrix world)
		{
			// Projects the world matrix's origin, which gives the screen position of the object's
			// translation.
			return Project(Vector.Zero, world);
		}

		/// <summary>
		/// Multiplies a vector and a matrix.
		/// </summary>
		/// <param name="source">The Vector to multiply.</param>
		/// <param name="world">The matrix to multiply by.</param>
		/// <returns>Returns the multiplied vector.</returns>
		public static Vector Project(Vector source, Matrix world)
		{
			float minZ = 0;
			float maxZ = 1;
			// Depends on Game.CurrentScene and its camera being set; calling this before a scene
			// exists fails.
			Matrix view = Game.CurrentScene.Camera.Transform;
			Matrix projection = Game.CurrentScene.Camera.Projection;

			// Row-vector convention: world, then view, then projection. Reversing the order gives
			// a different transform.
			Matrix matrix = Matrix.Mul(Matrix.Mul(world, view), projection);
			Vector vector = Calc.Transform(source, matrix);
			// This is the clip-space W component, taken from the fourth column of the combined
			// matrix.
			float a = (((source.X * matrix.M03) + (source.Y * matrix.M13)) + (source.Z * matrix.M23)) + matrix.M33;

			// The divide is skipped when W is effectively 1, as with orthographic projections. A W
			// of 0 is not guarded and yields infinities.
			if (!Calc.Equal(a, 1f))
			{
				vector /= a;
			}
			// Maps NDC -1..1 onto 0..OrthoWidth. For example, NDC x 0 gives OrthoWidth / 2.
			vector.X = (((vector.X + 1f) * 0.5f) * Settings.OrthoWidth) + 0;
			// Y is negated because screen rows grow downward while NDC y grows upward. NDC y 1
			// gives row 0.
			vector.Y = (((-vector.Y + 1f) * 0.5f) * Settings.OrthoHeight) + 0;
			// With minZ 0 and maxZ 1, depth passes through unchanged.
			vector.Z = (vector.Z * (maxZ - minZ)) + minZ;
			return vector;
		}

		/// <summary>
		/// Builds a picking ray from the camera position through the given screen point.
		/// </summary>
		public static Ray ScreenToWorld(Vector2 source)
		{
			Vector origin = Game.CurrentScene.Camera.Position;

			Matrix mModel = Game.CurrentScene.CurrentMatrix;

			Vector Near, Far;

			// Screen Y is flipped with Settings.Height because OpenGL window coordinates start at
			// the bottom-left corner.
			UnProject(new Vector(source.X, Settings.Height - source.Y, Game.CurrentScene.Camera.Near), mModel, Matrix.Mul(Game.CurrentScene.Camera.Transform, Game.CurrentScene.Camera.Projection), out Near);

			UnProject(new Vector(source.X, Settings.Height - source.Y, Game.CurrentScene.Camera.Far), mModel, Matrix.Mul(Game.CurrentScene.Camera.Transform, Game.CurrentScene.Camera.Projection), out Far);

			// As window depths, Camera.Near lands in front of the camera and Camera.Far past the
			// far plane, which comes out just behind it, so Near minus Far points into the scene.
			Vector direction = (Near - Far).Normalize();

			return new Ray(origin, direction);
		}

		/// <summary>
		/// Returns 0 and sets result to zero when the inverted transform yields W of 0; otherwise
		/// it returns 1.
		/// </summary>
		public static int UnProject(Vector position, Matrix modelMatrix, Matrix projMatrix, out Vector result)
		{
			int[] viewport = new int[4];
			float x, y;
			// Reads the live GL viewport, so it must be called on the thread that owns the GL
			// context.
			OpenTK.Graphics.OpenGL.GL.GetInteger(OpenTK.Graphics.OpenGL.GetPName.Viewport, viewport);

			//Modelview * Projection
			Matrix mvp = Matrix.Mul(modelMatrix, projMatrix);

			//Invert it
			mvp = Matrix.Invert(mvp);
			OpenTK.Vector4 source = new OpenTK.Vector4();
			//Fill vector with vertex
			source.X = position.X;
			source.Y = position.Y;
			source.Z = position.Z;
			source.W = 1;

			// Window coordinates become 0..1 relative to the viewport; a zero-sized viewport
			// divides by zero.
			x = ((source.X - viewport[0]) / viewport[2]);
			y = ((source.Y - viewport[1]) / viewport[3]);

			source.X = x * 2 - 1;
			source.Y = y * 2 - 1;
			// The depth is expected in 0..1 and mapped to NDC -1..1. Camera.Near and Camera.Far
			// are passed straight in as depth values.
			source.Z = source.Z * 2 - 1;


			// Multiplies by the inverted model-projection matrix to get back homogeneous world
			// coordinates.
			OpenTK.Vector4 final = Transform(source, mvp);

			if (final.W == 0.0)
			{
				result = Vector.Zero;
				return 0;
			}

			final.X /= final.W;
			final.Y /= final.W;
			final.Z /= final.W;

			result = new Vector(final.X, final.Y, final.Z);

			return 1;
		}

		/// <summary>
		/// Defines an int in a range.
		/// </summary>
		/// <param name="value">The value to clamp</param>
		/// <param name="min">The minimum value</param>
		/// <param name="max">The maximum value</param>
		/// <returns>The value of value if it is between the bounds, if not the proper bound.</returns>
		public static int Clamp(int value, int min, int max)
		{
			// Bounds are checked inclusively, and min is tested first, so min wins if min is
			// greater than max.
			if (value <= min)
				return min;
			if (value >= max)
				return max;
			return value;
		}

		/// <summary>
		/// Defines an float in a range.
		/// </summary>
		/// <param name="value">The value to clamp</param>
		/// <param name="min">The minimum value</param>
		/// <param name="max">The maximum value</param>
		/// <returns>The value of value if it is between the bounds, if not the proper bound.</returns>
		public static float Clamp(float value, float min, float max)
		{
			if (value <= min)
				return min;
			if (value >= max)
				return max;
			return value;
		}

		/// <summary>
		/// Gets the smaller of two ints.
		/// </summary>
		/// <param name="value">The value</param>
		/// <param name="min">The value to compare with</param>
		/// <returns>The min, if the value is not less than the min</returns>
		public static int Min(int value, int min)
		{
			// When the two values are equal, the second argument is returned.
			if (value >= min)
				return min;
			return value;
		}

		/// <summary>
		/// Gets the smaller of two floats.
		/// </summary>
		/// <param name="value">The value</param>
		/// <param name="min">The value to compare with</param>
		/// <returns>The min, if the value is not less than the min</returns>
		public static float Min(float value, float min)
		{
			if (value >= min)
				return min;
			return value;
		}

		/// <summary>
		/// Gets the larger of two ints.
		/// </summary>
		/// <param name="value">The value</param>
		/// <param name="max">The value to compare with</param>
		/// <returns>The max, if the value is not more than the max</returns>
		public static int Max(int value, int max)
		{
			if (value <= max)
				return max;
			return value;
		}

		/// <summary>
		/// Gets the larger of two floats.
		/// </summary>
		/// <param name="value">The value</param>
		/// <param name="max">The value to compare with</param>
		/// <returns>The max, if the value is not more than the max</returns>
		public static float Max(float value, float max)
		{
			if (value <= max)
				return max;
			return value;
		}

		/// <summary>
		/// Wraps min and max bounds to calculate a new value.
		/// </summary>
		/// <param name="value">The value to wrap</param>
		/// <param name="bound">The bounds to wrap within</param>
		/// <returns>Returns the wrapped value</returns>
		public static int Wrap(int value, int bound)
		{
			// Recursion adds bound repeatedly until value is non-negative. For example, Wrap(-3,
			// 5) gives 2. Large negative values recurse many times, and a bound of 0 throws on the
			// modulo.
			if (value < 0)
				return Wrap(value + bound, bound);
			return value % bound;
		}

		/// <summary>
		/// Checks an epsilon distance between a and b.
		/// </summary>
		/// <param name="a">The first value</param>
		/// <param name="b">The second value</param>
		/// <returns>Returns whether the values are within epsilon distance</returns>
		private static bool Equal(float a, float b)
		{
			float sub = a - b;
			// With Epsilon at the smallest denormal, this is true only when the values are identical
			// or differ by one denormal step.
			return -Epsilon <= sub && sub <= Epsilon;
		}

		/// <summary>
		/// Gets the absolute value of a float value, based on 0
		/// </summary>
		/// <param name="f">The float value to check</param>
		/// <returns>Returns the absolute value</returns>
		public static float Abs(float f)
		{
			if (f < 0)
				return -f;
			return f;
		}

		/// <summary>
		/// Wraps the Math.Sin method to simply use a float
		/// </summary>
		/// <param name="x">The number to take the sin of.</param>
		/// <returns>Returns the sin of the valie.</returns>
		public static float Sin(float x)
		{
			return (float)Math.Sin(x);
		}

		/// <summary>
		/// Wraps the Math.Cos method to simply use a float
		/// </summary>
		/// <param name="x">The number to take the cos of.</param>
		/// <returns>Returns the cos of the valie.</returns>
		public static float Cos(float x)
		{
			return (float)Math.Cos(x);
		}

		/// <summary>
		/// Wraps the Math.Tan method to simply use a float
		/// </summary>
		/// <param name="x">The number to take the tan of.</param>
		/// <returns>Returns the tan of the valie.</returns>
		public static float Tan(float x)
		{
			return (float)Math.Tan(x);
		}

		/// <summary>
		/// Merges two Vectors.
		/// </summary>
		/// <param name="a">A multi-component vector. </param>
		/// <param name="b">The vector to multiply a by. </param>
		/// <returns>Returns a multi-component vector.</returns>
		public static Vector MergeVectors(Vector a, Vector b)
		{
			return new Vector(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
		}

		/// <summary>
		/// Merges two sets of vectors by multipling each vector together.
		/// </summary>
		/// <param name="a">The set of vectors.</param>
		/// <param name="b">The vector to multiple each vector by.</param>
		/// <returns>The new set of vectors.</returns>
		public static Vector[] MergeVectors(Vector[] a, Vector b)
		{
			Vector[] array = new Vector[a.Length];

			for (int i = 0; i < a.Length; i++)
			{
				array[i] = MergeVectors(a[i], b);
			}
			return array;
		}

		/// <summary>
		/// Shifts a set of vectors by adding the values once to each vector.
		/// </summary>
		/// <param name="a">The set of vectors.</param>
		/// <param name="b">The vector to add.</param>
		/// <returns>The new set of vectors.</returns>
		public static Vector[] ShiftVectors(Vector[] a, Vector b)
		{
			Vector[] array = new Vector[a.Length];

			for (int i = 0; i < a.Length; i++)
			{
				array[i] = a[i] + b;
			}
			return array;
		}

		/// <summary>
		/// Checks an epsilon distance between two vectors.
		/// </summary>
		/// <param name="v">Vector one</param>
		/// <param name="n">Vector two</param>
		/// <returns>Returns whether or not the two vectors are within epsilon distance</returns>
		public static bool EpsilonDistance(Vector v, Vector n)
		{
			// Compares the squared length against Epsilon itself, not Epsilon squared; in practice
			// this means an exact match.
			if ((v - n).LengthSquared < Epsilon)
				return true;
			return false;
		}

		/// <summary>
		/// Checks a distance between two vectors.
		/// </summary>
		/// <param name="v">Vector one</param>
		/// <param name="n">Vector two</param>
		/// <param name="distance">The distance they may be from each other</param>
		/// <returns>Returns whether or not the two vectors are within distance</returns>
		public static bool LessDistance(Vector v, Vector n, float distance)
		{
			// Squares the distance instead of taking a square root. The test is strict, so points
			// exactly at distance return false.
			if ((v - n).LengthSquared < distance * distance)
				return true;
			return false;
		}

		/// <summary>
		/// Bounces a vector off another vector.
		/// </summary>
		/// <param name="origin">The origin of the ball.</param>
		/// <param name="normal">The normal to bounce off.</param>
		/// <returns>Returns the new bounced of vector.</returns>
		public static Vector BounceOff(Vector origin, Vector normal)
		{
			// Reflects the direction about the normal in the XZ plane by rotating it by twice the
			// angle returned by AngleXZ. Y is left untouched.
			float angle = AngleXZ(origin, normal);
			return RotateY(origin, -angle * 2);
		}

		/// <summary>
		/// Squares a given value.
		/// </summary>
		/// <param name="value">The value to square</param>
		/// <returns>The squared value</returns>
		public static float Square(float value)
		{
			return value * value;
		}

		/// <summary>
		/// Returns a copy of the vector rotate around the Y axis by a specified amount.
		/// </summary>
		/// <param name="vector">The vector to rotate.</param>
		/// <param name="degrees">The amount to rotate the vector in degrees</param>
		/// <returns></returns>
		public static Vector RotateY(Vector vector, float degrees)
		{
			return Vector.Transform(vector, OpenTK.Matrix4.CreateRotationY(degrees * Rad));
		}

		/// <summary>
		/// Returns a copy of the vector rotate around the Y axis by a specified amount.
		/// </summary>
		/// <param name="vector">The vectors to rotate.</param>
		/// <param name="degrees">The amount to rotate the vector in degrees</param>
		/// <returns></returns>
		public static Vector[] RotateY(Vector[] vector, float degrees)
		{
			Vector[] array = new Vector[vector.Length];

			for (int i = 0; i < array.Length; i++)
			{
				array[i] = RotateY(vector[i], degrees);
			}
			return array;
		}

		/// <summary>
		/// Returns a copy of the vector rotate around the a specified axis by a specified amount.
		/// </summary>
		/// <param name="vector">The vector to rotate.</param>
		/// <param name="axis">The axis to rotate the vector around.</param>
		/// <param name="degrees">The amount to rotate the vector in degrees</param>
		/// <returns></returns>
		public static Vector Rotate(Vector vector, Vector axis, float degrees)
		{
			// Normalize works on the local copy of axis, so the caller's vector is unchanged.
			axis.Normalize();
			float angle = degrees * Rad;
			float sin = (float)Math.Sin(angle);
			float cos = (float)Math.Cos(angle);
			// Rodrigues' rotation formula, but using Cross(vector, axis) rather than Cross(axis,
			// vector), which sets the rotation sense. Zero degrees returns vector unchanged.
			return (vector * (cos)) + axis * Calc.DotProduct(axis, vector) * (1 - cos) + (Cross(vector, axis) * sin);
		}

		/// <summary>
		/// Checks the dot product between two Vectors.
		/// </summary>
		/// <param name="a">Vector one</param>
		/// <param name="b">Vector two</param>
		/// <returns>Returns the dot product</returns>
		public static float DotProduct(Vector a, Vector b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public static float DotProduct(Vector2 a, Vector2 b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		/// <summary>
		/// Returns of the cross of two vectors
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="vector2"></param>
		/// <returns></returns>
		public static Vector Cross(Vector vector, Vector vector2)
		{
			return new Vector(vector.Y * vector2.Z - vector.Z * vector2.Y,
				vector.Z * vector2.X - vector.X * vector2.Z,
				vector.X * vector2.Y - vector.Y * vector2.X);
		}

		/// <summary>
		/// Gets the angle XZ between two Vectors.
		/// </summary>
		/// <param name="v">Vector one</param>
		/// <param name="v2">Vector two</param>
		/// <returns>Returns the angle</returns>
		public static float AngleXZ(Vector v, Vector v2)
		{
			Vector2 a = new Vector2(v.X, v.Z);
			Vector2 b = new Vector2(v2.X, v2.Z);
			return Angle(a, b);
		}

		/// <summary>
		/// Tangent of a triangle from three vertices and their texture coordinates. Only the first
		/// three entries of each array are used.
		/// </summary>
		public static Vector TangentUniform(Vector[] vertices, Vector2[] texCoords, Vector normal)
		{
			Vector tangent;
			float v10x = vertices[1].X - vertices[0].X;
			float v20x = vertices[2].X - vertices[0].X;
			float v10y = vertices[1].Y - vertices[0].Y;
			float v20y = vertices[2].Y - vertices[0].Y;
			float v10z = vertices[1].Z - vertices[0].Z;
			float v20z = vertices[2].Z - vertices[0].Z;

			// texture coordinates
			float t10u = texCoords[1].X - texCoords[0].X;
			float t20u = texCoords[2].X - texCoords[0].X;
			float t10v = texCoords[1].Y - texCoords[0].Y;
			float t20v = texCoords[2].Y - texCoords[0].Y;

			// Inverse determinant of the UV edge matrix. Degenerate UVs, where the determinant is
			// 0, give infinity and a NaN tangent.
			float k = 1f / ((t10u * t20v) - (t20u * t10v));

			Vector vdirection = new Vector((t20v * v10x - t10v * v20x) * k, (t20v * v10y - t10v * v20y) * k, (t20v * v10z - t10v * v20z) * k);

			// Gram-Schmidt step that removes the normal component, so the tangent is perpendicular
			// to normal. normal is assumed to be unit length.
			tangent = (vdirection - normal * DotProduct(normal, vdirection)).Normalize();

			return tangent;
		}

		public static float Angle(Vector2 v, Vector2 v2)
		{
			// The slope-based angle only covers -90..90 degrees, so 180 is added when v2 lies
			// above v in Y to pick the other half-plane.
			int add = 0;

			if (v.Y < v2.Y)
				add = 180;

			// Uses the angle of the line from v to v2, not the angle between the two vectors.
			float a = ((float)Math.Atan((v2.X - v.X) / (v2.Y - v.Y))) * 180 / PI;

			// Returns 0 for 0/0 input, such as identical points. Infinities from atan cannot
			// occur, but the check is harmless.
			if (float.IsNaN(a) || float.IsInfinity(a)) return 0;

			// The final result is doubled; BounceOff relies on this scaling through its -angle *
			// 2.
			return (a + add) * 2;
		}

		public static Vector TransformNormal(Vector v, Matrix4 m)
		{
			OpenTK.Vector3 vector = new OpenTK.Vector3(v.X, v.Y, v.Z);
			vector = OpenTK.Vector3.TransformNormal(vector, m);
			return new Vector(vector.X, vector.Y, vector.Z);
		}

		/// <summary>
		/// Treats vec as a point with implicit w = 1, so translation applies. There is no
		/// perspective divide.
		/// </summary>
		public static Vector Transform(Vector vec, Matrix mat)
		{
			// vec * matrix
			return new Vector(
				vec.X * mat.M00 + vec.Y * mat.M10 + vec.Z * mat.M20 + 1f * mat.M30,
				vec.X * mat.M01 + vec.Y * mat.M11 + vec.Z * mat.M21 + 1f * mat.M31,
				vec.X * mat.M02 + vec.Y * mat.M12 + vec.Z * mat.M22 + 1 * mat.M32
				);
		}

		public static OpenTK.Vector4 Transform(OpenTK.Vector4 vec, Matrix mat)
		{
			// vec * matrix
			return new OpenTK.Vector4(
				vec.X * mat.M00 + vec.Y * mat.M10 + vec.Z * mat.M20 + vec.W * mat.M30,
				vec.X * mat.M01 + vec.Y * mat.M11 + vec.Z * mat.M21 + vec.W * mat.M31,
				vec.X * mat.M02 + vec.Y * mat.M12 + vec.Z * mat.M22 + vec.W * mat.M32,
				vec.X * mat.M03 + vec.Y * mat.M13 + vec.Z * mat.M23 + vec.W * mat.M33
				);
		}

		/// <summary>
		/// Scales every term, including translation, by weight, so the result equals weight times
		/// Transform(vec, mat).
		/// </summary>
		public static Vector Transform(Vector vec, Matrix mat, float weight)
		{
			// vec * matrix
			return new Vector(
				vec.X * mat.M00 * weight + vec.Y * mat.M10 * weight + vec.Z * mat.M20 * weight + 1f * mat.M30 * weight,
				vec.X * mat.M01 * weight + vec.Y * mat.M11 * weight + vec.Z * mat.M21 * weight + 1f * mat.M31 * weight,
				vec.X * mat.M02 * weight + vec.Y * mat.M12 * weight + vec.Z * mat.M22 * weight + 1 * mat.M32 * weight
				);
		}

		public static Matrix Lerp(Matrix start, Matrix target, float amount)
		{
			// amount is clamped to 0..1, so the result never extrapolates beyond start or target.
			amount = Calc.Clamp(amount, 0, 1f);
			// Element-wise interpolation. Blending two rotation matrices this way does not in
			// general give a rotation.
			start.M00 = start.M00 + (target.M00 - start.M00) * amount;
			start.M01 = start.M01 + (target.M01 - start.M01) * amount;
			start.M02 = start.M02 + (target.M02 - start.M02) * amount;
			start.M03 = start.M03 + (target.M03 - start.M03) * amount;

			start.M10 = start.M10 + (target.M10 - start.M10) * amount;
			start.M11 = start.M11 + (target.M11 - start.M11) * amount;
			start.M12 = start.M12 + (target.M12 - start.M12) * amount;
			start.M13 = start.M13 + (target.M13 - start.M13) * amount;

			start.M20 = start.M20 + (target.M20 - start.M20) * amount;
			start.M21 = start.M21 + (target.M21 - start.M21) * amount;
			start.M22 = start.M22 + (target.M22 - start.M22) * amount;
			start.M23 = start.M23 + (target.M23 - start.M23) * amount;

			start.M30 = start.M30 + (target.M30 - start.M30) * amount;
			start.M31 = start.M31 + (target.M31 - start.M31) * amount;
			start.M32 = start.M32 + (target.M32 - start.M32) * amount;
			start.M33 = start.M33 + (target.M33 - start.M33) * amount;
			return start;
		}

		public static Vector Lerp(Vector start, Vector target, float amount)
		{
			amount = Calc.Clamp(amount, 0, 1f);
			start.X = start.X + (target.X - start.X) * amount;
			start.Y = start.Y + (target.Y - start.Y) * amount;
			start.Z = start.Z + (target.Z - start.Z) * amount;

			return start;
		}

		/// <summary>
		/// Gets a random direction within the XZ plane
		/// </summary>
		public static Vector RandomDirectionXZ
		{
			get
			{
				// Components are drawn uniformly from -1..1 in a square, so diagonal directions
				// come up more often than axis ones. A zero vector cannot be normalized.
				Vector v = new Vector(Calc.Rand * 2f - 1, 0, Calc.Rand * 2 - 1);
				v.Normalize();
				return v;
			}
		}

		/// <summary>
		/// Returns a random direction
		/// </summary>
		public static Vector RandomDirection
		{
			get
			{
				// Sampling a cube, not a sphere, biases the distribution toward the corners.
				Vector v = new Vector(Calc.Rand * 2 - 1, Calc.Rand * 2 - 1, Calc.Rand * 2 - 1);
				v.Normalize();
				return v;
			}
		}

		/// <summary>
		/// Gets the square root of a value.
		/// </summary>
		/// <param name="val">value to get he square root of. </param>
		/// <returns>Returns the square root.</returns>
		public static float Sqrt(float val)
		{
			return (float)Math.Sqrt(val);
		}
	}
}
