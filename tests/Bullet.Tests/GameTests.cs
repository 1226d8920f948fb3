using System.Windows.Forms;
using Bullet.sys;
using Xunit;

namespace Bullet.Tests
{
    public class GameTests
    {
        class Probe : GameObject
        {
            public int Loads, Updates, Renders, Draws;
            public override void Load() { Loads++; base.Load(); }
            public override void Update() { Updates++; base.Update(); }
            public override void Render() { Renders++; base.Render(); }
            public override void Draw() { Draws++; base.Draw(); }
        }

        [Fact]
        public void RunsTheSceneUntilF12ClosesTheWindow()
        {
            Probe probe = null;
            Harness.Run(() => probe = new Probe(), n =>
            {
                if (n == 2)
                    Harness.Send("OnKeyDown", new KeyEventArgs(Keys.F12));
                return n > 100;
            });
            Assert.Equal(1, probe.Loads);
            Assert.Equal(3, probe.Updates);
            Assert.Equal(3, probe.Renders);
            Assert.Equal(3, probe.Draws);
        }
    }
}
