/*
 * Drives a per-fragment lighting shader with two lights, a diffuse texture and a normal map. Load
 * sets the shader file name and loads both textures before the base load, and the uniform lookups
 * after it use program. BindTextures attaches the textures to units 0 and 1. Update moves two
 * fixed lights through the current camera transform and uploads them.
 */
using OpenTK.Graphics.OpenGL;
using Bullet.sys;
using OpenTK;

namespace Bullet.gfx
{
    public class FragmentLighting : Shader
    {
        public Texture texture, normalmap;

        Vector LightPosition1, LightPosition2;
        public int textureid;

        public override void  Load()
        {
            shaderFile = "FragmentLighting";
            texture = Texture.Load("chest.png");
            normalmap = Texture.Load("asdnormal.png");
            
            base.Load();


            int location = GL.GetUniformLocation(program, "texture");
            GL.Uniform1(location, texture.Id);
            location = GL.GetUniformLocation(program, "normalmap");
            GL.Uniform1(location, normalmap.Id);

        }


        public void BindTextures()
        {

            //DIFFUSE MAP
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, texture.Id);
            int location = GL.GetUniformLocation(program, "texture");
            // A sampler uniform takes the texture unit index, not the texture id, so 0 matches
            // Texture0 above.
            GL.Uniform1(location, 0);

            //NORMALMAP
            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(TextureTarget.Texture2D, normalmap.Id);
            int location2 = GL.GetUniformLocation(program, "normalmap");
            GL.Uniform1(location2, 1);
        }

        public override void Update()
        {
            if (Input.GetOnce("F9")) VertexEditor.Enabled = !VertexEditor.Enabled;
            if (Input.GetOnce("F11")) FragmentEditor.Enabled = !FragmentEditor.Enabled;

            LightPosition1 = new Vector(-2, 1, 5);
            LightPosition2 = new Vector(0, -2, 0);
            
            // Both lights are reset to fixed coordinates every frame before this step, so the
            // transform never builds up across frames.
            LightPosition1 = Calc.Transform(LightPosition1, Game.CurrentScene.Camera.Transform);
            LightPosition2 = Calc.Transform(LightPosition2, Game.CurrentScene.Camera.Transform);

            GL.UseProgram(program);
            //Lighting + atributes...
            int location = GL.GetUniformLocation(program, "lightpos");
            // A count of 2 uploads the six floats as two vec3 values into the lightpos array, and
            // maxLights below matches that count.
            GL.Uniform3(location, 2, new float[]{LightPosition1.X,LightPosition1.Y,LightPosition1.Z,LightPosition2.X, LightPosition2.Y,LightPosition2.Z});
            location = GL.GetUniformLocation(program, "maxLights");
            GL.Uniform1(location, 2);
            
            
            GL.UseProgram( 0);

            base.Update();
        }
    }
}
