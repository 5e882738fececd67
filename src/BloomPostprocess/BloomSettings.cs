namespace BloomPostprocess
{
    /// <summary>
    /// The values that shape the bloom postprocess: which pixels glow,
    /// how far the glow spreads and how it is mixed back into the scene.
    /// </summary>
    public class BloomSettings
    {
        #region Fields


        // Brightness (0 to 1) a pixel must exceed to contribute to the bloom.
        // Zero lets the whole scene glow; higher values keep only highlights.
        public readonly float BloomThreshold;


        // Spread of the gaussian blur applied to the bloom, roughly 1 to 10.
        public readonly float BlurAmount;


        // Scale applied to the bloom and to the original scene (the base)
        // before they are added together.
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;


        // Saturation of the bloom and of the base: 0 is grey, 1 leaves
        // the colors as they are, above 1 makes them more vivid.
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;


        #endregion


        /// <summary>
        /// Constructs a new bloom settings descriptor.
        /// </summary>
        public BloomSettings(float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }


        /// <summary>
        /// Preset bloom settings. The game uses entry 6, a moderate
        /// glow suited to 2D pixel art.
        /// </summary>
        public static readonly BloomSettings[] PresetSettings =
        {
            //                Thresh  Blur Bloom  Base  BloomSat BaseSat
            new BloomSettings(0.25f,  4,   1.25f, 1,    1,       1), // Default
            new BloomSettings(0,      3,   1,     1,    1,       1), // Soft
            new BloomSettings(0.5f,   8,   2,     1,    0,       1), // Desaturated
            new BloomSettings(0.25f,  4,   2,     1,    2,       0), // Saturated
            new BloomSettings(0,      2,   1,     0.1f, 1,       1), // Blurry
            new BloomSettings(0.5f,   2,   1,     1,    1,       1), // Subtle
            new BloomSettings(0.45f,  2,   1,     1,    1.2f,    1), // Glow
        };
    }
}
