/*
 * Holds keyboard and mouse state fed in by window events and read by game code. Keys and mouse
 * buttons share one dictionary keyed by name, each with a three-value state. A press sets Once,
 * UpdatePreEvent turns Once into Down, and a release sets Up. UpdatePreEvent also clears the text
 * and wheel values. UpdatePostEvent recenters a locked cursor and zeroes Delta when no move
 * arrived since the previous UpdatePostEvent. Get is true while held, and GetOnce only until the
 * next UpdatePreEvent after a press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Bullet.sys
{
    public static class Input
    {
        enum ControlState
        {
            Once = 0,
            Down = 1,
            Up = 2
        }

        /// <summary>
        /// Keys are Keys enum names, or "Mouse" followed by a MouseButtons name.
        /// </summary>
        private static Dictionary<string, ControlState> Controls = new Dictionary<string, ControlState>();
        public static Vector2 Position;
        public static Vector2 Delta;

        private static bool mouseLocked = false;
        private static bool mouseMoved = false;
        private static Vector2 previousPosition;

        /// <summary>
        /// Normalized direction from the window center to the cursor.
        /// </summary>
        public static Vector2 UnitFromCenter;


        public static int Wheel { get; private set; }
        public static String Text { get; private set; }


        public static void UpdatePreEvent()
        {
            // Copying the keys first lets the loop change values without altering the collection
            // it enumerates.
            string[] updated = Controls.Keys.ToArray<string>();

            foreach (string key in updated)
            {
                ControlState cstate = Controls[key];
                if (cstate == ControlState.Once) Controls[key] = ControlState.Down;
            }

            Text = "";
            SetWheel(0);
        }

        public static void UpdatePostEvent()
        {
            if (mouseLocked)
            {
                // Moving the cursor back to the center is what lets Set(int, int) measure locked
                // movement from the center.
                Cursor.Position = Settings.WindowCenter;
            }

            if (!mouseMoved) Delta = Vector2.Zero;
            else mouseMoved = false;
        }

        public static void SetText(string text)
        {
            // Text appends, so several characters arriving before the next UpdatePreEvent are all
            // kept.
            Text += text;
        }

        public static void SetWheel(int value)
        {
            Wheel = value;
        }

        public static void Set(Keys key, bool down)
        {
            Set(key.ToString(), down);
        }

        /// <summary>
        /// Mouse buttons are kept apart from keys of the same name, such as the Left arrow.
        /// </summary>
        public static void Set(MouseButtons button, bool down)
        {
            Set("Mouse" + button.ToString(), down);
        }

        static void Set(string control, bool down)
        {
            ControlState state;
            // Every down event sets Once again, so a repeated down makes GetOnce true once more.
            if (down) state = ControlState.Once;
            else state = ControlState.Up;

            try
            {
                Controls[control] = state;
            }
            catch
            {
                Controls.Add(control, state);
            }
        }

        public static void Set(int x, int y)
        {
            Position = new Vector2(x, y);
            // For example, with an 800×600 window and the cursor at (410, 295), the locked Delta
            // is (10, -5). Unlocked, Delta is the move since the previous call.
            if (mouseLocked) Delta = Position - new Vector2(Settings.Width / 2, Settings.Height / 2);
            else Delta = Position - previousPosition;
            previousPosition = Position;
            UnitFromCenter = Position - new Vector2(Settings.Width / 2, Settings.Height / 2);
            UnitFromCenter.Normalize();
            mouseMoved = true;
        }

        public static bool Get(Keys key)
        {
            return Get(key.ToString());
        }

        public static bool Get(MouseButtons button)
        {
            return Get("Mouse" + button.ToString());
        }

        public static bool Get(string control)
        {
            try
            {
                // An unknown name makes the lookup throw, and the catch reports it as not pressed.
                ControlState state = Controls[control];
                return state == ControlState.Once || state == ControlState.Down;
            }
            catch
            {
                return false;
            }
        }

        public static bool GetOnce(Keys key)
        {
            return GetOnce(key.ToString());
        }

        public static bool GetOnce(MouseButtons button)
        {
            return GetOnce("Mouse" + button.ToString());
        }

        public static bool GetOnce(string control)
        {
            try
            {
                ControlState state = Controls[control];
                return state == ControlState.Once;
            }
            catch
            {
                return false;
            }
        }

        public static void LockMouse()
        {
            mouseLocked = true;

            Cursor.Hide();
        }

        public static void ReleaseMouse()
        {
            mouseLocked = false;

            Cursor.Show();
        }
    }
}
