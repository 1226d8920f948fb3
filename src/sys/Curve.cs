/*
 * Plain data holder for a curve: a Length value and a list of node vectors. Load and Save do
 * nothing.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Bullet.sys
{
    public class Curve
    {
        public float Length;
        public List<Vector> Nodes = new List<Vector>();

        public Curve()
        {
            
        }

        public void Load()
        {

        }

        public void Save()
        {

        }
    }
}
