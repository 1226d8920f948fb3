using Bullet.sys;
using Bullet.gfx;
using OpenTK.Graphics.OpenGL;

namespace Bullet.ui
{
    /// <summary>
    /// Frame's widget that shows an Envelope: each graph is a line from its start value to its
    /// end value over its span, scaled into Width x Height.
    /// </summary>
    public class UiEnvelope : UiControl
    {
        public Envelope Envelope = new Envelope();

        public UiEnvelope(GameObject parent)
            : base(parent) { }

        public override void Draw()
        {
            base.Draw();

            // The furthest span end is the full width, so every graph fits inside the box.
            float end = 0;
            foreach (var graph in Envelope.Graphs)
                end = Calc.Max(graph.Start + graph.Length, end);

            GL.Begin(BeginMode.Lines);
            GL.Color3(Colors.White);
            foreach (var graph in Envelope.Graphs)
            {
                GL.Vertex2(graph.Start / end * Width, Height - graph.Graph.StartValue * Height);
                GL.Vertex2((graph.Start + graph.Length) / end * Width, Height - graph.Graph.EndValue * Height);
            }
            GL.End();
        }
    }
}
