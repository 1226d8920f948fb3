/*
 * Checks the numeric helpers in Calc, Vector and Matrix, ray-plane intersection and Perlin noise
 * with small worked inputs. Near comparisons are used where trigonometry or division brings
 * rounding, and exact equality where float results are exact. Several tests pin down conventions:
 * the rotation sense, that Matrix products apply the left factor first, and that vectors transform
 * as points including translation.
 */
using System;
using Bullet.sys;
using Xunit;

namespace Bullet.Tests
{
    public class MathTests
    {
        [Fact]
        public void ClampMinMaxAndWrapKeepValuesInRange()
        {
            // Bounds are inclusive: 5 becomes 3, -1 becomes 0, and 2 stays 2.
            Assert.Equal(new[] { 3, 0, 2 }, new[] { Calc.Clamp(5, 0, 3), Calc.Clamp(-1, 0, 3), Calc.Clamp(2, 0, 3) });
            Assert.Equal(new[] { 1f, 0.5f }, new[] { Calc.Clamp(1.5f, 0f, 1f), Calc.Clamp(0.5f, 0f, 1f) });
            Assert.Equal(new[] { 1, 1, 2, 2 }, new[] { Calc.Min(2, 1), Calc.Min(1, 2), Calc.Max(1, 2), Calc.Max(2, 1) });
            Assert.Equal(new[] { 1f, 2f }, new[] { Calc.Min(2f, 1f), Calc.Max(1f, 2f) });
            // Wrap maps into 0 up to 5 for negatives too: -3 + 5 = 2, 7 - 5 = 2, and -13 + 15 = 2.
            Assert.Equal(new[] { 2, 2, 2 }, new[] { Calc.Wrap(-3, 5), Calc.Wrap(7, 5), Calc.Wrap(-13, 5) });
        }

        [Fact]
        public void RotationsCrossAndDotFollowTheirSense()
        {
            Harness.Near(Vector.UnitX, Calc.RotateY(Vector.UnitZ, 90));
            // The axis length does not matter, so rotating UnitX 90 degrees about 3 × UnitZ still
            // gives -UnitY, and a zero angle leaves a vector unchanged.
            Harness.Near(-Vector.UnitY, Calc.Rotate(Vector.UnitX, Vector.UnitZ * 3, 90));
            Harness.Near(new Vector(1, 2, 3), Calc.Rotate(new Vector(1, 2, 3), Vector.UnitY, 0));
            Assert.Equal(Vector.UnitZ, Calc.Cross(Vector.UnitX, Vector.UnitY));
            // 1×4 + 2×5 + 3×6 = 32, and in 2D 1×3 + 2×4 = 11.
            Assert.Equal(32, Calc.DotProduct(new Vector(1, 2, 3), new Vector(4, 5, 6)));
            Assert.Equal(11, Calc.DotProduct(new Vector2(1, 2), new Vector2(3, 4)));
        }

        [Fact]
        public void LerpClampsItsAmount()
        {
            Vector target = new Vector(8, 0, -4);
            // A quarter of (8, 0, -4) is (2, 0, -1). Amounts of 2 and -1 clamp to 1 and 0, giving
            // the target and the start.
            Harness.Near(new Vector(2, 0, -1), Calc.Lerp(Vector.Zero, target, 0.25f));
            Harness.Near(target, Calc.Lerp(Vector.Zero, target, 2));
            Harness.Near(Vector.Zero, Calc.Lerp(Vector.Zero, target, -1));
            // Scaling after the translation puts 4 × 3 = 12 in M30, and halfway from identity
            // gives 6. M00 goes from 1 to 3, halfway 2, and M33 stays 1.
            Matrix half = Calc.Lerp(Matrix.Identity, Matrix.Translation(4, 0, 0) * Matrix.Scale(new Vector(3, 3, 3)), 0.5f);
            Assert.Equal(new[] { 6f, 2f, 1f }, new[] { half.M30, half.M00, half.M33 });
        }

        [Fact]
        public void TangentFollowsTheTextureU()
        {
            Vector[] triangle = { Vector.Zero, new Vector(0, 2, 0), new Vector(-2, 0, 0) };
            Vector2[] uv = { Vector2.Zero, new Vector2(1, 0), new Vector2(0, 1) };
            // The edge (0, 2, 0) covers u from 0 to 1 with v unchanged, so the tangent is that
            // edge's direction, UnitY.
            Harness.Near(Vector.UnitY, Calc.TangentUniform(triangle, uv, Vector.UnitZ));
        }

