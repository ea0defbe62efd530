/*
 * A spiked ball that can be drawn from a static stack cache or newly built. While active, it
 * reacts to contact with scoring balls of a matching color.
 */
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.PhysicsObjects
{
    class BallSpikey : BallUserMade
    {
        #region STATIC_MEMBERS
        static readonly Stack<BallSpikey> ballCache = new Stack<BallSpikey>();

        public static BallSpikey Retrieve(ScenePuzzle scene)
        {
            if (ballCache.Count == 0)
            {
                return new BallSpikey(scene);
            }
            else
            {
                return ballCache.Pop();
            }
        }

        public static void ClearBallSpikeyCache()
        {
            ballCache.Clear();
        }
        #endregion



        private int numHits;
        /// <summary>
        /// Kept in a field so Activate reattaches the same delegate instead of creating a new one
        /// each time.
        /// </summary>
        private OnCollisionEventHandler cachedHandleCollision;

        
        public int EffectID { get; set; }

        public int FromSlot { get; set; }

        public int MaxHits { get; set; }
        

        public float PushAwayPower = 10;




        public BallSpikey(ScenePuzzle scene)
            : base(scene)
        {
            cachedHandleCollision = HandleCollision;
        }


        /// <summary>
        /// Resets the hit count, places the ball in the BallSpecial collision category, and hooks
        /// up the collision handler.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            numHits = 0;
            Fixture.CollisionCategories = (Category)PhysicsObjectCollision.BallSpecial;
            Fixture.OnCollision = cachedHandleCollision;
        }



        public override void Deactivate()
        {
            Fixture.OnCollision = null;

            base.Deactivate();
        }


        
        /// <summary>
        /// On contact with a matching-color scoring ball, while hits remain, it pushes the target
        /// away, lets it pass through for 1, queues an item effect and counts the hit.
        /// </summary>
        public bool HandleCollision(Fixture thisFixture, Fixture otherFixture, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            BallScoring target = otherFixture.Body.UserData as BallScoring;
            if (target != null)
            {
                // A MaxHits of 0 or less means no limit. With MaxHits 2, the first two matching
                // contacts count and later ones are ignored.
                if (MaxHits <= 0 || numHits < MaxHits)
                {
                    if (BallColorTools.IsMatching(target.Color, Color))
                    {
                        Scene.Stage.ControllerForce.AddPushAway(this, target, PushAwayPower);

                        target.StartPassThrough(1f);

                        Scene.ItemManager.AddItemEffect(new ItemEffectWaiting(EffectID, FromSlot, PlayerIndex, CriticalMode.NormalAddMeter, WorldPosition, 0, target));


                        numHits++;
                    }
                }
            }

            // Returning true lets Farseer go on with the contact whether or not a hit was counted.
            return true;
        }


        public override void Update(GameTime gameTime)
        {
            // Once the limit is reached, Expiring is cleared and the ball is deactivated on the
            // next frame.
            if (MaxHits > 0 && numHits >= MaxHits)
            {
                // out of hits
                Expiring = false;
                DeactivateNextFrame();
            }

            base.Update(gameTime);
        }
       
    }
}
