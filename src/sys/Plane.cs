namespace Bullet.sys
{
    /// <summary>
    /// A plane given by its normal and one point on it.
    /// </summary>
    public class Plane
    {
        public Vector Normal;
        public Vector Point;

        public Plane(Vector normal, Vector point)
        {
            Normal = normal;
            Point = point;
        }
    }
}
