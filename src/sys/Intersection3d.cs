namespace Bullet.sys
{
    public static class Intersection3d
    {
        /// <summary>
        /// Meets the ray's line with the plane. Returns false, leaving intersection unchanged,
        /// where the ray runs parallel to the plane.
        /// </summary>
        public static bool RayToPlane(Ray ray, Plane plane, ref Vector intersection)
        {
            float along = Calc.DotProduct(plane.Normal, ray.Direction);
            if (along == 0)
                return false;

            float t = Calc.DotProduct(plane.Normal, plane.Point - ray.Origin) / along;
            intersection = ray.Origin + ray.Direction * t;
            return true;
        }
    }
}
