#version 120
uniform sampler2D texture;
uniform sampler2D normalmap;
uniform vec3 lightpos[2];
uniform int maxLights;
varying vec3 position;
varying vec3 normal;
varying vec2 uv;
varying vec4 color;

void main()
{
    vec3 n = normalize(normal + (texture2D(normalmap, uv).rgb - 0.5) * 0.2);
    float light = 0.3;
    for (int i = 0; i < maxLights; i++)
        light += 0.5 * max(dot(n, normalize(lightpos[i] - position)), 0.0);
    gl_FragColor = vec4(texture2D(texture, uv).rgb * color.rgb * light, color.a);
}
