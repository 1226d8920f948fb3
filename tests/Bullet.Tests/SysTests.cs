/*
 * Unit tests for the sys and gfx helpers, run without the render loop: spline and path
 * interpolation, a time-driven impulse, a spring chain, envelope ordering, an XML round trip
 * through Tools, the performance counter, GameObject transform composition, the scene's update
 * rules, loader start-up and a cylinder's rim. Tests that build scene objects first install a
 * fresh Game.CurrentScene. Reflection is used to drive Time.Total and to read Cylinder's private
 * vertex array.
 */
using System.Reflection;
using System.Threading;
using Bullet.gfx;
using Bullet.sys;
using Bullet.sys.Manipulators;
using Xunit;

namespace Bullet.Tests
{
    public class SysTests
    {
        [Fact]
        public void SplineInterpolatesThroughItsPoints()
        {
            // Four points on the x axis at 0, 1, 2 and 3 give three unit segments.
            var spline = new Spline();
            for (int i = 0; i < 4; i++)
                spline.AddPoint(new Vector(i, 0, 0));

            // The two-argument form blends inside one segment, starting at the given point index.
            // At t = 0 and t = 1 it returns that segment's two end points exactly.
            Harness.Near(new Vector(1.5f, 0, 0), spline.Interpolate(1, 0.5f));
            Assert.Equal(new Vector(1, 0, 0), spline.Interpolate(1, 0));
            Assert.Equal(new Vector(2, 0, 0), spline.Interpolate(1, 1));
            // 0 to 1 runs over the three segments, up to the last point.
            Harness.Near(new Vector(1.5f, 0, 0), spline.Interpolate(0.5f));
            Assert.Equal(new Vector(3, 0, 0), spline.Interpolate(1));
            // Segment 3 has no following point, and it yields the last point.
            Assert.Equal(new Vector(3, 0, 0), spline.Interpolate(3, 0.5f));
            // An out-of-range index and an empty spline both give Vector.Zero.
            Assert.Equal(Vector.Zero, spline.GetPoint(4));
            Assert.Equal(Vector.Zero, new Spline().Interpolate(0.5f));
        }

        [Fact]
        public void AClosedSplineSharesItsTangentAcrossTheSeam()
        {
            // Both splines pass through the same four corners of a unit square. The closed one
            // returns to its first point, while the open one ends elsewhere. The expected Y dips
            // agree with a Catmull-Rom midpoint (-Pprev + 9P0 + 9P1 - P2)/16: with UnitY as the
            // point before the seam it is (-1 - 1)/16 = -0.125, and with the first point repeated
            // it is -1/16 = -0.0625.
            var closed = new Spline();
            var open = new Spline();
            foreach (var p in new[] { Vector.Zero, Vector.UnitX, new Vector(1, 1, 0), Vector.UnitY })
            {
                closed.AddPoint(p);
                open.AddPoint(p);
            }
            closed.AddPoint(Vector.Zero);
            open.AddPoint(new Vector(0, 0.5f, 0));

            Assert.Equal(-0.125f, closed.Interpolate(0, 0.5f).Y, 4);
            Assert.Equal(-0.0625f, open.Interpolate(0, 0.5f).Y, 4);
        }

        [Fact]
        public void PathPlacesNodesAndBlendsAlongThem()
        {
            // The path starts at (1,0,0) heading along +Z, and each node adds a step of length 2.
            // The second step is turned PI/2 about Y, so the nodes fall at (1,0,2) and then
            // (3,0,2). Count includes the start node.
            var path = new Path(new Vector(1, 0, 0), Vector.UnitZ);
            path.AddNode(2, Vector.Zero);
            path.AddNode(2, new Vector(0, Calc.PI / 2, 0));

            Assert.Equal(3, path.Count);
            Harness.Near(new Vector(1, 0, 0), path.NodePosition(0));
            Harness.Near(new Vector(3, 0, 2), path.NodePosition(2));
            // Out-of-range node indices, on either side, give Vector.Zero.
            Assert.Equal(Vector.Zero, path.NodePosition(3));
            Assert.Equal(Vector.Zero, path.NodeRotation(-1));
            // 0.5 is halfway along the first step, which is (1,0,1). 1.25 is a quarter of the way
            // into the second step, that is 0.5 along +X from (1,0,2).
            Harness.Near(new Vector(1, 0, 1), path.GetPositionAt(0.5f));
            Harness.Near(new Vector(1.5f, 0, 2), path.GetPositionAt(1.25f));
            Harness.Near(new Vector(1, 0, 2), path.GetPositionAt(7));
        }

