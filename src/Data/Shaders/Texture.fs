#version 120
uniform sampler2D texture;
varying vec2 uv;
varying vec4 color;
varying float light;

void main()
{
    gl_FragColor = vec4((color.rgb + texture2D(texture, uv).rgb) * light, 1.0);
}
