using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BloomPostprocess
{
    /// <summary>
    /// Helper for adding HDR glow bloom postprocessing effect
    /// to an XNA Game Studio 4.0 project.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        #region Fields


        // Choose what display settings the bloom should use.
        BloomSettings settings = BloomSettings.PresetSettings[0];

        IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;

        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }


        /// <summary>
        /// Gets or sets which intermediate bloom buffer should be
        /// displayed during the final postprocessing step. Normally this
        /// should be set to FinalResult, but if you want to look at the
        /// intermediate buffers you can change it to PreBloom,
        /// BlurredHorizontally or BlurredBothWays.
        /// </summary>
        public IntermediateBuffer ShowBuffer
        {
            get { return showBuffer; }
            set { showBuffer = value; }
        }

        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }


        // Effect used to extract the bright areas of the image.
        Effect bloomExtractEffect;

        // Effect used for the gaussian blur.
        Effect gaussianBlurEffect;

        // Effect used for the final combining pass.
        Effect bloomCombineEffect;

        // The rendertarget we draw the main scene into.
        RenderTarget2D sceneRenderTarget;

        // Two rendertargets for the bloom processing. These are half the
        // size of the backbuffer, in order to minimize fillrate costs.
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;


        // Temporary storage for calculating the blur weights.
        // This is only reallocated if SampleCount changes.
        int previousSampleCount = -1;
        float[] sampleWeights;
        Vector2[] sampleOffsets;


        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public BloomComponent(Game game)

            : base(game)
        {
            if (game == null)
                throw new ArgumentNullException("game");

          

        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            bloomExtractEffect = Game.Content.Load<Effect>("Shaders/BloomExtract");
            bloomCombineEffect = Game.Content.Load<Effect>("Shaders/BloomCombine");
            gaussianBlurEffect = Game.Content.Load<Effect>("Shaders/GaussianBlur");

            // Look up the resolution and format of our main backbuffer.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            SurfaceFormat format = pp.BackBufferFormat;

            // Create a texture for rendering the main scene, prior to postprocessing.
            sceneRenderTarget = new RenderTarget2D(GraphicsDevice, width, height, false,
                                                   format, pp.DepthStencilFormat, pp.MultiSampleCount,
                                                   RenderTargetUsage.DiscardContents);

            // Create two rendertargets for the bloom processing. These are half the
            // size of the backbuffer, in order to minimize fillrate costs. Reducing
            // the resolution in this way doesn't hurt quality, because we are going
            // to be blurring the bloom images in any case.
            width /= 2;
            height /= 2;

            renderTarget1 = new RenderTarget2D(GraphicsDevice, width, height, false, format, DepthFormat.None);
            renderTarget2 = new RenderTarget2D(GraphicsDevice, width, height, false, format, DepthFormat.None);
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            if (sceneRenderTarget != null)
                sceneRenderTarget.Dispose();

            if (renderTarget1 != null)
                renderTarget1.Dispose();

            if (renderTarget2 != null)
                renderTarget2.Dispose();
        }


        /// <summary>
        /// This should be called at the very start of the scene rendering. The bloom
        /// component uses it to redirect drawing into its custom rendertarget, so it
        /// can capture the scene image in preparation for postprocessing.
        /// </summary>
        public void BeginDraw()
        {
            if (Visible)
            {
                GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            }
        }


        /// <summary>
        /// Perform the bloom postprocessing effect.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Pass 1: draw the scene into rendertarget 1, using a
            // shader that extracts only the brightest parts of the image.
            
            GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;

            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                Settings.BloomThreshold);

            DrawFullscreenQuad(sceneRenderTarget, renderTarget1,
                               bloomExtractEffect,
                               IntermediateBuffer.PreBloom);

            // Pass 2: draw from rendertarget 1 into rendertarget 2,
            // using a shader to apply a horizontal gaussian blur filter.
            SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);

            DrawFullscreenQuad(renderTarget1, renderTarget2,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredHorizontally);

            // Pass 3: draw from rendertarget 2 back into rendertarget 1,
            // using a shader to apply a vertical gaussian blur filter.
            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);

            DrawFullscreenQuad(renderTarget2, renderTarget1,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredBothWays);


            // Pass 4: draw both rendertarget 1 and the original scene
            // image back into the main backbuffer, using a shader that
            // combines them to produce the final bloomed result.
            GraphicsDevice.SetRenderTarget(null);

            EffectParameterCollection parameters = bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

            GraphicsDevice.Textures[1] = sceneRenderTarget;
            parameters["BaseTexture"].SetValue(sceneRenderTarget);
            
            Viewport viewport = GraphicsDevice.Viewport;

            DrawFullscreenQuad(renderTarget1,
                               viewport.Width, viewport.Height,
                               bloomCombineEffect,
                               IntermediateBuffer.FinalResult);
        }


        /// <summary>
        /// Helper for drawing a texture into a rendertarget, using
        /// a custom shader to apply postprocessing effects.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            GraphicsDevice.SetRenderTarget(renderTarget);

            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height,
                               effect, currentBuffer);
        }


        /// <summary>
        /// Helper for drawing a texture into the current rendertarget,
        /// using a custom shader to apply postprocessing effects.
        /// </summary>
        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                Effect effect, IntermediateBuffer currentBuffer)
        {
            // If the user has selected one of the show intermediate buffer options,
            // we still draw the quad to make sure the image will end up on the screen,
            // but might need to skip applying the custom pixel shader.
            if (showBuffer < currentBuffer)
            {
                effect = null;
            }

            SpriteBatch spriteBatch = (Game as Lumberjack.Lumberjack).SpriteBatch;

            // Begin the custom effect, if it is currently enabled. If the user has selected one
            // of the show intermediate buffer options, we still draw the quadso we can see what
            // intermediate data is being stored in the texture, but might need to skip applying
            // the custom pixel shader.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
            
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
        }


        /// <summary>
        /// Computes sample weightings and texture coordinate offsets
        /// for one pass of a separable gaussian blur filter.
        /// </summary>
        void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            if (previousSampleCount != sampleCount)
            {
                previousSampleCount = sampleCount;
                sampleWeights = new float[sampleCount];
                sampleOffsets = new Vector2[sampleCount];
            }

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.

            // The next pairs of uneven parameters have positive and negative offsets but the same weight
            float totalWeights = sampleWeights[0];
            int halfSampleCount = sampleCount / 2;
            for (var i = 0; i < halfSampleCount; i++)
            {
                var weight = ComputeGaussian(i + 1);


                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                // Maintain a sum of all the weighting values.
                totalWeights += weight * 2;

                // Store the texture coordinate offsets for the positive and negative taps.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }


            // Normalize the list of weights by dividing each value by the total sum
            // we calculated, so that the filter does not alter the image brightness.
            for (var i = 0; i < sampleWeights.Length; i++)
            {
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// Evaluates a single point on the gaussian falloff curve.
        /// Used for setting up the blur filter weightings.
        /// </summary>
        float ComputeGaussian(float n)
        {
            float blurAmount = Settings.BlurAmount;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * blurAmount)) * Math.Exp(-(n * n) / (2 * blurAmount * blurAmount)));
        }
    }
}