        [Fact]
        public void ImpulseRisesHoldsAndFallsOverTimeTotal()
        {
            // Time.Total is written through reflection so the test controls the clock.
            PropertyInfo total = typeof(Time).GetProperty("Total");
            // The expected values fit a peak of 2 with a 1 s rise, a 1 s hold and a 2 s fall,
            // counted from Trigger at time 10.
            var impulse = new Impulse(2, 1, 1, 2);
            total.SetValue(null, 10f);
            impulse.Trigger();

            var values = new float[6];
            float[] times = { 10, 10.5f, 11.5f, 12, 13, 15 };
            for (int i = 0; i < times.Length; i++)
            {
                total.SetValue(null, times[i]);
                values[i] = impulse.Value;
            }
            Assert.Equal(new[] { 0, 1f, 2, 2, 1, 0 }, values);
        }

        [Fact]
        public void SpringChainSettlesTowardItsRodsAndItsAnchorStays()
        {
            Game.CurrentScene = new Scene();
            // The anchor is at the origin, and the nodes start 1 apart along -Z. After 500 updates
            // the anchor has not moved and each link has settled between 0.33 and 0.42.
            var spring = new Spring(Vector.Zero, new Vector(0, 0, -1));
            spring.Add(new Vector(0, 0, -2));
            for (int i = 0; i < 500; i++)
                spring.Update();

            Assert.Equal(Vector.Zero, spring.Nodes[0].Position);
            Assert.InRange((spring.Nodes[1].Position - spring.Nodes[0].Position).Length, 0.33f, 0.42f);
            Assert.InRange((spring.Nodes[2].Position - spring.Nodes[1].Position).Length, 0.33f, 0.42f);
        }

        [Fact]
        public void EnvelopeKeepsItsGraphsInStartOrder()
        {
            // Graphs holds four starts although only two graphs are added here. The test checks
            // that they come out in ascending order, with the -1 entry first even though it was
            // added last.
            var envelope = new Envelope();
            envelope.Add(new Graph(0, 1), 0.25f);
            envelope.Add(new Graph(1, 0), -1);

            Assert.Equal(new[] { -1, 0, 0.25f, 0.5f }, envelope.Graphs.ConvertAll(g => g.Start).ToArray());
        }

