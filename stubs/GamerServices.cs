// Stand-in for Microsoft.Xna.Framework.GamerServices, which MonoGame does not have. Sign-in and
// the marketplace are platform services that are not rebuilt here: this file only lets the
// game's code run. It answers unpaid: the game is always in trial, whatever SimulateTrialMode,
// a switch or a setting says, and ShowMarketplace buys nothing. Only a test's own call to
// MarkBoughtForTest may mark the game bought. Sign-in signs in a local gamer for the lowest free
// player slot.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public class Gamer
    {
        static readonly List<SignedInGamer> signedInGamers = new List<SignedInGamer>();

        public string Gamertag { get; internal set; }

        public static ReadOnlyCollection<SignedInGamer> SignedInGamers
        {
            get { return signedInGamers.AsReadOnly(); }
        }

        internal static void SignIn(SignedInGamer gamer)
        {
            signedInGamers.Add(gamer);
            signedInGamers.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
        }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; internal set; }
    }

    /// <summary>
    /// Registered by the game so Guide calls are serviced; the stand-in has nothing to pump.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        static bool bought;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode
        {
            get { return !bought; }
        }

        /// <summary>
        /// The stand-in never shows an overlay, so it is never in the way.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is no marketplace to buy from: the game stays in trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Signs in a local gamer for the lowest player slot that has none yet.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (int i = 0; i < 4; i++)
            {
                PlayerIndex index = (PlayerIndex)i;
                bool taken = false;
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == index)
                        taken = true;
                }
                if (!taken)
                {
                    Gamer.SignIn(new SignedInGamer { PlayerIndex = index, Gamertag = "Player " + (i + 1) });
                    return;
                }
            }
        }

        /// <summary>
        /// Completes at once, as if the focused button had been chosen.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            MessageBoxResult result = new MessageBoxResult(focusButton, state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }

        /// <summary>
        /// For tests only: what a completed purchase (or its refund) would do.
        /// </summary>
        internal static void MarkBoughtForTest(bool isBought)
        {
            bought = isBought;
        }

        class MessageBoxResult : IAsyncResult
        {
            public readonly int? Button;
            readonly object state;

            public MessageBoxResult(int? button, object state)
            {
                Button = button;
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
