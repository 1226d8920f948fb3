#version 120
attribute vec3 Vertex;
attribute vec3 Normal;
attribute vec2 TexCoord;
attribute vec4 Color;
uniform mat4 ModelView;
uniform mat4 Projection;
uniform mat3 NormalMatrix;
varying vec3 position;
varying vec3 normal;
varying vec2 uv;
varying vec4 color;

void main()
{
    vec4 p = ModelView * vec4(Vertex, 1.0);
    position = p.xyz;
    normal = NormalMatrix * Normal;
    uv = TexCoord;
    color = Color;
    gl_Position = Projection * p;
}
