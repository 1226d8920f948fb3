/*
 * Window hosting a docked GLControl. It forwards the control's keyboard and mouse events into the
 * static Input state and keeps Settings.WindowCenter at the screen position of the client-area
 * centre on move and resize. Closing it calls Game.Shutdown. SwapBuffer presents the frame and
 * then clears colour and depth for the next one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OpenTK; 
using OpenTK.Graphics.OpenGL;
using Bullet.sys;

namespace Bullet
{
    public class ViewportForm : Form
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Designer generated code

        private IContainer components = null;

        /// <summary>
        /// Creates the GL control with the default graphics mode and a 3.0 context request, vsync
        /// off and docked to fill the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.glControl = new OpenTK.GLControl(OpenTK.Graphics.GraphicsMode.Default, 3, 0, OpenTK.Graphics.GraphicsContextFlags.Default);
            this.SuspendLayout();
            // 
            // glControl
            // 
            this.glControl.BackColor = System.Drawing.Color.Black;
            this.glControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.glControl.Location = new System.Drawing.Point(0, 0);
            this.glControl.Name = "glControl";
            this.glControl.TabIndex = 0;
            this.glControl.VSync = false;
            // 
            // ViewportForm
            // 
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.glControl);
            this.Text = "ViewportForm";
            this.ResumeLayout(false);
            
        }

        #endregion
        
        GLControl glControl;
        public ViewportForm(int width, int height)
        {
            InitializeComponent();
            // Both sizes are set so the client area is width by height. Later resizes are copied
            // across in OnResize.
            glControl.ClientSize = this.ClientSize = new Size(width, height);
            #region Events
            glControl.KeyDown += new KeyEventHandler(glControl_KeyDown);
            glControl.KeyUp += new KeyEventHandler(glControl_KeyUp);
            glControl.MouseDown += new MouseEventHandler(glControl_MouseDown);
            glControl.MouseUp += new MouseEventHandler(glControl_MouseUp);
            glControl.MouseMove += new MouseEventHandler(glControl_MouseMove);
            glControl.MouseWheel += new MouseEventHandler(glControl_MouseWheel);
            glControl.KeyPress += new KeyPressEventHandler(glControl_KeyPress);
            glControl.PreviewKeyDown += new PreviewKeyDownEventHandler(glControl_PreviewKeyDown);
            

            this.Move += new EventHandler(form_Move);

            #endregion
        }

		/// <summary>
		/// Key presses are recorded here and releases in KeyUp. Mono raises no PreviewKeyDown
		/// from Application.DoEvents, so KeyDown records them too, and handles F12.
		/// </summary>
		void glControl_PreviewKeyDown (object sender, PreviewKeyDownEventArgs e)
		{
			Input.Set(e.KeyCode, true);
		}

		void glControl_KeyPress (object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			string keyChar = e.KeyChar.ToString();
			
			// Letters, digits, punctuation, whitespace and symbols pass through as text. Other
			// control characters, such as backspace, are dropped.
			if(char.IsLetter(keyChar[0])||char.IsDigit(keyChar[0])||char.IsPunctuation(keyChar[0])||
			   char.IsWhiteSpace(keyChar[0])||char.IsSymbol(keyChar[0]))
				Input.SetText(keyChar);
		}

        void glControl_MouseWheel(object sender, MouseEventArgs e)
        {
            // One wheel notch is 120 units, so a Delta of 240 gives 2. Integer division turns a
            // partial delta such as 60 into 0.
            Input.SetWheel(e.Delta / 120);
        }

        void glControl_MouseMove(object sender, MouseEventArgs e)
        {
            Input.Set(e.X, e.Y);
        }

        void glControl_MouseDown(object sender, MouseEventArgs e)
        {
            Input.Set(e.Button, true);
        }

        void glControl_MouseUp(object sender, MouseEventArgs e)
        {
            Input.Set(e.Button, false);
        }

        void glControl_KeyDown(object sender, KeyEventArgs e)
        {
            Input.Set(e.KeyCode, true);
            // F12 closes the window, which shuts the game down through OnFormClosed.
            if (e.KeyCode == Keys.F12)
                Close();
        }

        void glControl_KeyUp(object sender, KeyEventArgs e)
        {
            Input.Set(e.KeyCode, false);
        }

        private void form_Move(object sender, EventArgs e)
        {
            // An 800x600 client area gives the point (400,300), converted to screen coordinates.
            Settings.WindowCenter = this.PointToScreen(new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Shuts the game down before the base closing handler runs.
            Game.Shutdown();
            base.OnFormClosed(e);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            glControl.ClientSize = this.ClientSize;
            Settings.WindowCenter = this.PointToScreen(new Point(this.ClientRectangle.Width / 2, this.ClientRectangle.Height / 2));
        }
        public void SwapBuffer()
        {
            // Swaps only once a context exists. The clear runs either way, so the next frame
            // starts blank.
            if(glControl.Context!=null)
            glControl.SwapBuffers();

            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
        }
	}
}
