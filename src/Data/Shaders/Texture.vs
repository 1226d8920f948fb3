#version 120
attribute vec3 Vertex;
attribute vec3 Normal;
attribute vec2 TexCoord;
attribute vec4 Color;
uniform mat4 ModelView;
uniform mat4 Projection;
uniform mat3 NormalMatrix;
uniform vec3 lightpos[2];
varying vec2 uv;
varying vec4 color;
varying float light;

void main()
{
    vec4 position = ModelView * vec4(Vertex, 1.0);
    vec3 normal = normalize(NormalMatrix * Normal);
    light = 0.4;
    for (int i = 0; i < 2; i++)
        light += 0.4 * max(dot(normal, normalize(lightpos[i] - position.xyz)), 0.0);
    uv = TexCoord;
    color = Color;
    gl_Position = Projection * position;
}
