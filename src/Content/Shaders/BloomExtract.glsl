// Bloom pass 1: keeps only the parts of the scene brighter than BloomThreshold.
// Fragment shader run with SpriteBatch's vertex shader; packed into
// BloomExtract.xnb by tools/ShaderPack/shaderpack.py.

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D SceneTexture; // texture 0
uniform vec4 BloomThreshold;    // float

varying vec4 vTexCoord0;

void main()
{
    vec4 c = texture2D(SceneTexture, vTexCoord0.xy);
    float t = BloomThreshold.x;

    gl_FragColor = clamp((c - t) / (1.0 - t), 0.0, 1.0);
}
