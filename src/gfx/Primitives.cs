/*
 * Holds shared corner and texture-coordinate arrays for drawing a square, each listing its four
 * corners in the same winding order.
 */
using Bullet.sys;

namespace Bullet.gfx
{
    public class Primitives
    {
        /// <summary>
        /// Unit square in the XY plane with one corner at the origin and the opposite one at (1,1).
        /// </summary>
        static public Vector[] Quad =
        {
            new Vector(0, 0, 0),
            new Vector(1, 0, 0),
            new Vector(1, 1, 0),
            new Vector(0, 1, 0)
        };

        /// <summary>
        /// The same unit square shifted so its centre sits at the origin.
        /// </summary>
        static public Vector[] QuadCentered =
        {
            new Vector(-.5f, -.5f, 0),
            new Vector(.5f, -.5f, 0),
            new Vector(.5f, .5f, 0),
            new Vector(-.5f, .5f, 0)
        };

        /// <summary>
        /// The centred square laid flat in the XZ plane at y = 0.
        /// </summary>
        static public Vector[] QuadCenteredXZ =
        {
            new Vector(-.5f, 0f, -.5f),
            new Vector(.5f, 0f, -.5f),
            new Vector(.5f, 0f, .5f),
            new Vector(-.5f, 0f, .5f)
        };

        /// <summary>
        /// One texture coordinate per corner, starting at (1,1) and running through (0,1), (0,0)
        /// and (1,0).
        /// </summary>
        static public Vector2[] QuadTexCoords =
        {
            new Vector2(1,1),
            new Vector2(0,1),
            new Vector2(0,0),
            new Vector2(1,0)
        };
    }
}
