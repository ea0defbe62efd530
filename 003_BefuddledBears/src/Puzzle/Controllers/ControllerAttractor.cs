/*
 * A physics controller that pulls susceptible bodies toward attractors and, where enabled, toward
 * players. When player stats change, it rescans each player's specials. From them it sets one
 * power modifier for the whole controller (0 for zero force, -1 for reverse, otherwise 1) and a
 * follow flag for each player. On each step it pushes every matching body along the line to each
 * attractor or followed player. The force has magnitude power divided by distance.
 */
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

using Dalvaria.Utils;

using BefuddledBearsSettings;

using BefuddledBears.Common;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Controllers {
    internal class ControllerAttractor : Controller {
        /// <summary>
        /// Static scratch vector shared by every instance; ApplyForce overwrites it on each call,
        /// so it keeps no meaning between calls.
        /// </summary>
        static Vector2 vector;

        ScenePuzzle scene;

        public Set<IAttractable> AttractedSet;
        public Set<IAttractor> AttractorSet;
        /// <summary>
        /// One flag per player slot, sized to MaxPlayers; a flag is true when that player has the
        /// FollowTag special.
        /// </summary>
        bool[] followPlayers;

        public SettingsAuraSpecial ReverseForceTag;
        public SettingsAuraSpecial ZeroForceTag;
        public SettingsAuraSpecial FollowTag;
        float PowerModifier = 1f;
        public float FollowPower = 1f;

        public ControllerAttractor(ScenePuzzle scene) : base(default(ControllerType)) {
            this.scene = scene;
            AttractedSet = new Set<IAttractable>();
            AttractorSet = new Set<IAttractor>();
            followPlayers = new bool[scene.PlayerManager.MaxPlayers];
            for (int i = 0; i < followPlayers.Length; i++)
                followPlayers[i] = false;
        }

        /// <summary>
        /// Applies forces to all bodies on the field that are susceptible.
        /// </summary>
        public override void Update(float dt) {

            // Specials are rescanned only on a stats change; otherwise PowerModifier and
            // followPlayers keep the values from the last scan.
            if (scene.Players.StatsChange) {
                bool reverse = false, zero = false;
                for (int i = 0; i < scene.Players.Length; i++) {
                    followPlayers[i] = false;
                    if (scene.Players[i] != null) {
                        // A tag value that is not above 0 disables that check.
                        if (ReverseForceTag > 0 && scene.Players[i].HasSpecial(ReverseForceTag))
                            reverse = true;
                        if (ZeroForceTag > 0 && scene.Players[i].HasSpecial(ZeroForceTag))
                            zero = true;

                        followPlayers[i] = (FollowTag > 0 && scene.Players[i].HasSpecial(FollowTag));
                    }
                }
                // Zero force takes precedence over reverse: if any player has the zero special,
                // the modifier is 0 whatever else is present.
                PowerModifier = (zero) ? 0 : ((reverse) ? -1 : 1);
            }
            // A zero modifier skips both the attractor forces and the player-follow forces below.
            if (PowerModifier != 0) {
                Vector2 attrPos;
                foreach (IAttractor attr in AttractorSet) {
                    attrPos = attr.WorldPosition;
                    foreach (IAttractable body in AttractedSet) {
                        // Attractors act only on bodies whose colour matches theirs and which are
                        // not limited to following players.
                        if (!body.OnlyFollowPlayers && BallColorTools.IsMatching(attr.AttractsColor, body.Color))
                            ApplyForce(PowerModifier * attr.AttractivePower, ref attrPos, body);
                    }
                }
                {
                    int i;
                    Vector2 playerPos;
                    for (i = 0; i < followPlayers.Length; i++) {
                        if (followPlayers[i]) {
                            playerPos = scene.Stage.PlayerBodies[i].WorldPosition;
                            foreach (IAttractable body in AttractedSet) {
                                // Follow forces use FollowPower unscaled, so a reverse modifier
                                // does not flip them, and they reach every attracted body whatever
                                // its colour.
                                ApplyForce(FollowPower, ref playerPos, body);
                            }
                        }
                    }

                }

            }
        }

        private void ApplyForce(float power, ref Vector2 attrPos, IAttractable ball) {
            vector = attrPos - ball.WorldPosition;
            float distanceSq = vector.LengthSquared();
            // A body exactly on the attractor is skipped, which avoids dividing by a zero
            // distance.
            if (distanceSq > 0) {
                // The offset has length d, so scaling it by power/d² gives a force of magnitude
                // power/d; for example, power 40 at distance 2 gives 20.
                vector = (power / distanceSq) * vector;
                ball.ApplyForce(ref vector);
            }
        }
    }
}
