/*
 * Simulates a chain of point masses joined by springs: the first node is pinned and the second
 * node has a downward Z pull. Add appends a node that is linked to the end of the last rod. Update
 * adds up all rod forces first, then moves every node and clears its force.
 */
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;

namespace Bullet.sys
{
    public class Spring : GameObject
    {
        public List<SpringNode> Nodes = new List<SpringNode>();
        List<Rod> rods = new List<Rod>();

        public class SpringNode
        {
            public Vector Position, Force, Velocity, Pull;
            public float Inertia = 1;

            public SpringNode(Vector pos)
            {
                Position = pos;
            }
        }

        class Rod
        {
            public SpringNode A, B;
            public float Length = 0.35f, Drag = 1f, K = 1f;

            public Rod(SpringNode a, SpringNode b)
            {
                A = a; B = b;
            }
        }

        
        public Spring(Vector a, Vector b)
        {
            var A = new SpringNode(a);
            // Inertia 0 cancels every spring force on this node, and since it has no Pull, it
            // never moves.
            A.Inertia = 0;
            var B = new SpringNode(b);
            B.Pull = -Vector.UnitZ;
            Nodes.Add(A); Nodes.Add(B);
            rods.Add(new Rod(A, B));
        }

        public void Add(Vector v)
        {
            var S = new SpringNode(v);
            Nodes.Add(S);
            rods.Add(new Rod(rods[rods.Count-1].B, S));
        }
        public override void Update()
        {

            for (int i = 0; i < rods.Count; i++)
            {
                SpringNode a = rods[i].A, b = rods[i].B;
                float d = (a.Position - b.Position).Length;
                Vector n = (a.Position - b.Position) / d;
                // diff is positive when the rod is compressed. With Length 0.35 and d 0.25, each
                // end is pushed apart by 0.05 times K.
                float diff = rods[i].Length - d;
                n *= diff * rods[i].K/2f;
                
                a.Force += n * a.Inertia;
                b.Force -= n * b.Inertia;
            }

            for (int i = 0; i < Nodes.Count; i++)
            {
                SpringNode n = Nodes[i];
                Vector f = n.Force + n.Pull * 0.01f;
                n.Velocity += f;
                n.Position += n.Velocity;
                // Multiplying by 0.8 each step drains energy so the chain settles.
                n.Velocity *= 0.8f;
                n.Force = Vector.Zero;
            }

            base.Update();
        }

    }
}
