using OpenTK.Graphics.OpenGL;
using Bullet.sys;
using System.IO;
using System.Collections.Generic;

namespace Bullet.gfx
{
	/// <summary>
	/// A GLSL program built from Data/Shaders/&lt;name&gt;.vs and &lt;name&gt;.fs. Pressing F5
	/// saves the editor text and rebuilds it while the game runs.
	/// </summary>
	public class Shader
	{
		/// <summary>
		/// The vertex shader.
		/// </summary>
		protected int vertexShader;
		/// <summary>
		/// The fragment shader.
		/// </summary>
		protected int fragmentShader;
		/// <summary>
		/// The shader program.
		/// </summary>
		public int program;

		/// <summary>
		/// A string of the shader's file name. The file name must be the same for both the vertex and fragment shaders.
		/// </summary>
		protected string shaderFile;

		/// <summary>
		/// The editor holding the vertex shader source.
		/// </summary>
		public ShaderEditor VertexEditor;
		/// <summary>
		/// The editor holding the fragment shader source.
		/// </summary>
		public ShaderEditor FragmentEditor;

		/// <summary>
		/// A string log of any information about the shader.
		/// </summary>
		private string LogInfo;
		/// <summary>
		/// A string log of errors or information about the fragment shader, if any.
		/// </summary>
		private string fragmentLog;
		/// <summary>
		/// A string log of errors or information about the vertex shader, if any.
		/// </summary>
		private string vertexLog;

		/// <summary>
		/// The model view matrix.
		/// </summary>
		private int modelViewLoc;
		/// <summary>
		/// The normal matrix.
		/// </summary>
		private int normalMatrixLoc;
		/// <summary>
		/// The projection matrix.
		/// </summary>
		private int projectionLoc;

		/// <summary>
		/// Empty constructor to invoke compiling the shaders.
		/// </summary>
		public Shader()
		{
			// shaderFile is still null here, so the file paths end in "Data/Shaders/.vs" unless a
			// subclass sets shaderFile in its Load override.
			Load();
		}

		/// <summary>
		/// Loads two shaders that are in the same folder. Both files must be in Data/Shaders/ 
		/// </summary>
		/// <param name="filename">The filename without the extension, file endings will be set to .vs vor the vertex shader and .fs for the fragment shader</param>
		protected Shader(string filename)
		{
			shaderFile = filename;
			Load();
		}

		/// <summary>
		/// Loads shaders from files, compiles and attachs them.
		/// </summary>
		public virtual void Load()
		{
			try
			{
				// Short-circuits: if the vertex shader fails, the fragment shader is never
				// compiled and fragmentLog may still be null.
				if (LoadVertexShader() && LoadFragmentShader())
					CompileShader();
				else
				{
					// A failed compile only shows the logs. program stays 0, so later UseProgram
					// calls fall back to fixed function.
					System.Windows.Forms.MessageBox.Show(fragmentLog);
					System.Windows.Forms.MessageBox.Show(vertexLog);
				}

			}
			catch
			{
				// Any exception, including a missing file, is replaced by this message and the
				// original exception is discarded.
				throw new System.Exception("Shader compilation failed: \nVertexShader: " + vertexLog + "\nFragmentShader: " + fragmentLog);
			}
		}

