// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices.Guide (the system overlay and the store).
// The overlay never shows; sign-in is local (see LocalProfiles); the store answers unpaid.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>The overlay is never shown.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>True: the store answers unpaid. Only a test's own call to SimulateTrialMode changes it.</summary>
        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>Test-only: set false to play as the full game.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>Signs in local profiles for up to paneCount connected pads that have none, the pad that last pressed or released A first.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            int left = Math.Max(1, paneCount);
            int first = GamerServicesComponent.LastPadA;
            if (first >= 0 && SignInPad(first)) left--;
            for (int i = 0; i < 4 && left > 0; i++)
                if (SignInPad(i)) left--;
        }

        private static bool SignInPad(int i)
        {
            PlayerIndex pindex = (PlayerIndex)i;
            if (Gamer.SignedInGamers[pindex] != null || !GamePad.GetState(pindex).IsConnected) return false;
            return LocalProfiles.SignIn(pindex, "Player" + (i + 1), false) != null;
        }

        /// <summary>The store sells nothing: the trial stays on.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GuideAlreadyVisibleException : Exception
    {
        public GuideAlreadyVisibleException() { }
        public GuideAlreadyVisibleException(string message) : base(message) { }
    }
}
