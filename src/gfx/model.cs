/*
 * Builds simple meshes (a quad, a cube, a sphere and a cylinder), uploads them to OpenGL buffers
 * and draws them with a shader. Each shape factory fills the position, normal, color,
 * texture-coordinate and index arrays on a new Model and then calls GenerateVBO. GenerateVBO
 * creates a buffer for the positions, the indices and each non-empty optional array, and keeps the
 * buffer ids in fields. Draw binds those buffers to shader attributes by name and draws the
 * indexed triangles under a model matrix built from Position, Scale, Rotation and RotationMatrix.
 * GenerateVBO must run before Draw, which reads the ids and the index count it leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OpenTK.Graphics.OpenGL;
using Bullet.sys;

namespace Bullet.gfx
{
    public class Model
    {
        #region Struct definitions
        public struct Vertex
        {
            public static readonly int stride = Marshal.SizeOf(default(Vertex));

            public float[] Position; //x,y,z
            public float[] Normal; //x,y,z
            public float[] TexCoords; //u,v
        }
        #endregion
        #region Fields
        public Vector Position = Vector.Zero;
        public Vector Scale = Vector.One;
        /// <summary>
        /// Euler angles in degrees. Draw converts them to radians and applies them about X, then Y,
        /// then Z.
        /// </summary>
        public Vector Rotation;
        /// <summary>
        /// Extra rotation, multiplied in after the scale and before the three Euler rotations.
        /// </summary>
        public Matrix RotationMatrix = Matrix.Identity;

        /// <summary>
        /// Every new Model loads the shader named "Texture" as the instance is constructed.
        /// </summary>
        public Shader shader = Shader.Load("Texture");

        /// <summary>
        /// Buffer ids stay 0 until GenerateVBO creates the buffer. Draw treats 0 as "no buffer" for
        /// the texture-coordinate, normal and color arrays.
        /// </summary>
        public int vertexBufferId;
        private int texcrdBufferId;
        private int normalBufferId;
        public int colorBufferId;
        private int indexBufferId;

        public Vector[] vertices;
        public Vector[] normals;
        /// <summary>
        /// Flat RGBA list, four floats per vertex, in the same order as vertices.
        /// </summary>
        public float[] colors;
        public Vector2[] texCoords;
        public int[] indices;

        /// <summary>
        /// Stays 0 unless a texture is loaded. Draw only feeds texture coordinates when both this
        /// and the texture-coordinate buffer are non-zero.
        /// </summary>
        public int textureID;
        #endregion
        #region Drawing
        public void Draw()
        {
            // Multiplies scale, RotationMatrix, the X, Y and Z rotations and the translation in
            // that order. Degrees become radians through PI/180, so 90 becomes about 1.5708.
            Matrix modelMatrix = Matrix.Scale(Scale) * RotationMatrix 
                * Matrix.RotationX(Rotation.X * (float)(Math.PI / 180))
                * Matrix.RotationY(Rotation.Y * (float)(Math.PI / 180))
                * Matrix.RotationZ(Rotation.Z * (float)(Math.PI / 180)) * Matrix.Translation(Position.X, Position.Y, Position.Z);

            // The pushed matrix is popped at the end of Draw. Both calls must stay paired so the
            // scene's matrix stack is left as it was found.
            Game.CurrentScene.PushMatrix(ref modelMatrix);

            shader.Begin();
            // Unit 0 is bound even when textureID is 0, which leaves no texture bound for this
            // draw.
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, textureID);

            int loc;
            if (texcrdBufferId > 0 && textureID > 0)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, texcrdBufferId);
                loc = GL.GetAttribLocation(shader.program, "TexCoord");
                GL.EnableVertexAttribArray(loc);
                // Two floats per vertex, tightly packed (stride 0), starting at offset 0.
                GL.VertexAttribPointer(loc, 2, VertexAttribPointerType.Float, false, 0, 0);
            }
            // Positions are bound unconditionally, as three floats per vertex, matching the Vector
            // upload in GenerateVBO.
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferId);
            loc = GL.GetAttribLocation(shader.program, "Vertex");
            GL.EnableVertexAttribArray(loc);
            GL.VertexAttribPointer(loc, 3, VertexAttribPointerType.Float, false, 0, 0);

            if (normalBufferId > 0)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, normalBufferId);
                loc = GL.GetAttribLocation(shader.program, "Normal");
                GL.EnableVertexAttribArray(loc);
                GL.VertexAttribPointer(loc, 3, VertexAttribPointerType.Float, false, 0, 0);
            }
            if (colorBufferId > 0)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, colorBufferId);
                loc = GL.GetAttribLocation(shader.program, "Color");
                GL.EnableVertexAttribArray(loc);
                // Four floats per vertex, matching the RGBA layout of colors.
                GL.VertexAttribPointer(loc, 4, VertexAttribPointerType.Float, false, 0, 0);
            }

            GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexBufferId);
            // The count is the full index array, read as unsigned ints to match the int[] upload.
            // Each group of three indices forms one triangle.
            GL.DrawElements(BeginMode.Triangles, indices.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
            // The arrays are turned off again, so no later draw reads past this model's buffers.
            foreach (string attribute in new[] { "TexCoord", "Vertex", "Normal", "Color" })
                GL.DisableVertexAttribArray(GL.GetAttribLocation(shader.program, attribute));
            shader.End();
            Game.CurrentScene.PopMatrix();
        }

        /// <summary>
        /// Byte sizes are element count times floats per element times four bytes. For example, the
        /// quad's 4 positions need 4 × 4 × 3 = 48 bytes. The shader is active while the buffers are
        /// created.
        /// </summary>
        public void GenerateVBO()
        {
            shader.Begin();
            GL.GenBuffers(1, out vertexBufferId); //Tell how many buffers and where to store the id's
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferId);
            // The position buffer is always created, so vertices must be set before this call.
            GL.BufferData<Vector>(BufferTarget.ArrayBuffer, (IntPtr)(vertices.Length * sizeof(float) * 3), vertices, BufferUsageHint.DynamicDraw);

            // Texture coordinates are optional. Sphere and Cylinder leave them null, so no buffer
            // is made for them.
            if (texCoords != null && texCoords.Length > 0)
            {
                GL.GenBuffers(1, out texcrdBufferId); //Tell how many buffers and where to store the id's
                GL.BindBuffer(BufferTarget.ArrayBuffer, texcrdBufferId);
                GL.BufferData<Vector2>(BufferTarget.ArrayBuffer, (IntPtr)(texCoords.Length * sizeof(float) * 2), texCoords, BufferUsageHint.StaticDraw);
            }

            // Unlike texCoords and colors, normals is checked only for length, not for null.
            if (normals.Length > 0)
            {
                GL.GenBuffers(1, out normalBufferId); //Tell how many buffers and where to store the id's
                GL.BindBuffer(BufferTarget.ArrayBuffer, normalBufferId);
                GL.BufferData<Vector>(BufferTarget.ArrayBuffer, (IntPtr)(normals.Length * sizeof(float) * 3), normals, BufferUsageHint.StaticDraw);
            }

            if (colors != null && colors.Length > 0)
            {
                GL.GenBuffers(1, out colorBufferId); //Tell how many buffers and where to store the id's
                GL.BindBuffer(BufferTarget.ArrayBuffer, colorBufferId);
                // The 4 here is the byte size of a float.
                GL.BufferData<Single>(BufferTarget.ArrayBuffer, (IntPtr)(colors.Length * 4), colors, BufferUsageHint.DynamicDraw);
            }

            // The index buffer goes to ElementArrayBuffer, which is the target that Draw binds
            // before DrawElements.
            GL.GenBuffers(1, out indexBufferId);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexBufferId);
            GL.BufferData<int>(BufferTarget.ElementArrayBuffer, (IntPtr)(indices.Length * sizeof(int)), indices, BufferUsageHint.StaticDraw);
            shader.End();
        }
        #endregion
        #region Shapes
        public static Model Quad()
        {
            // Passes an empty name to the texture loader rather than skipping the load.
            return Quad("");
        }

        public static Model Quad(String texture)
        {
            Model m = new Model();
            // Unit square centered on the origin in the z = 0 plane. All four normals face -Z.
            m.vertices = new Vector[] 
            {
                new Vector(-0.5f,-0.5f,0), //Left bottom front
                new Vector(0.5f,-0.5f,0), //Right bottom front
                new Vector(0.5f,0.5f,0), //Right top front
                new Vector(-0.5f,0.5f,0) //Left top front
            };

            m.normals = new Vector[]
            {
                (-Vector.UnitZ),
                (-Vector.UnitZ),
                (-Vector.UnitZ),
                (-Vector.UnitZ),
            };

            m.texCoords = new Vector2[]
            {
                new Vector2(1,1), //Left bottom front
                new Vector2(1,0), //Right bottom front
                new Vector2(0,0), //Right top front
                new Vector2(0,1) //Left top front
            };

            // Two triangles share the diagonal from vertex 1 to vertex 3, covering the square.
            m.indices = new Int32[]
            {
                0,1,3,
                1,3,2
            };

            // Each vertex is opaque black, RGBA (0,0,0,1).
            m.colors = new float[]
            {
                0,0,0,1,
                0,0,0,1,
                0,0,0,1,
                0,0,0,1
            };

            // Quad always loads a texture, while Cube loads one only when the name is non-empty.
            m.textureID = Texture.Load(texture).Id;

            m.GenerateVBO();

            return m;
        }

        public static Model Cube() //Returns a very basic cube
        {
            // Vector.One is converted to a float array, giving white as the color.
            return Cube("", (float[])Vector.One);
        }

        public static Model Cube(string texture, float[] Color) //Returns a very basic cube
        {
            Model m = new Model();

            // A three-value color gets alpha 1 appended. After that, any length other than 4
            // becomes opaque white. For example, {1,0,0} becomes {1,0,0,1}, and {1,0} becomes
            // {1,1,1,1}.
            if (Color.Length == 3) Color = new float[] { Color[0], Color[1], Color[2], 1 };
            if (Color.Length < 4 || Color.Length > 4) Color = new float[] { 1, 1, 1, 1 };

            // There are 24 vertices, four per face, not 8 shared corners. This lets each face
            // carry its own normal and texture coordinates.
            m.vertices = new Vector[]
            {
                //Front
                new Vector(-0.5f,-0.5f, 0.5f), //Left bottom front
                new Vector( 0.5f,-0.5f, 0.5f), //Right bottom front
                new Vector( 0.5f, 0.5f, 0.5f), //Right top front
                new Vector(-0.5f, 0.5f, 0.5f), //Left top front

                //Back
                new Vector(-0.5f,-0.5f,-0.5f), //Left bottom back
                new Vector( 0.5f,-0.5f,-0.5f), //Right bottom back
                new Vector( 0.5f, 0.5f,-0.5f), //Right top back
                new Vector(-0.5f, 0.5f,-0.5f), //Left top back

                //Right
                new Vector(0.5f,-0.5f,-0.5f), //Right bottom left
                new Vector(0.5f,-0.5f, 0.5f), //Right bottom right
                new Vector(0.5f, 0.5f, 0.5f), //Right top right
                new Vector(0.5f, 0.5f,-0.5f), //Right top left

                //Left
                new Vector(-0.5f,-0.5f,-0.5f), //Left bottom front
                new Vector(-0.5f,-0.5f, 0.5f), //Left bottom back
                new Vector(-0.5f, 0.5f, 0.5f), //Left top back
                new Vector(-0.5f, 0.5f,-0.5f), //Left top front

                //Top
                new Vector(-0.5f, 0.5f,-0.5f), //Left top front
                new Vector( 0.5f, 0.5f,-0.5f), //Right top front
                new Vector( 0.5f, 0.5f, 0.5f), //Right top back
                new Vector(-0.5f, 0.5f, 0.5f), //Left top back

                //Bottom
                new Vector(-0.5f, -0.5f,-0.5f), //Left bottom front
                new Vector( 0.5f, -0.5f,-0.5f), //Right bottom front
                new Vector( 0.5f, -0.5f, 0.5f), //Right bottom back
                new Vector(-0.5f, -0.5f, 0.5f) //Left bottom back
            };

            m.normals = new Vector[]
            {
                //Front
                ( Vector.UnitZ),
                ( Vector.UnitZ),
                ( Vector.UnitZ),
                ( Vector.UnitZ),

                //Back
                (-Vector.UnitZ),
                (-Vector.UnitZ),
                (-Vector.UnitZ),
                (-Vector.UnitZ),

                //Right
                ( Vector.UnitX),
                ( Vector.UnitX),
                ( Vector.UnitX),
                ( Vector.UnitX),

                //Left
                (-Vector.UnitX),
                (-Vector.UnitX),
                (-Vector.UnitX),
                (-Vector.UnitX),

                //Top
                ( Vector.UnitY),
                ( Vector.UnitY),
                ( Vector.UnitY),
                ( Vector.UnitY),

                //Bottom
                (-Vector.UnitY),
                (-Vector.UnitY),
                (-Vector.UnitY),
                (-Vector.UnitY)
            };

            m.texCoords = new Vector2[]
            {
                new Vector2(0,1), //Left bottom front
                new Vector2(1,1), //Right bottom front
                new Vector2(1,0), //Right top front
                new Vector2(0,0), //Left top front

                new Vector2(1,1), //Left bottom back
                new Vector2(0,1), //Right bottom back
                new Vector2(0,0), //Right top back
                new Vector2(1,0), //Left top back

                new Vector2(1,1), //Right bottom left
                new Vector2(0,1), //Right bottom right
                new Vector2(0,0), //Right top right
                new Vector2(1,0), //Right top left

                new Vector2(0,1), //Left bottom front
                new Vector2(1,1), //Left bottom back
                new Vector2(1,0), //Left top back
                new Vector2(0,0), //Left top front

                new Vector2(0,1), //Left top front
                new Vector2(1,1), //Right top front
                new Vector2(1,0), //Right top back
                new Vector2(0,0), //Left top back

                new Vector2(0,1), //Left bottom front
                new Vector2(1,1), //Right bottom front
                new Vector2(1,0), //Right bottom back
                new Vector2(0,0) //Left bottom back
            };

            // 96 floats are 24 vertices × 4. Each step of 4 writes one RGBA copy of the chosen
            // color.
            float[] colrs = new float[96];
            for (int i = 0; i < 96; i+=4)
            {
                colrs[i] = Color[0];
                colrs[i+1] = Color[1];
                colrs[i+2] = Color[2];
                colrs[i+3] = Color[3];
            }

            m.colors = colrs;

            // Face k uses vertices 4k to 4k+3, split into triangles (4k, 4k+1, 4k+2) and (4k+2,
            // 4k+3, 4k). That makes 36 indices in total.
            m.indices = new Int32[]
            {
                0,1,2, 2,3,0, //Front
                4,5,6, 6,7,4, //Back
                8,9,10, 10,11,8, //Right
                12,13,14, 14,15,12, //Left
                16,17,18, 18,19,16, //Top
                20,21,22, 22,23,20 //Bottom
            };

            // Without a name, textureID stays 0, so Draw does not enable texture coordinates.
            if (!String.IsNullOrEmpty(texture)) m.textureID = Texture.Load(texture).Id;
            m.GenerateVBO();

            return m;
        }

        public static Model Sphere(int rings, int slices, float radius)
        {
            // For example, with rings = 8 and slices = 16, rotX is 22.5 and rotY is 22.5 degrees.
            float rotY = 360f / (float)slices; //The amount of degrees it needs to rotate to make one slice, 360 / slices
            float rotX = 180f / rings;
            int counter = 0;

            List<Vector> verts = new List<Vector>();
            List<Vector> norms = new List<Vector>();
            List<int> index = new List<int>();

            Model m = new Model();

            // While this is true, each normal is the vertex position itself: it points away from
            // the center and has length radius. Otherwise one cross-product normal is shared by
            // all four corners of the quad.
            bool saveNormals = true;

            for (int i = 0; i < slices; i++)
            {
                // Integer division sets the latitude range. With rings = 8, j runs from -4 to 3,
                // so the quads span -90 to +90 degrees about X.
                for (int j = -rings / 2; j < rings / 2; j++)
                {
                    Vector a, b, c, d;
                    // Each corner is UnitZ tilted about X by the latitude, then turned about Y by
                    // the longitude, then scaled by radius. Corners a and b lie on latitude j, c
                    // and d on j + 1. Corners a and d lie at slice i, b and c at slice i + 1.
                    a = Calc.Rotate(Calc.Rotate(Vector.UnitZ, Vector.UnitX, rotX * j), Vector.UnitY, rotY * i) * radius;
                    b = Calc.Rotate(Calc.Rotate(Vector.UnitZ, Vector.UnitX, rotX * j), Vector.UnitY, rotY * (i + 1)) * radius;
                    c = Calc.Rotate(Calc.Rotate(Vector.UnitZ, Vector.UnitX, rotX * (j + 1)), Vector.UnitY, rotY * (i + 1)) * radius;
                    d = Calc.Rotate(Calc.Rotate(Vector.UnitZ, Vector.UnitX, rotX * (j + 1)), Vector.UnitY, rotY * i) * radius;

                    verts.Add(a);
                    verts.Add(b);
                    verts.Add(c);
                    verts.Add(d);

                    if (saveNormals)
                    {
                        norms.Add(a);
                        norms.Add(b);
                        norms.Add(c);
                        norms.Add(d);
                    }
                    else
                    {
                        Vector n = Calc.Cross(b - a, b - c);
                        norms.Add(n);
                        norms.Add(n);
                        norms.Add(n);
                        norms.Add(n);
                    }

                    // Each quad becomes triangles (a, b, d) and (b, d, c). Counter advances by 4,
                    // so the indices always point at this quad's own four vertices.
                    index.Add(counter);
                    index.Add(counter + 1);
                    index.Add(counter + 3);

                    index.Add(counter + 1);
                    index.Add(counter + 3);
                    index.Add(counter + 2);
                    counter += 4;
                }
            }

            // Every vertex gets RGBA (0,1,1,1), because only the index divisible by 4 in each
            // group of four is 0.
            float[] colrs = new float[verts.Count * 4];
            for (int i = colrs.Length - 1; i >= 0; i--) 
            {
                colrs[i] = i % 4 == 0 ? 0 : 1;
            }

            m.vertices = verts.ToArray();
            m.normals = norms.ToArray();
            m.indices = index.ToArray();
            m.colors = colrs;

            m.GenerateVBO();
            return m;
        }

        public static Model Cylinder(int segments, float height, float radius)
        {
            Model m = new Model();

            List<Vector> verts = new List<Vector>();
            List<int> idc = new List<int>();
            List<Vector> norms = new List<Vector>();

            // Counter starts at 2 because vertices 0 and 1 are the top and bottom centers shared
            // by every cap triangle.
            int counter = 2;

            verts.Add(new Vector(0, height, 0));
            verts.Add(-new Vector(0, 0, 0));

            norms.Add(Vector.UnitY);
            norms.Add(-Vector.UnitY);

            // The loop runs from 0 through segments inclusive. Each pass adds 8 vertices: two
            // top-rim, two bottom-rim and four side vertices.
            for (int i = 0; i <= segments; i++)
            {
                // For example, with segments = 4 and i = 1, a sits at 90 degrees about Y and b at
                // 180, both at distance radius.
                Vector a = Calc.RotateY(Vector.UnitZ, 360f / segments * i) * radius;
                Vector b = Calc.RotateY(Vector.UnitZ, 360f / segments * (i + 1)) * radius;

                verts.Add(a + new Vector(0, height, 0));
                verts.Add(b + new Vector(0, height, 0));
                norms.Add(Vector.UnitY);
                norms.Add(Vector.UnitY);
                verts.Add(a - new Vector(0, 0, 0));
                verts.Add(b - new Vector(0, 0, 0));
                norms.Add(-Vector.UnitY);
                norms.Add(-Vector.UnitY);

                verts.Add(a + new Vector(0, height, 0));
                verts.Add(b + new Vector(0, height, 0));
                verts.Add(a - new Vector(0, 0, 0));
                verts.Add(b - new Vector(0, 0, 0));
                // Side vertices use the rim points a and b as normals, which point straight out
                // from the axis.
                norms.Add(a);
                norms.Add(b);
                norms.Add(a);
                norms.Add(b);

                // One top-cap fan triangle uses center 0 and one bottom-cap fan triangle uses
                // center 1. Two triangles then form the side quad from the last four vertices of
                // this pass.
                idc.Add(0);
                idc.Add(counter);
                idc.Add(counter + 1);

                idc.Add(1);
                idc.Add(counter + 2);
                idc.Add(counter + 3);

                idc.Add(counter + 4);
                idc.Add(counter + 5);
                idc.Add(counter + 6);

                idc.Add(counter + 5);
                idc.Add(counter + 6);
                idc.Add(counter + 7);

                counter += 8;
            }

            // Turns the whole mesh 270 degrees about X, and its normals with it.
            for (int i = 0; i < verts.Count; i++)
            {
                verts[i] = Calc.Rotate(verts[i], Vector.UnitX, 270);
                norms[i] = Calc.Rotate(norms[i], Vector.UnitX, 270);
            }

            // Every vertex gets RGBA (1,0,0,0).
            float[] colrs = new float[verts.Count*4];
            for (int i = 0; i < colrs.Length; i++)
            {
                colrs[i] = 0;
                if (i % 4 == 0) colrs[i] = 1;
            }

            m.vertices = verts.ToArray();
            m.normals = norms.ToArray();
            m.colors = colrs;
            m.indices = idc.ToArray();

            m.GenerateVBO();

            return m;
        }
        #endregion
    }
}