        [Fact]
        public void AngleAndBounceOff()
        {
            Assert.Equal(0, Calc.Angle(new Vector2(1, 1), new Vector2(1, 1)));
            Assert.Equal(360, Calc.Angle(Vector2.Zero, Vector2.UnitY), 3);
            Assert.Equal(-90, Calc.Angle(Vector2.UnitY, Vector2.UnitX), 3);
            Harness.Near(-Vector.UnitX, Calc.BounceOff(Vector.UnitX, Vector.UnitZ));
        }

        [Fact]
        public void TransformTreatsVectorsAsPoints()
        {
            Matrix m = Matrix.Scale(new Vector(2, 2, 2)) * Matrix.Translation(1, 0, 0);
            // Scale then translate: (1, 2, 3) becomes (2, 4, 6) and then (3, 4, 6).
            Harness.Near(new Vector(3, 4, 6), Calc.Transform(new Vector(1, 2, 3), m));
            Harness.Near(new Vector(1.5f, 2, 3), Calc.Transform(new Vector(1, 2, 3), m, 0.5f));
            // With w = 0 the translation drops out and only the scale applies, giving (2, 4, 6,
            // 0).
            OpenTK.Vector4 direction = Calc.Transform(new OpenTK.Vector4(1, 2, 3, 0), m);
            Assert.Equal(new OpenTK.Vector4(2, 4, 6, 0), direction);
            // The comparison is strict, so a distance of exactly 1 is not less than 1.
            Assert.True(Calc.LessDistance(Vector.Zero, Vector.UnitX, 1.01f));
            Assert.False(Calc.LessDistance(Vector.Zero, Vector.UnitX, 1f));
            Assert.True(Calc.EpsilonDistance(Vector.UnitX, Vector.UnitX));
        }

        [Fact]
        public void VectorArithmetic()
        {
            Vector a = new Vector(1, 2, 3);
            Assert.Equal(new Vector(2, 3, 4), a + Vector.One);
            Assert.Equal(new Vector(0, 1, 2), a - Vector.One);
            Assert.Equal(new Vector(-1, -2, -3), -a);
            Assert.Equal(new Vector(2, 4, 6), a * 2);
            Assert.Equal(a * 2, 2 * a);
            Assert.Equal(new Vector(0.5f, 1, 1.5f), a / 2);
            Assert.True(a != Vector.One && a == new Vector(1, 2, 3));
            Assert.Equal(new Vector(1, 2, 3).GetHashCode(), a.GetHashCode());
            Assert.Equal(new[] { 1f, 2f, 3f }, (float[])a);
            Assert.Equal(new Vector2(1, 2), a.Xy);

            Vector v = new Vector(3, 0, 4);
            // (3, 0, 4) has length 5, so Normalize changes v itself to (0.6, 0, 0.8) and returns
            // the same value.
            Vector returned = v.Normalize();
            Assert.Equal(new Vector(0.6f, 0, 0.8f), v);
            Assert.Equal(v, returned);
            Vector zero = Vector.Zero;
            // A zero vector normalizes to zero and the variable keeps its value.
            Assert.Equal(Vector.Zero, zero.Normalize());
            Assert.Equal(Vector.Zero, zero);
        }

        [Fact]
        public void MatrixAppliesLeftThenRight()
        {
            // UnitX scaled first and then shifted gives 3. Mul with the translation first gives (1
            // + 1) × 2 = 4.
            Harness.Near(new Vector(3, 0, 0), Calc.Transform(Vector.UnitX, Matrix.Scale(new Vector(2, 2, 2)) * Matrix.Translation(1, 0, 0)));
            Harness.Near(new Vector(4, 0, 0), Calc.Transform(Vector.UnitX, Matrix.Mul(Matrix.Translation(1, 0, 0), Matrix.Scale(new Vector(2, 2, 2)))));
            // Quarter turns: about Z, X goes to Y; about X, Y goes to Z; about Y by minus a
            // quarter, Z goes to -X.
            Harness.Near(Vector.UnitY, Calc.Transform(Vector.UnitX, Matrix.RotationZ(Calc.PI / 2)));
            Harness.Near(Vector.UnitZ, Calc.Transform(Vector.UnitY, Matrix.RotationX(Calc.PI / 2)));
            Harness.Near(-Vector.UnitX, Calc.Transform(Vector.UnitZ, Matrix.RotationY(-Calc.PI / 2)));
        }

