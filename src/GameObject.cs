/*
 * Scene-graph node. A root object (no parent) is queued with Loader and registered with the
 * current scene; any other object adds itself to its parent's child list. Position, Rotation and
 * Scale make LocalTransform, and Transform chains it through every ancestor. Load, Update, Draw,
 * Render, DrawBackground, Unload and the editor methods each recurse through the children. Draw
 * and Render wrap each child in a GL push/pop and a Scene matrix push/pop of that child's
 * LocalTransform. Only Load sets Loaded, and Update skips children that are not yet loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Bullet;
using Bullet.Interfaces;
using Bullet.sys;

namespace Bullet
{
    public class GameObject : ILoadable
    {
        /// <summary>
        /// Null makes this a root. Only the constructor sets it, so assigning it later does not
        /// move the object into another parent's child list.
        /// </summary>
        public GameObject Parent;
        public Vector Position;
        public Vector Rotation;
        /// <summary>
        /// XmlIgnore keeps Enabled, Editing and Loaded out of XML serialization, so a deserialized
        /// object starts enabled, not editing and not loaded.
        /// </summary>
        [XmlIgnore]
        public bool Enabled = true;
        [XmlIgnore]
        public bool Editing = false;
        /// <summary>
        /// This field is private, so XmlSerializer skips it and children are not serialized with
        /// their parent.
        /// </summary>
        List<GameObject> Childs= new List<GameObject>();
        public Vector Scale = Vector.One;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor, and this one makes a root object that
        /// is queued and registered.
        /// </summary>
        public GameObject()
            : this(null) { }

        public GameObject(GameObject _parent)
        {
            if (_parent == null)
            {
                Loader.Enqueue(this);
                Game.CurrentScene.RegisterGameObject(this);
            }
            else
            {
                Parent = _parent;
                Parent.AddChild(this);
            }
        }

        public Matrix LocalTransform
        {
            // Rotation is in degrees, and Calc.Rad is pi/180, so 90 becomes about 1.5708
            // radians. The steps run in the order scale, X, Y, Z rotation, then translation.
            get { return Matrix.Scale(Scale) * Matrix.RotationX(Rotation.X * Calc.Rad) * Matrix.RotationY(Rotation.Y * Calc.Rad) * Matrix.RotationZ(Rotation.Z * Calc.Rad) * Matrix.Translation(Position.X, Position.Y, Position.Z); } 
        }

        public Matrix Transform
        {
            get
            {
                // Applies the local transform first, then the parent's full transform, recursing
                // to the root. With a root at (10,0,0), a child at (1,0,0) and no rotation or
                // scale, the child's origin maps to (11,0,0).
                if (Parent == null)
                    return LocalTransform;
                else
                    return Matrix.Mul(LocalTransform, Parent.Transform);
            }
        }
        public Vector WorldPosition
        {
            get
            {
                // Maps the local origin through the full Transform, which gives the world
                // translation including every ancestor's rotation and scale.
                if (Parent == null)
                    return Calc.Transform(Vector.Zero, Transform);
                else
                    return Calc.Transform(Vector.Zero, Transform);
            }
        }

        public virtual void Load()
        {
            // Children finish loading before this object is marked Loaded.
            foreach (var child in Childs)
                child.Load();

            Loaded = true;
        }

        public virtual void Update()
        {
            // Iterates by index rather than with foreach, so a child's Update can add to Childs
            // without breaking an enumerator, and a newly added child is visited in the same pass.
            for (int i = 0; i < Childs.Count; i++)
                if (Childs[i].Loaded)
                    Childs[i].Update();
        }

        public virtual void Draw()
        {
            // Draw loads only this object. An unloaded child is loaded by its own Draw call.
            if (!Loaded)
                Load();
            foreach (var child in Childs)
            {
                // The GL stack and the Scene stack are pushed and popped in mirrored order, so
                // both stay balanced for each child.
                GL.PushMatrix();
                Matrix m = child.LocalTransform;
                Scene.PushMatrix(ref m);
                child.Draw();
                Scene.PopMatrix();
                GL.PopMatrix();
            }
        }

        public virtual void DrawBackground()
        {
            if (!Loaded)
                Load();
            foreach (var child in Childs)
            {
                // DrawBackground pushes no matrices, so children draw in this object's space, not
                // in their own local space.
                if (!child.Loaded)
                    child.Load();
                child.DrawBackground();
            }
        }

        public virtual void Render()
        {
            // A disabled object skips its whole subtree, including lazy loading.
            if (!Enabled)
                return;

            if (!Loaded)
                Load();
            foreach (var child in Childs)
            {
                if (!child.Loaded)
                    child.Load();

                GL.PushMatrix();
                Matrix m = child.LocalTransform;
                Scene.PushMatrix(ref m);
                child.Render();
                Scene.PopMatrix();
                GL.PopMatrix();
            }
        }

        public virtual void Unload()
        {
            foreach (var child in Childs)
                child.Unload();
        }

        public virtual void EditorUpdate()
        {
            foreach (var child in Childs)
                child.EditorUpdate();
        }

        public virtual void EditorRender()
        {
            foreach (var child in Childs)
                child.EditorRender();
        }

        public virtual void EditorDraw()
        {
            foreach (var child in Childs)
                child.EditorDraw();
        }

        /// <summary>
        /// Adds a Child to the GameObject
        /// </summary>
        /// <param name="gameObject">GameObject to add</param>
        public void AddChild(GameObject gameObject)
        {
            Childs.Add(gameObject);
        }

        /// <summary>
        /// Removes a child from the GameObject
        /// </summary>
        /// <param name="gameObject">The GameObject to remove</param>
        public void RemoveChild(GameObject gameObject)
        {
            Childs.Remove(gameObject);
        }

        public Vector WorldPositionWithOffset(Vector offset)
        {
            // With a parent, the offset goes through the full transform. A root returns Position
            // plus offset and ignores its own Rotation and Scale.
            if (Parent!=null)
                return Calc.Transform(offset, Transform);
            else
                return Position + offset;
        }

        /// <summary>
        /// Destroys this object and all its childs.
        /// </summary>
        public void Destroy()
        {
            // A root is handed to the scene. A child is only taken out of its parent's list, and
            // its Parent field keeps its value.
            if (Parent == null)
                Game.CurrentScene.Destroy(this);
            else
                Parent.RemoveChild(this);
        }

        private void DestroyChilds()
        {
            foreach (var child in Childs)
                child.DestroyChilds();
        }

        protected GameObject Root
        {
            get
            {
                if (Parent == null)
                    return this;
                // Recursion ends at the first ancestor that has no parent.
                return Parent.Root;
            }
        }
        protected Scene Scene
        {
            get
            {
                return Game.CurrentScene;
            }
        }
        protected Camera Camera
        {
            get
            {
                return Scene.Camera;
            }
        }
        private bool loaded;
        [XmlIgnore]
        public bool Loaded { get { return loaded; } private set { loaded = value; } }
        public void FinishedLoading()
        {
        }
    }
}
