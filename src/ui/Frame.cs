/*
 * A draggable window control. Load creates a 16-unit red title bar as wide as the frame, which
 * copies Width once, and an envelope panel at offset 20, 30. Each Update moves the frame by the
 * title bar's drag delta.
 */
using OpenTK.Graphics.OpenGL;
using Bullet;
using Bullet.sys;
using Bullet.gfx;

namespace Bullet.ui
{
	public class Frame : UiControl
	{
		UiControl TitleBar;
		UiEnvelope Envelope;

		public override void Load()
		{
			base.Load();

			TitleBar = new UiControl(this);
			TitleBar.Width  = Width;
			TitleBar.Height = 16;
			TitleBar.Color  = Colors.Red;
			TitleBar.Position = Vector.Zero;
			TitleBar.Name = "Titlebar";
			TitleBar.Border = false;

			Envelope = new UiEnvelope(this);
			Envelope.Width  = 160;
			Envelope.Height = 60;
			Envelope.Position = new Vector(20, 30, 0);
			Envelope.Border = false;
		}

		public override void Update()
		{
			base.Update();
			Position += TitleBar.DragDelta.Xy;
		}
		public override void Draw()
		{
			base.Draw();
			MonoFont.Add(Vector2.Zero, TitleBar.Name);
			MonoFont.Draw();
		}
	}
}