		/// <summary>
		/// Loads and compiles the vertex shader
		/// </summary>
		/// <returns>Return true if no compilation error, else false.</returns>
		private bool LoadVertexShader()
		{
			//Get the file for vertex shader
			using (StreamReader sr = new StreamReader("Data/Shaders/" + shaderFile + ".vs"))
			{
				//Read the whole file
				string vertShader = sr.ReadToEnd();

				//Create empty vertex shader
				vertexShader = GL.CreateShader(ShaderType.VertexShader);

				//Attach source code to shader
				GL.ShaderSource(vertexShader, vertShader);

				//Compile that shaders
				GL.CompileShader(vertexShader);

				// The editor is created only on the first load, so an F5 reload keeps the edited
				// text.
				if (VertexEditor == null)
				{
					VertexEditor = new ShaderEditor(vertShader, "Data/Shaders/" + shaderFile + ".vs");
					VertexEditor.Enabled = false;
				}
			}
			//Get shader log
			GL.GetShaderInfoLog(vertexShader, out vertexLog);
			// Success is the compile status; the log may hold warnings either way.
			VertexEditor.Log = vertexLog;

			int compiled;
			GL.GetShader(vertexShader, ShaderParameter.CompileStatus, out compiled);
			if (compiled == 0)
			{
				VertexEditor.CompilationFailed = true;
				return false;
			}
			VertexEditor.CompilationFailed = false;
			return true;
		}

		/// <summary>
		/// Loads and compiles the fragment shader
		/// </summary>
		/// <returns>Return true if no compilation error, else false.</returns>
		private bool LoadFragmentShader()
		{
			//Get the file for fragment shader
			using (StreamReader sr = new StreamReader("Data/Shaders/" + shaderFile + ".fs"))
			{
				//Read the whole file
				string fragShader = sr.ReadToEnd();

				//Create empty fragment shader
				fragmentShader = GL.CreateShader(ShaderType.FragmentShader);

				//Attach source code to shader
				GL.ShaderSource(fragmentShader, fragShader);

				//Compile that shaders
				GL.CompileShader(fragmentShader);

				if (FragmentEditor == null)
				{
					FragmentEditor = new ShaderEditor(fragShader, "Data/Shaders/" + shaderFile + ".fs");
					FragmentEditor.Enabled = false;
				}
			}
			//Get shader log
			GL.GetShaderInfoLog(fragmentShader, out fragmentLog);
			FragmentEditor.Log = fragmentLog;

			int compiled;
			GL.GetShader(fragmentShader, ShaderParameter.CompileStatus, out compiled);
			if (compiled == 0)
			{
				FragmentEditor.CompilationFailed = true;
				return false;
			}
			FragmentEditor.CompilationFailed = false;
			return true;
		}

		/// <summary>
		/// Compiles a shader program from two shaders (fragment & vertex) and then sets the location of the veriables with GL.
		/// </summary>
		private void CompileShader()
		{
			//Create empty shader program
			program = GL.CreateProgram();

			//Attach both shaders
			GL.AttachShader(program, vertexShader);
			// Linking is not checked for errors; a failed link only shows up as uniform locations
			// of -1.
			GL.AttachShader(program, fragmentShader);

			//Link this program
			GL.LinkProgram(program);

			//Delete the shaders as the program already has them
			GL.DeleteShader(vertexShader);
			// Deleting after attaching only marks the shaders, and GL frees them along with the
			// program.
			GL.DeleteShader(fragmentShader);

			//Set locations
			SetLocations();
		}

		/// <summary>
		/// Sets the locations in the program for certain variables.
		/// </summary>
		private void SetLocations()
		{
			//Find the location for anything defined in the shader program

			modelViewLoc = GL.GetUniformLocation(program, "ModelView");
			projectionLoc = GL.GetUniformLocation(program, "Projection");
			normalMatrixLoc = GL.GetUniformLocation(program, "NormalMatrix");
		}

		/// <summary>
		/// Runs Update on every cached shader, so each one sets itself as the current program in
		/// turn and the last one wins.
		/// </summary>
		public static void StaticUpdate()
		{
			foreach ( Shader shader in Shaders.Values )
				shader.Update();
		}

