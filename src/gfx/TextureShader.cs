using OpenTK.Graphics.OpenGL;
using Bullet.sys;

namespace Bullet.gfx
{
	
	/// <summary>
	/// Uses the "Texture" shader files, with one texture per instance and two moving lights.
	/// </summary>
	public class TextureShader : Shader
	{
		public sys.Texture texture;
		private string TextureName;

		/// <summary>
		/// This calls the public base constructor, whose Load is the override below, and that runs
		/// before TextureName is assigned, so the named texture is loaded here once it is set.
		/// </summary>
		public TextureShader(string textureName)
		{
			TextureName = textureName;
			texture = Texture.Load(TextureName);
		}

		public override void Load()
		{
			shaderFile = "Texture";
			texture = Texture.Load(TextureName);
			// base.Load builds the program that the texture uniform is set on.
			base.Load();

			GL.UseProgram(program);

			//Set texture unit to zero
			int textureLoc = GL.GetUniformLocation(program, "texture");
			// A sampler uniform takes a texture unit index, not the texture object id.
			GL.Uniform1(textureLoc, 0);

			GL.UseProgram(0);
		}

		public override void Update()
		{
			// Light one moves up and down between -3 and 3, and light two circles at radius 15 at
			// twice the rate; both are driven by Time.Total.
			float z = sys.Calc.Sin(Time.Total) * 3;

			Vector lightpos = new Vector(0, z, -3);
			Vector lightpos2 = new Vector(sys.Calc.Sin(Time.Total * 2) * 15, 4, sys.Calc.Cos(Time.Total * 2) * 15);

			// Transforms our lights location into our camera space
			lightpos = Calc.Transform(lightpos, Game.CurrentScene.Camera.Transform);
			lightpos2 = Calc.Transform(lightpos2, Game.CurrentScene.Camera.Transform);

			// It needs to be set, from where i understood it needs to be set every draw frame
			GL.UseProgram(program);

			int location = GL.GetUniformLocation(program, "lightpos");
			GL.Uniform3(location, 2, new float[] { lightpos.X, lightpos.Y, lightpos.Z, lightpos2.X, lightpos2.Y, lightpos2.Z });

			base.Update();
		}
	}
}
