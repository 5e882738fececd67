// Bloom pass 4: adds the blurred bloom (texture 0) to the original scene
// (texture 1), adjusting the saturation and intensity of each.
// Fragment shader run with SpriteBatch's vertex shader; packed into
// BloomCombine.xnb by tools/ShaderPack/shaderpack.py.

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform sampler2D BloomTexture; // texture 0
uniform sampler2D BaseTexture;  // texture 1
uniform vec4 BloomIntensity;    // float
uniform vec4 BaseIntensity;     // float
uniform vec4 BloomSaturation;   // float
uniform vec4 BaseSaturation;    // float

varying vec4 vTexCoord0;

// Moves a color towards (saturation < 1) or away from (> 1) its grey.
vec4 AdjustSaturation(vec4 color, float saturation)
{
    float grey = dot(color.rgb, vec3(0.3, 0.59, 0.11));

    return mix(vec4(grey), color, saturation);
}

void main()
{
    vec4 bloom = texture2D(BloomTexture, vTexCoord0.xy);
    vec4 base = texture2D(BaseTexture, vTexCoord0.xy);

    bloom = AdjustSaturation(bloom, BloomSaturation.x) * BloomIntensity.x;
    base = AdjustSaturation(base, BaseSaturation.x) * BaseIntensity.x;

    // Darken the base where the bloom is bright, so it does not burn out.
    base *= 1.0 - clamp(bloom, 0.0, 1.0);

    gl_FragColor = base + bloom;
}
