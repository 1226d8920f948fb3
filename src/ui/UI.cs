/*
 * Screen metrics from the orthographic size in Settings. Center halves each dimension with integer
 * division, so a width of 801 gives 400.
 */
using OpenTK;
using Vector2 = Bullet.sys.Vector2;
using Bullet.sys;
using Bullet.gfx;
using System.Xml.Serialization;

namespace Bullet.ui
{
	public static class Ui
	{
        public static Vector2 Center
        {
            get { return new Vector2(Settings.OrthoWidth / 2, Settings.OrthoHeight / 2); }
        }

        public static int Width
        {
            get { return Settings.OrthoWidth; }
        }

        public static int Height
        {
            get { return Settings.OrthoHeight; }
        }
    }
}
