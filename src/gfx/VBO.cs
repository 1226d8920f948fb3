/*
 * Uploads a mesh to OpenGL buffers and draws it as indexed triangles through a shader loaded by
 * name. The constructor calls Generate, which creates three buffers: vertex positions, one normal
 * per vertex set to Vector.UnitZ, and the indices. Draw binds the position buffer to the shader's
 * Vertex attribute, the normal buffer to Normal and then the index buffer, and issues the draw
 * call between shader.Begin and shader.End.
 */
using System;
using Bullet;
using OpenTK.Graphics.OpenGL;
using Bullet.sys;

namespace Bullet.gfx
{
	public class VBO
    {
        private int vertexBufferId;
        private int texcrdBufferId;
        private int normalBufferId;
        private int indexBufferId;
        private int MaxLength;
        private int length;
        private int[] indices;

        /// <summary>
        /// Field initializers run before the constructor body, so the shader is already loaded when
        /// Generate uses it.
        /// </summary>
        public Shader shader = Shader.Load("Texture");

        public VBO(Vector[] vertices, int[] indices)
        {
            Generate(vertices, indices);
            length = indices.Length;
            MaxLength = indices.Length;
        }

        public void Draw()
        {
            shader.Begin();

            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferId);
            int vLoc = GL.GetAttribLocation(shader.program, "Vertex");
            GL.EnableVertexAttribArray(vLoc);
            GL.VertexAttribPointer(vLoc, 3, VertexAttribPointerType.Float, false, 0, 0);
            // Generate creates the normal buffer whenever a VBO is built, so this branch runs
            // whenever GenBuffers returned a nonzero name.
            if (normalBufferId > 0)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, normalBufferId);
                int nLoc = GL.GetAttribLocation(shader.program, "Normal");
                GL.EnableVertexAttribArray(nLoc);
                GL.VertexAttribPointer(nLoc, 3, VertexAttribPointerType.Float, false, 0, 0);
            }
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexBufferId);
            // Every stored index is drawn, from the start of the buffers.
            GL.DrawElements(BeginMode.Triangles, length, DrawElementsType.UnsignedInt, 0);

            shader.End();
        }

        private void Generate(Vector[] vertices, int[] indices)
        {
            shader.Begin();
            this.indices = indices;
            GL.GenBuffers(1, out vertexBufferId);
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferId);
            // The byte size counts three 4-byte floats per Vector, so 10 vertices take 120 bytes.
            GL.BufferData<Vector>(BufferTarget.ArrayBuffer, (IntPtr)(vertices.Length * 4 * 3), vertices, BufferUsageHint.StaticDraw);

            Vector[] normals = new Vector[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
                normals[i] = Vector.UnitZ;

            GL.GenBuffers(1, out normalBufferId);
            GL.BindBuffer(BufferTarget.ArrayBuffer, normalBufferId);
            GL.BufferData<Vector>(BufferTarget.ArrayBuffer, (IntPtr)(vertices.Length * 4 * 3), normals, BufferUsageHint.StaticDraw);

            GL.GenBuffers(1, out indexBufferId);
            // Binding the index buffer here is not enough for drawing, because Draw binds it again
            // before DrawElements.
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexBufferId);
            GL.BufferData<int>(BufferTarget.ElementArrayBuffer, (IntPtr)(indices.Length * sizeof(int)), indices, BufferUsageHint.StaticDraw);
            shader.End();
        }
    }
}