        [Fact]
        public void MatrixInvertsAndTransposes()
        {
            Matrix m = Matrix.RotationY(0.3f) * Matrix.Translation(1, 2, 3);
            Vector p = new Vector(4, 5, 6);
            // Transforming by m and then by its inverse returns p, and the instance Invert must
            // give the same matrix as the static one.
            Harness.Near(p, Calc.Transform(Calc.Transform(p, m), Matrix.Invert(m)));
            Matrix inverted = m;
            inverted.Invert();
            Assert.Equal(Matrix.Invert(m), inverted);

            // Transposing moves the translation from row 3 into column 3 and leaves M30 at zero.
            Matrix t = Matrix.Transpose(Matrix.Translation(1, 2, 3));
            Assert.Equal(new[] { 1f, 2f, 3f, 0f }, new[] { t.M03, t.M13, t.M23, t.M30 });
            // As a float array the translation sits at indices 12 to 14 with 1 at 15, the
            // column-major layout OpenGL reads.
            float[] gl = Matrix.Translation(1, 2, 3);
            Assert.Equal(new[] { 1f, 2f, 3f, 1f }, new[] { gl[12], gl[13], gl[14], gl[15] });
        }

        [Fact]
        public void RayMeetsAPlaneAlongItsLine()
        {
            // This is the plane y = 1: normal UnitY through (5, 1, 5).
            Plane floor = new Plane(Vector.UnitY, new Vector(5, 1, 5));
            Vector hit = Vector.Zero;
            Assert.True(Intersection3d.RayToPlane(new Ray(new Vector(2, 5, 0), new Vector(0, -2, 0)), floor, ref hit));
            Assert.Equal(new Vector(2, 1, 0), hit);
            // The hit counts anywhere on the line. From (0, 5, 0) along (1, 1, 0), y reaches 1 at
            // t = -4, behind the origin, giving (-4, 1, 0).
            Assert.True(Intersection3d.RayToPlane(new Ray(new Vector(0, 5, 0), new Vector(1, 1, 0)), floor, ref hit));
            Assert.Equal(new Vector(-4, 1, 0), hit);
            // A ray parallel to the plane returns false and leaves hit at its previous value.
            Assert.False(Intersection3d.RayToPlane(new Ray(Vector.Zero, Vector.UnitX), floor, ref hit));
            Assert.Equal(new Vector(-4, 1, 0), hit);
        }

        [Fact]
        public void PerlinNoiseIsSeededAndSpreadsAroundAHalf()
        {
            // Two generators have equal arguments, and a third differs only in its first argument.
            Perlin noise = new Perlin(12, 16, 0.8f, 6), same = new Perlin(12, 16, 0.8f, 6), other = new Perlin(13, 16, 0.8f, 6);
            float sum = 0, min = 1, max = 0;
            int differs = 0;
            for (int i = 0; i < 1000; i++)
            {
                // x, y and z step through 0 to 1 at different rates, 1, 7 and 13 thousandths per
                // step, with y and z wrapping back below 1.
                float x = i / 1000f, y = (i * 7 % 1000) / 1000f, z = (i * 13 % 1000) / 1000f;
                float n = noise.Get(x, y, z);
                Assert.Equal(n, same.Get(x, y, z));
                if (Math.Abs(n - other.Get(x, y, z)) > 0.01f)
                    differs++;
                sum += n;
                min = Math.Min(min, n);
                max = Math.Max(max, n);
            }
            // The mean must sit near 0.5, and samples must reach below 0.4 and above 0.6. More
            // than half must also differ from the other generator by over 0.01.
            Assert.InRange(sum / 1000, 0.45f, 0.55f);
            Assert.InRange(min, 0, 0.4f);
            Assert.InRange(max, 0.6f, 1);
            Assert.True(differs > 500);
        }
    }
}
