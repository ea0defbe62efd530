/*
 * A pooled, circular physics projectile. It is launched at a set speed and angle and keeps that
 * speed after bounces. It reports contacts to ItemManager and animates through a range of frames.
 * It is queued for removal after Lifetime seconds, or after a hit when DestroyAfterHit is set.
 * Setup order matters: SetItemInfo first, because SetCollisionInfo reads PlayerIndex. SetAnimation
 * and the properties follow, and Activate comes last. The body is built on the first activation
 * and reused. Deactivate pushes the instance back into the static cache for Retrieve.
 */
using System.Collections.Generic;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Stage;
using Microsoft.Xna.Framework;
using Dalvaria;
using Dalvaria.Utils;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    class Projectile : PhysicsObject, IUpdateEachFrame, IBallDrawable
    {
        #region Static
        private static readonly Stack<Projectile> projCache = new Stack<Projectile>();
        public static Projectile Retrieve(ScenePuzzle scene)
        {
            return projCache.Count == 0 ? new Projectile(scene) : projCache.Pop();
        }
        public static void ClearProjectileSimpleCache()
        {
            projCache.Clear();
        }
        #endregion


        public int PlayerIndex;
        public int EffectIndex;
        public int FromSlot;
        public CriticalMode CriticalMode;
        
        
        /// <summary>
        /// Drives frame selection. It is restarted with animPeriod on each Activate, and its value
        /// is mapped into animRange every frame.
        /// </summary>
        private readonly TimeGradient timer;
        private float lifeTimer;

        private PhysicsObjectCollision collidesWith;
        private float animPeriod;
        private RangeInt animRange;
        private int animSheet;

        private bool collided;

        
        #region Props
        public Vector2 SpriteOffset { get; set; }
        public float Radius { get; set; }
        public float LaunchSpeed { get; set; }
        public float LaunchRotation { get; set; }
        public bool Heavy { get; set; }
        public bool HighInertia { get; set; }

        public float Rotation
        {
            get
            {
                return Body.Rotation;
            }
            set
            {
                Body.Rotation = value;
            }
        }
        public int FrameIndex { get; private set; }

        public bool DestroyAfterHit { get; set; }
        public float Lifetime { get; set; }
        #endregion

        #region Constructor
        public Projectile(ScenePuzzle scene)
            : base(scene)
        {
            timer = new TimeGradient(true);
        }
        #endregion


        public void SetItemInfo(int playerIndex, int effectIndex, int fromSlot, CriticalMode crit)
        {
            PlayerIndex = playerIndex;
            EffectIndex = effectIndex;
            FromSlot = fromSlot;
            CriticalMode = crit;
        }


        /// <summary>
        /// Type 0 hits only scoring, attractor and special balls, and any other value hits
        /// everything. The owner player's category is then removed and Cat9 is always added, so
        /// PlayerIndex must already be set.
        /// </summary>
        public void SetCollisionInfo(int collisionType)
        {
            switch (collisionType)
            {
                case 0:
                    collidesWith = PhysicsObjectCollision.BallScoring | PhysicsObjectCollision.BallAttractor | PhysicsObjectCollision.BallSpecial;
                    break;
                default:
                    collidesWith = PhysicsObjectCollision.All;
                    break;
            }

            collidesWith = (PhysicsObjectCollision)(((int)collidesWith & ~(int)PlayerBody.PlayerCategories[PlayerIndex]) | (int)Category.Cat9);
        }

        public void SetAnimation(int sheet, int start, int len, float period)
        {
            animSheet = sheet;
            // The range's end is inclusive. For example, start 4 with len 3 gives frames 4 to 6.
            animRange = new RangeInt(start, start + len - 1);
            animPeriod = period;
        }


        public override void Activate()
        {
            base.Activate();


            Fixture fixture;
            // The first activation builds a dynamic body with a unit circle, no damping, full
            // restitution and no friction. It is given category Cat8 and the collision handler.
            // Later activations reuse the first fixture.
            if (Body == null)
            {
                Body = new Body(Stage.Physics);
                Body.BodyType = BodyType.Dynamic;
                fixture = new Fixture(Body, new CircleShape(1f, 1f));
                Body.LinearDamping = 0f;
                Body.AngularDamping = 0f;
                Body.Restitution = 1f;
                Body.Friction = 0f;


                fixture.OnCollision = HandleCollision;
                fixture.CollisionCategories = Category.Cat8;
            }
            else
            {
                fixture = Body.FixtureList[0];
            }


            // The mask and radius are reapplied on every activation, because a recycled projectile
            // may have new settings.
            fixture.CollidesWith = (Category)collidesWith;

            CircleShape cs = (CircleShape)fixture.Shape;
            cs.Radius = Radius;


            // Heavy selects mass 1 over 0.5. HighInertia selects inertia 1 over 0.5.
            Body.Mass = Heavy ? 1f : 0.5f;
            Body.Inertia = HighInertia ? 1f : 0.5f;

            // Clears any motion left over from a previous use before setting the new heading and a
            // velocity of LaunchSpeed along it.
            Body.ResetDynamics();
            Body.Rotation = LaunchRotation;
            Body.LinearVelocity = DalvariaMath.RotationVector(LaunchRotation, LaunchSpeed);

            Body.Enabled = true;

            timer.Start(animPeriod);
            lifeTimer = 0f;


            // The projectile is added to the sprite set for animSheet, and Deactivate removes it
            // from the same one. So animSheet must not change while the projectile is active.
            Stage.BallSpriteSets[animSheet].Add(this);
            Stage.UpdateEachFrame.Add(this);

            // Each activation adds one to the stage's projectile count, and each deactivation
            // subtracts one.
            Scene.Stage.State.ProjectileChange(1);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            
            // The flag is cleared so a recycled projectile can report contacts again.
            collided = false;

            Body.Enabled = false;

            projCache.Push(this);

            Stage.BallSpriteSets[animSheet].Remove(this);
            Stage.UpdateEachFrame.Remove(this);

            Scene.Stage.State.ProjectileChange(-1);
        }

        /// <summary>
        /// Only the first contact is reported until Update clears the flag. Returning true keeps
        /// the contact, so the physics still bounces the body.
        /// </summary>
        public bool HandleCollision(Fixture thisFixture, Fixture otherFixture, Contact contact)
        {
            if (!collided)
            {
                collided = true;

                Scene.ItemManager.NotifyProjectileCollision(this, otherFixture.Body);
                if (DestroyAfterHit)
                    Scene.ChangeManager.Deactivate.Add(this);
            }

            return true;
        }

        #region IUpdateEachFrame Members
        public void Update(GameTime gameTime)
        {
            // After a bounce, the speed is set back to exactly LaunchSpeed along the current
            // heading, and the sprite is turned to face that way.
            if (collided)
            {
                // Make sure velocity is back to std, and rotation matches velocity direction
                float velocityAngle = DalvariaMath.VectorAngle(Body.LinearVelocity);
                Rotation = velocityAngle;
                Body.LinearVelocity = DalvariaMath.RotationVector(velocityAngle, LaunchSpeed);

                collided = false;
            }



            // Update timer and select a frame to display
            timer.Update(gameTime);
            FrameIndex = animRange.Smooth(timer.Value);


            // Detect if going on for too long (haven't touched anything)
            lifeTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The check is strictly greater than Lifetime. A projectile that never hits anything
            // is queued for removal once its time runs out.
            if (lifeTimer > Lifetime)
                Scene.ChangeManager.Deactivate.Add(this);
        }
        #endregion
    }
}
