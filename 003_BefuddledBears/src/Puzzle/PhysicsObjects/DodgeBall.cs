using System;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    /// <summary>
    /// Physics ball entity responsible for sycnhronizing a sprite to the physics simulation.
    /// </summary>
    class DodgeBall : PhysicsObject, IBallDrawable, IUpdateEachFrame
    {
        /// <summary>
        /// Initial ball angle.
        /// </summary>
        public float StartRotation;

        /// <summary>
        /// How fast the ball travels per second.
        /// </summary>
        public float Speed;

        /// <summary>
        /// How many points lost if ball hits you about 3 to 5 times is appropiate.
        /// </summary>
        public int HitPlayerScore;

        /// <summary>
        /// What type of entity spawns if the ball hits an enemy.
        /// </summary>
        public int HitTargetBE;

        /// <summary>
        /// Collision radius in normalized units.
        /// </summary>
        public float Radius;

        /// <summary>
        /// Time in seconds for one animation loop.
        /// </summary>
        public float AnimPeriod;

        /// <summary>
        /// Linear frame animation between frames, extremes included.
        /// </summary>
        public RangeInt AnimRange;

        /// <summary>
        /// Timer responsible for animating the ball.
        /// </summary>
        private Dalvaria.Utils.TimeGradient timer;

        /// <summary>
        /// True in the moment the ball has hit another entity for speed renormalization.
        /// </summary>
        private bool collided;

        /// <summary>
        /// Player index the moment the ball hits.
        /// </summary>
        private int playerCollision = -1;

        /// <summary>
        /// Fixed offset used when drawing the ball sprite.
        /// </summary>
        public Vector2 SpriteOffset { get { return new Vector2(9, 0); } }

        public float Rotation { get { return Body.Rotation; } }

        /// <summary>
        /// Spritesheet frame index as of last update().
        /// </summary>
        public int FrameIndex { get; private set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="scene">The ScenePuzzle to which this entity belongs.</param>
        public DodgeBall(ScenePuzzle scene) : base(scene)
        {
            timer = new Dalvaria.Utils.TimeGradient(true);
        }

        public override void Activate()
        {
            base.Activate();

            // Create body and fixture.
            Body = new Body(Stage.Physics);
            Body.BodyType = BodyType.Dynamic;
            // Radius 1 and density 1 are placeholders: the radius is overwritten below and the
            // mass is set explicitly.
            Fixture fixture = new Fixture(Body, new CircleShape(1, 1));

            // Set attributes.
            Body.LinearDamping = 0;
            Body.AngularDamping = 0;
            // Full restitution with no damping or friction keeps the ball bouncing without losing
            // energy.
            Body.Restitution = 1;
            Body.Friction = 0;

            fixture.OnCollision = HandleCollision;
            fixture.CollisionCategories = Category.Cat8;
            // The ball is Cat8, and Cat8 is not in its own mask, so balls never collide with each
            // other; Cat7 is excluded as well.
            fixture.CollidesWith = Category.Cat1 | Category.Cat2 | Category.Cat3 | Category.Cat4 | Category.Cat5 | Category.Cat6 | Category.Cat9 | Category.Cat10;

            // Set shapes and attributes.
            CircleShape circle = (CircleShape)fixture.Shape;
            circle.Radius = Radius;

            // Set after the shape change so the radius does not recompute the fixed mass.
            Body.Mass = 1;
            Body.Inertia = 1;

            // Apply fixture changes.
            Body.ResetDynamics();

            // Start to move.
            Body.Rotation = StartRotation;
            // The initial velocity points along StartRotation at Speed.
            Body.LinearVelocity = DalvariaMath.RotationVector(StartRotation, Speed);

            // Enable and start.
            Body.Enabled = true;
            timer.Start(AnimPeriod);
            FrameIndex = AnimRange.First;

            // Enqueue in object lists.
            Stage.UpdateEachFrame.Add(this);
            // Drawn in sprite set 2.
            Scene.Stage.BallSpriteSets[2].Add(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            throw new NotSupportedException();
        }

        /// <summary>
        /// Callback for collision event. Returning false will cause the other update handlers to ignore collision, effectively
        /// allowing the ball to pass through anything.
        /// </summary>
        /// <param name="thisFixture">Fixture from this ball.</param>
        /// <param name="otherFixture">Fixture from other object in collision.</param>
        /// <param name="contact">Details on collision.</param>
        /// <returns>True if collision will be handled normally from now on.</returns>
        public bool HandleCollision(Fixture thisFixture, Fixture otherFixture, Contact contact)
        {
            // Tell other entity it has hit me.
            if (!collided)
            {
                // Let enemy know it has been hit.
                collided = true;
                // Only the first contact until the next Update spawns an effect, so several
                // contacts in one step produce one effect.
                Scene.ItemManager.AddItemEffect(new ItemEffectWaiting(HitTargetBE, -1, -1, CriticalMode.NormalSkipMeter, WorldPosition, Rotation, otherFixture.Body));

                // See if I hit a player.
                PlayerBody player = otherFixture.Body.UserData as PlayerBody;
                if (player != null)
                {
                    // Scoring is deferred to Update; the callback only records the index.
                    playerCollision = player.PlayerIndex;
                }
            }

            // Always returns true, so every contact is resolved by the physics, including bounces.
            return true;
        }

        /// <summary>
        /// Update member with info from simulation.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // See if I hit anything and need to resume motion.
            if (collided)
            {
                float angle = DalvariaMath.VectorAngle(Body.LinearVelocity);
                Body.Rotation = angle;
                // Restores exactly Speed along the post-bounce direction and turns the ball to
                // face its travel.
                Body.LinearVelocity = DalvariaMath.RotationVector(angle, Speed);

                collided = false;
            }

            if (playerCollision >= 0)
            {
                // Scoring is skipped while input is disabled or the player is frozen. A ScoreGuard
                // player is spared only when HitPlayerScore is 0 or below.
                if (Scene.InputEnabled && !Scene.Players[playerCollision].Frozen && (HitPlayerScore > 0 || !Scene.Players[playerCollision].HasSpecial(BefuddledBearsSettings.SettingsAuraSpecial.ScoreGuard)))
                {
                    Scene.Players.GainScoreAndDisplay(playerCollision, -1, HitPlayerScore);
                }

                // Cleared whether or not score was applied, so one hit scores at most once.
                playerCollision = -1;
            }

            // Update animation.
            timer.Update(gameTime);
            // The animation timer is advanced every frame, independent of collisions.
            FrameIndex = AnimRange.Smooth(timer.Value);
        }
    }
}
