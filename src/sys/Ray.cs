/*
 * Ray as an origin and direction pair. The parameterless constructor sets both to zero.
 */
namespace Bullet.sys
{
    public class Ray
    {
        public Vector Origin;
        public Vector Direction;

        public Ray() { Origin = Direction = Vector.Zero; }
        public Ray(Vector origin, Vector direction)
        {
            this.Origin = origin;
            this.Direction = direction;
        }
    }
}
