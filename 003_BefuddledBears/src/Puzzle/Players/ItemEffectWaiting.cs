using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using Microsoft.Xna.Framework;
using FarseerPhysics.Common;
using FarseerPhysics.Common.PhysicsLogic;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Players
{
    /// <summary>
    /// Data required in memory after some item effect occurs.
    /// </summary>
    struct ItemEffectWaiting
    {
        /// <summary>
        /// Identifier of the effect.
        /// </summary>
        public int EffectId;

        /// <summary>
        /// Player slot that fired.
        /// </summary>
        public int FromSlot;

        /// <summary>
        /// Player that made shot.
        /// </summary>
        public int PlayerIndex;

        /// <summary>
        /// Powerup state of shot.
        /// </summary>
        public CriticalMode Critical;

        /// <summary>
        /// World position of collision.
        /// </summary>
        public Vector2 HitPosition;

        /// <summary>
        /// Angle of collision.
        /// </summary>
        public float HitAngle;

        /// <summary>
        /// Projectile object colliding.
        /// </summary>
        public IBallChainable Source;

        /// <summary>
        /// Balls this ball can match or BallColor.Wild.
        /// </summary>
        public BallColor MatchColor;

        /// <summary>
        /// A constructor that can pass any value in that not useful information, I.E. -1 for player index or slot when enemy
        /// item or item with no slot.
        /// </summary>
        public ItemEffectWaiting(int id, int fromSlot, int pindex, CriticalMode crit, Vector2 hitPosition, float hitAngle, Body collision)
            : this(id, fromSlot, pindex, crit, hitPosition, hitAngle, collision.UserData as IBallChainable)
        { }

        /// <summary>
        /// A constructor for balls.
        /// </summary>
        /// <param name="ball"></param>
        public ItemEffectWaiting(int id, int fromSlot, int pindex, CriticalMode crit, Vector2 hitPosition, float hitAngle, IBallChainable ball)
            : this(id, fromSlot, pindex, crit, hitPosition, hitAngle, ball == null ? BallColor.Wild : ball.Color)
        {
            // Must come after the chained constructor, which sets Source to null.
            Source = ball;
        }

        /// <summary>
        /// A constructor for specifying the match color.
        /// </summary>
        public ItemEffectWaiting(int id, int fromSlot, int pindex, CriticalMode crit, Vector2 hitPosition, float hitAngle, BallColor color)
        {
            // Player index and slot may be -1 for effects with no player or no slot.
            EffectId = id;
            FromSlot = fromSlot;
            PlayerIndex = pindex;
            Critical = crit;
            HitPosition = hitPosition;
            HitAngle = hitAngle;

            // Null source when in projectile slot. Ball will be set in
            // ball constructor.
            Source = null;
            // Wild when no ball was hit, so color matching treats it as matching anything.
            MatchColor = color;
        }
    }
}
