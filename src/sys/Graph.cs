namespace Bullet.sys
{
    /// <summary>
    /// One segment of an Envelope: the value it starts at and the value it ends at.
    /// </summary>
    public class Graph
    {
        public float StartValue;
        public float EndValue;

        public Graph(float startValue, float endValue)
        {
            StartValue = startValue;
            EndValue = endValue;
        }
    }
}
