/*
 * Builds a path as a list of nodes. Each node sits a given length past the previous one, along the
 * path's starting direction turned by that node's own rotation. The constructor adds the start
 * node, so Count starts at one. GetPositionAt reads positions by interpolating linearly between
 * neighbouring nodes.
 */
using Bullet.sys;
using System.Collections.Generic;

namespace Bullet.sys.Manipulators
{
    public class Path
    {
        Vector Position;
        Vector Direction;

        public int Count { get { return Nodes.Count; } }

        /// <summary>
        /// Defaults to starting at the origin, facing along +Z.
        /// </summary>
        public Path() : this(Vector.Zero, Vector.UnitZ) { }
        List<PathNode> Nodes = new List<PathNode>();
        public Path(Vector position, Vector direction)
        {
            Position = position;
            Direction = direction;

            AddNode(new PathNode(position, Vector.Zero));
        }

        void AddNode(PathNode node)
        {
            Nodes.Add(node);
        }
        /// <summary>
        /// The rotation turns the path's starting Direction and does not add up across nodes. Z
        /// turns first, then X, then Y. Example: Direction UnitZ, no rotation and length 2 puts the
        /// new node (0,0,2) past the last node.
        /// </summary>
        public void AddNode(float length, Vector rotation)
        {
            OpenTK.Vector3 dir = new OpenTK.Vector3(Direction.X, Direction.Y, Direction.Z);
            OpenTK.Vector3 newDir = OpenTK.Vector3.TransformNormal(dir, OpenTK.Matrix4.CreateRotationZ(rotation.Z) * OpenTK.Matrix4.CreateRotationX(rotation.X) * OpenTK.Matrix4.CreateRotationY(rotation.Y));
            AddNode(new PathNode(Nodes[Count - 1].Position + new Vector(newDir.X, newDir.Y, newDir.Z) * length, rotation, length));
        }

        /// <summary>
        /// Negative or past-the-end indices return Vector.Zero instead of throwing, and
        /// NodeRotation follows the same rule.
        /// </summary>
        public Vector NodePosition(int index)
        {
            if (index >= Nodes.Count || index < 0)
                return Vector.Zero;
            return Nodes[index].Position;
        }


        public Vector NodeRotation(int index)
        {
            if (index >= Nodes.Count || index < 0)
                return Vector.Zero;
            return Nodes[index].Rotation;
        }

        /// <summary>
        /// The whole part of time picks the segment and the fractional part how far along it, so
        /// with three nodes 1.5 gives the midpoint of nodes 1 and 2. Time past the last segment is
        /// clamped to Count - 2, a whole number, so 5 returns node 1 itself. Expects at least two
        /// nodes.
        /// </summary>
        public Vector GetPositionAt(float time)
        {
            if ((int)time > Count - 2)
                time = Count - 2;
            Vector p = Nodes[(int)time + 1].Position - Nodes[(int)time].Position;
            
            p *= time % 1f;
            return p + Nodes[(int)time].Position;
        }
    }

    public class PathNode
    {
        /// <summary>
        /// Length of the segment leading to this node, which stays zero for the start node.
        /// </summary>
        public float Length = 0f;
        public Vector Position = new Vector();
        public Vector Rotation = new Vector();

        public PathNode(Vector position, Vector rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        public PathNode(Vector position, Vector rotation, float length)
        {
            Position = position;
            Rotation = rotation;
            Length = length;
        }
    }
}