        [Fact]
        public void ToolsRoundTripXmlAndAMissingFileAnswersFalse()
        {
            // The temporary file is removed in finally, even when an assert fails.
            string file = System.IO.Path.GetTempFileName();
            try
            {
                var curve = new Curve { Length = 2.5f };
                curve.Nodes.Add(new Vector(1, 2, 3));
                Tools.Serialize(curve, file);

                var read = new Curve();
                // Deserialize fills the object passed by ref and returns true. For a missing file
                // it returns false and leaves the instance empty.
                Assert.True(Tools.Deserialize(ref read, file));
                Assert.Equal(2.5f, read.Length);
                Assert.Equal(new[] { new Vector(1, 2, 3) }, read.Nodes);

                var untouched = new Curve();
                Assert.False(Tools.Deserialize(ref untouched, file + ".missing"));
                Assert.Empty(untouched.Nodes);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void PerformanceCounterTimesIterationsInNanoseconds()
        {
            var counter = new Bullet.sys.PerformanceCounter();
            counter.Start();
            Thread.Sleep(20);
            counter.Stop();

            // Duration(n) gives nanoseconds per iteration. A 20 ms sleep is 20e6 ns, so the range
            // allows for sleep overshoot, and Duration(4) is exactly a quarter of the same
            // measurement.
            Assert.InRange(counter.Duration(1), 19e6, 500e6);
            Assert.Equal(counter.Duration(1) / 4, counter.Duration(4), 3);
        }

        [Fact]
        public void GameObjectsComposeScaleRotationTranslationThenTheirParent()
        {
            Game.CurrentScene = new Scene();
            var parent = new GameObject { Position = new Vector(1, 0, 0), Rotation = new Vector(0, 0, 90) };
            var child = new GameObject(parent) { Position = new Vector(1, 0, 0), Scale = new Vector(2, 2, 2) };

            // The order is scale, then rotate, then translate: UnitX becomes (2,0,0), then (0,2,0)
            // after 90° about Z, then (1,2,0).
            Harness.Near(new Vector(1, 2, 0), Calc.Transform(Vector.UnitX, new GameObject { Rotation = new Vector(0, 0, 90), Scale = new Vector(2, 2, 2), Position = new Vector(1, 0, 0) }.LocalTransform));
            // The child's own transform gives (3,0,0). The parent's rotation turns that into
            // (0,3,0), and the parent's translation moves it to (1,3,0).
            Harness.Near(new Vector(1, 3, 0), Calc.Transform(Vector.UnitX, child.Transform));
            Harness.Near(new Vector(1, 1, 0), child.WorldPosition);
            Harness.Near(new Vector(1, 0, 0), parent.WorldPosition);
            // The child's scale of 2 doubles the 0.5 z offset to 1. The parent's rotation about Z
            // leaves a +Z offset unchanged.
            Harness.Near(new Vector(1, 1, 1), child.WorldPositionWithOffset(new Vector(0, 0, 0.5f)));
            Harness.Near(new Vector(1, 0, 1), parent.WorldPositionWithOffset(Vector.UnitZ));
        }

        [Fact]
        public void SceneUpdatesLoadedEnabledRootsAndForgetsRemovedOnes()
        {
            Game.CurrentScene = new Scene();
            // The trace: root is updated twice. child gets one Update before it is destroyed. gone
            // is removed from root before any Update. The disabled and destroyed roots get Load
            // only. late is created after Load and receives nothing.
            var root = new Probe();
            var child = new Probe(root);
            var gone = new Probe(root);
            var disabled = new Probe { Enabled = false };
            var destroyed = new Probe();
            Game.CurrentScene.Load();
            var late = new Probe(root);

            root.RemoveChild(gone);
            destroyed.Destroy();
            Game.CurrentScene.Update();
            child.Destroy();
            Game.CurrentScene.Update();

            Assert.Equal(2, root.Count("Update"));
            Assert.Equal(new[] { "Load", "Update" }, child.Calls);
            Assert.Equal(new[] { "Load" }, gone.Calls);
            Assert.Equal(new[] { "Load" }, disabled.Calls);
            Assert.Equal(new[] { "Load" }, destroyed.Calls);
            Assert.Empty(late.Calls);
        }

        [Fact]
        public void LoaderInitPresentsAFrame()
        {
            int frames = 0;
            // Init must present exactly one frame through the SwapBuffer delegate.
            new Loader { SwapBuffer = () => frames++ }.Init();
            Assert.Equal(1, frames);
        }

        [Fact]
        public void CylinderRimClosesForAnySegmentCount()
        {
            Game.CurrentScene = new Scene();
            Calc.Init();
            // The cylinder has 7 segments. Its private verts array is read by reflection.
            var cylinder = new Cylinder(null, 7, 1, 2);
            var verts = (Vector[])typeof(Cylinder).GetField("verts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cylinder);

            // The last rim point comes round to where the rim starts, a full turn on.
            Harness.Near(Vector.UnitZ, verts[7]);
            // Every chord, including the closing one, must match the first chord to 4 decimals.
            for (int i = 1; i < 7; i++)
                Assert.Equal((verts[2] - verts[1]).Length, (verts[i + 1] - verts[i]).Length, 4);
        }
    }
}
