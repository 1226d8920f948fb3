using System;
using System.Collections.Generic;
using OpenTK.Graphics.OpenGL;
using Bullet.sys;

namespace Bullet
{
    /// <summary>
    /// Holds the root GameObjects that register with it and passes each frame's calls to them.
    /// Disabled roots are skipped in every pass.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// One camera: the one OldGame moves and SkyCube centres on.
        /// </summary>
        public Camera Camera = OldGame.Camera;

        List<GameObject> gameObjects = new List<GameObject>();
        Stack<Matrix> matrices = new Stack<Matrix>();

        /// <summary>
        /// The model matrix of what is drawn now; Identity when nothing is pushed.
        /// </summary>
        public Matrix CurrentMatrix
        {
            get { return matrices.Count == 0 ? Matrix.Identity : matrices.Peek(); }
        }

        /// <summary>
        /// A scene's own Load creates its objects, then calls this. Objects created while loading
        /// register during the loop, so it runs by index.
        /// </summary>
        public virtual void Load()
        {
            for (int i = 0; i < gameObjects.Count; i++)
                if (!gameObjects[i].Loaded)
                    gameObjects[i].Load();
        }

        /// <summary>
        /// Roots not yet loaded are skipped, as GameObject.Update does for children.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < gameObjects.Count; i++)
                if (gameObjects[i].Enabled && gameObjects[i].Loaded)
                    gameObjects[i].Update();
        }

        public void DrawBackground()
        {
            Each(root => root.DrawBackground(), false);
        }

        public void Render()
        {
            Each(root => root.Render(), true);
        }

        public void Draw()
        {
            Each(root => root.Draw(), true);
        }

        public void Unload()
        {
            Each(root => root.Unload(), false);
        }

        /// <summary>
        /// Calls every enabled root, by index, so roots created during the call are reached too;
        /// with transform, the root's LocalTransform is pushed around its call.
        /// </summary>
        private void Each(Action<GameObject> call, bool transform)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                GameObject root = gameObjects[i];
                if (!root.Enabled)
                    continue;
                Matrix m = root.LocalTransform;
                if (transform)
                    PushMatrix(ref m);
                call(root);
                if (transform)
                    PopMatrix();
            }
        }

        public void RegisterGameObject(GameObject gameObject)
        {
            gameObjects.Add(gameObject);
        }

        /// <summary>
        /// Removes a root object.
        /// </summary>
        public void Destroy(GameObject gameObject)
        {
            gameObjects.Remove(gameObject);
        }

        /// <summary>
        /// CurrentMatrix becomes m times CurrentMatrix, and GL's current matrix is multiplied
        /// the same way, so fixed-function drawing and shaders see one transform. Each push needs
        /// its PopMatrix.
        /// </summary>
        public void PushMatrix(ref Matrix m)
        {
            matrices.Push(m * CurrentMatrix);
            GL.PushMatrix();
            GL.MultMatrix((float[])m);
        }

        public void PopMatrix()
        {
            matrices.Pop();
            GL.PopMatrix();
        }
    }
}
