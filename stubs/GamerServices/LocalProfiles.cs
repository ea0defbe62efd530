// Part of the stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices: the local sign-in
// behind Guide.ShowSignIn, public so tests can sign a guest in or a player out.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class LocalProfiles
    {
        /// <summary>Signs a profile in on a pad: added to Gamer.SignedInGamers, then SignedIn raised. Null if the pad has one.</summary>
        public static SignedInGamer SignIn(PlayerIndex index, string gamertag, bool guest)
        {
            if (Gamer.SignedInGamers[index] != null) return null;
            SignedInGamer gamer = new SignedInGamer { PlayerIndex = index, Gamertag = gamertag, IsGuest = guest };
            Gamer.signedIn.Add(gamer);
            SignedInGamer.RaiseSignedIn(gamer);
            return gamer;
        }

        /// <summary>Signs the pad's profile out (removed, then SignedOut raised).</summary>
        public static void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[index];
            if (gamer == null) return;
            Gamer.signedIn.Remove(gamer);
            SignedInGamer.RaiseSignedOut(gamer);
        }

        /// <summary>Test-only: nobody signed in, trial mode on, no pad remembered; no events raised.</summary>
        public static void Reset()
        {
            Gamer.signedIn.Clear();
            Guide.SimulateTrialMode = true;
            GamerServicesComponent.LastPadA = -1;
        }
    }
}
