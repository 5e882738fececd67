using Microsoft.Xna.Framework;

namespace Lumberjack
{
    /// <summary>
    /// Lets the game play its levels by itself, switched on by -autotest. While Enabled the player
    /// walks right and, whenever AttackToggler is on and AttackDelay has run out, attacks what
    /// blocks it; the toggler switches on and off at a steady pace, so walking and attacking
    /// alternate.
    /// </summary>
    public static class AutoTester
    {
        public static bool Enabled = false;
        public static bool AttackToggler;
        public static float AttackDelay;

        // Seconds the toggler stays in each position.
        private const float c_TogglePeriod = 1.5f;
        private static float s_ToggleTimer;

        /// <summary>
        /// Starts the pace afresh; Enabled is left as the command line set it.
        /// </summary>
        public static void Init()
        {
            AttackToggler = false;
            AttackDelay = 0.0f;
            s_ToggleTimer = c_TogglePeriod;
        }

        public static void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (AttackDelay > 0.0f)
                AttackDelay = MathHelper.Max(AttackDelay - elapsed, 0.0f);

            s_ToggleTimer -= elapsed;

            if (s_ToggleTimer <= 0.0f)
            {
                s_ToggleTimer += c_TogglePeriod;
                AttackToggler = !AttackToggler;
            }
        }
    }
}
