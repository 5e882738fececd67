// Bloom passes 2 and 3: one direction of a separable gaussian blur.
// BloomComponent sizes its arrays from the 15 elements of SampleWeights.
// Fragment shader run with SpriteBatch's vertex shader; packed into
// GaussianBlur.xnb by tools/ShaderPack/shaderpack.py.

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D SourceTexture; // texture 0
uniform vec4 SampleWeights[15];  // float
uniform vec4 SampleOffsets[15];  // vec2

varying vec4 vTexCoord0;

void main()
{
    vec4 c = vec4(0.0);

    for (int i = 0; i < 15; i++)
    {
        c += texture2D(SourceTexture, vTexCoord0.xy + SampleOffsets[i].xy) * SampleWeights[i].x;
    }

    gl_FragColor = c;
}
