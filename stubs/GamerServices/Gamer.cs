// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices gamer types (Gamer, SignedInGamer,
// SignedInGamerCollection, GamerPrivileges, SignedIn/SignedOut event args): local profiles only.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Unlike XNA's Gamer, this stub carries only a gamertag, with no display name, tag object or
    /// profile lookup.
    /// </summary>
    public abstract class Gamer
    {
        internal static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();
        private static readonly SignedInGamerCollection collection = new SignedInGamerCollection(signedIn);

        /// <summary>Everyone signed in now (empty at start).</summary>
        public static SignedInGamerCollection SignedInGamers { get { return collection; } }

        public string Gamertag { get; internal set; }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; internal set; }
        public bool IsGuest { get; internal set; }
        /// <summary>Local profiles are never on LIVE.</summary>
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            if (SignedIn != null) SignedIn(null, new SignedInEventArgs(gamer));
        }

        internal static void RaiseSignedOut(SignedInGamer gamer)
        {
            if (SignedOut != null) SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list) : base(list) { }

        /// <summary>The gamer signed in on a pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer g in this)
                    if (g.PlayerIndex == index)
                        return g;
                return null;
            }
        }
    }

    /// <summary>
    /// Unlike XNA's GamerPrivileges, which also reports online session, communication and
    /// profile-viewing rights, this stub exposes only AllowPurchaseContent.
    /// </summary>
    public class GamerPrivileges
    {
        /// <summary>Local profiles may not buy anything.</summary>
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }
}
