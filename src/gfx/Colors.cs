/*
 * Named RGB colors as Vector values with each channel between 0 and 1, which the drawing code
 * shares for lines, points and controls.
 */
namespace Bullet.gfx
{
	public static class Colors
	{
		/// <summary>
		/// Each color is built once by the static initializer. The editor handles and the frame
		/// title bar pass these fields straight to GL.Color3.
		/// </summary>
		public static readonly Bullet.sys.Vector Red       = new Bullet.sys.Vector(1.00f, 0.00f, 0.00f);
		public static readonly Bullet.sys.Vector Green     = new Bullet.sys.Vector(0.00f, 1.00f, 0.00f);
		public static readonly Bullet.sys.Vector Blue      = new Bullet.sys.Vector(0.00f, 0.00f, 1.00f);
		public static readonly Bullet.sys.Vector Violet    = new Bullet.sys.Vector(1.00f, 0.00f, 1.00f);
		public static readonly Bullet.sys.Vector Black     = new Bullet.sys.Vector(0.00f, 0.00f, 0.00f);
		public static readonly Bullet.sys.Vector BlueGreen = new Bullet.sys.Vector(0.00f, 0.58f, 0.76f);
		public static readonly Bullet.sys.Vector DarkGreen = new Bullet.sys.Vector(0.00f, 0.30f, 0.08f);
		public static readonly Bullet.sys.Vector Orange    = new Bullet.sys.Vector(0.80f, 0.60f, 0.01f);
		public static readonly Bullet.sys.Vector White     = new Bullet.sys.Vector(1.00f, 1.00f, 1.00f);
	}
}
