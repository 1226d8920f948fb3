/*
 * Interactive box. Each Update compares the mouse position from OldGame.MouseCoords with the
 * control's world rectangle, fires OnEnter or OnLeft when hover state changes, and tracks
 * dragging. A drag starts on a left click while hovering and continues, even off the control,
 * until the left button is no longer held. DragDelta holds the cursor movement since the previous
 * Update and is zero otherwise. Children are updated afterwards through the base chain.
 */
using Bullet.sys;
using System.Windows.Forms;

namespace Bullet.ui
{
    public class UiControl : Box
    {
        public UiControl() : base() { }
        public UiControl(GameObject parent)
            : base(parent)
        {
            // Only this constructor sets Name. The parameterless one leaves it null.
            Name = "UiControl";
        }

        #region Drops Events
        Vector2 previousCursor;
        public Vector2 LocalCursor;
        public Vector2 DragDelta { get; private set; }
        bool dragging = false;
        #endregion

        public bool IsHovering = false;
        public override void Update()
        {
            Vector2 cursor = OldGame.MouseCoords;
            Vector2 position = WorldPosition.Xy;
            bool hover;
            // The comparisons are strict, so a cursor exactly on an edge counts as outside. At
            // position (10,10) with Width 100, x = 10 and x = 110 are not hovering.
            if (cursor.X > position.X && cursor.X< position.X + Width && cursor.Y > position.Y && cursor.Y < position.Y + Height)
                hover = true;
            else
                hover = false;
            if (hover && !IsHovering)
                OnEnter();
            else if(!hover && IsHovering)
                OnLeft();

            IsHovering = hover;

            if ((IsHovering && Input.GetOnce(MouseButtons.Left)) || dragging)
            {
                // previousCursor is updated every frame, so the first drag frame reports movement
                // since the last Update. A cursor at (50,40) after (45,40) gives (5,0).
                DragDelta = cursor - previousCursor;
                dragging = true;
                // The Update that finds the button released still reports that frame's delta
                // before the drag ends.
                if (!Input.Get(MouseButtons.Left))
                    dragging = false;
            }
            else
                DragDelta = Vector2.Zero;

            previousCursor = cursor;
            base.Update(); 
        }

        public virtual void OnEnter() { }
        public virtual void OnLeft() { }

        public override void Draw()
        {
            base.Draw();
        }

        
    }
}
