/*
 * Holds global static game configuration: the asset folder prefixes, the window and orthographic
 * sizes, and two values that are worked out from those fields each time they are read.
 */
using System.Drawing;
using Bullet.sys;


namespace Bullet
{
    public class Settings
    {
        public const string TexturePath = "Data/Textures/";
        public const string ShaderPath = "Data/Shaders/";
        public const string ModelPath = "Data/Models/";
        public const string AudioPath = "Data/Audio/";

        public static int Width;
        public static int Height;
        public static int OrthoWidth;
        public static int OrthoHeight;
        public static Point WindowCenter;
        public static bool FullScreen;

        public static float Aspect { get { return (float)Width / Height; } }

        /// <summary>
        /// Integer division truncates before the conversion, so OrthoWidth 801 gives X 400.
        /// </summary>
        public static Vector2 ViewportCenter { get { return new Vector2(OrthoWidth / 2, OrthoHeight / 2); } }
    }
}