		/// <summary>
		/// Updates the shader class.
		/// </summary>
		public virtual void Update()
		{
			// Only reloads when one of the editors is open, so F5 has no effect on shaders whose
			// editors are hidden.
			if (Input.GetOnce("F5"))
				if (VertexEditor.Enabled || FragmentEditor.Enabled)
				{
					StreamWriter sw = new StreamWriter("Data/Shaders/" + shaderFile + ".fs");
					using (sw)
					{
						sw.Write(FragmentEditor.Text);
					}
					StreamWriter sw2 = new StreamWriter("Data/Shaders/" + shaderFile + ".vs");
					using (sw2)
					{
						sw2.Write(VertexEditor.Text);
					}
					// The old program is deleted only after both new shaders compile, so a broken
					// edit leaves the running program in place.
					if (LoadVertexShader() && LoadFragmentShader())
					{
						Unload();
						CompileShader();
					}
					else
					{
						// The running program keeps its own shaders; the new ones go.
						GL.DeleteShader(vertexShader);
						GL.DeleteShader(fragmentShader);
					}
				}
			// Tell the program we want to use it
			GL.UseProgram(program);
		}

		/// <summary>
		/// Deletes the shader program from OpenGL.
		/// </summary>
		public virtual void Unload()
		{
			//Delete all the shaders that are in the program
			//The shaders are detached automatically
			GL.DeleteProgram(program);
		}

		public void Begin()
		{
			// Tell the program we want to use it
			GL.UseProgram(program);

			// Object matrix times camera transform gives the modelview in the row-vector
			// convention Calc uses.
			Matrix world = (Game.CurrentScene.CurrentMatrix * Game.CurrentScene.Camera.Transform);

			Matrix mv = world;
			// Clears translation and projective terms so that only the upper 3x3 rotation and
			// scale contribute to the normal matrix.
			mv.M23 = 0;
			mv.M13 = 0;
			mv.M03 = 0;
			mv.M32 = 0;
			mv.M31 = 0;
			mv.M30 = 0;
			mv.M33 = 1;
			// Inverse-transpose keeps normals perpendicular to surfaces under non-uniform scale.
			mv = Matrix.Transpose(mv);
			mv.Invert();

			float[] normalMatrix = new float[]{
				mv.M00, mv.M01, mv.M02,
				mv.M10, mv.M11, mv.M12,
				mv.M20, mv.M21, mv.M22
			};

			// Passed with transpose false; the row-major layout matches GLSL column-major when the
			// shader uses the vector-on-the-right convention.
			GL.UniformMatrix4(modelViewLoc, 1, false, world);
			GL.UniformMatrix4(projectionLoc, 1, false, Game.CurrentScene.Camera.Projection);
			GL.UniformMatrix3(normalMatrixLoc, 1, false, normalMatrix);

			Vector lightpos = new Vector(0, 8, 5);
			Vector lightpos2 = new Vector(0, -6, 4);

			// Transforms our lights location into our camera space
			lightpos = Calc.Transform(lightpos, Game.CurrentScene.Camera.Transform);
			lightpos2 = Calc.Transform(lightpos2, Game.CurrentScene.Camera.Transform);

			// It needs to be set, from where i understood it needs to be set every draw frame
			GL.UseProgram(program);

			int location = GL.GetUniformLocation(program, "lightpos");
			// Uploads two vec3 values into a uniform array named lightpos. The light positions are
			// fixed in world space and converted to camera space every call.
			GL.Uniform3(location, 2, new float[] { lightpos.X, lightpos.Y, lightpos.Z, lightpos2.X, lightpos2.Y, lightpos2.Z });
		}

		public void End()
		{
			GL.UseProgram(0);
		}

		#region static

		/// <summary>
		/// Cache keyed by file name, so every user of the same name shares one program and its
		/// editors.
		/// </summary>
		protected static Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

		public static Shader Load(string filename)
		{
			if (string.IsNullOrEmpty(filename))
				filename = "DefaultShader";

			Shader shader;
			if (Shaders.TryGetValue(filename, out shader))
				return shader;

			// For "DefaultShader", shader stays null and is neither cached nor created; callers
			// receive null.
			if (filename == "DefaultShader")
			{
			}
			else
			{
				shader = new Shader(filename);
			}
			if(shader != null)
				Shaders.Add(filename, shader);

			return shader;
		}
		#endregion
	}
}
