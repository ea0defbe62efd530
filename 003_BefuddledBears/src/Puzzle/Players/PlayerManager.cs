/*
 * Holds per-player state for a puzzle and turns directional input into aiming and movement for the
 * matching player bodies. It also awards resources and score with floaty-text feedback, and ticks
 * cooldowns and auras each frame. The slots in infos stay null until ActivatePlayer fills them,
 * and the per-player loops skip null slots. Input vectors are turned into angles by VectorToAngle
 * before the angle overloads apply them through the PlayerInfo gates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Common;
using BefuddledBears.Puzzle.Stage;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Players
{
    class PlayerManager : IUpdateEachFrame
    {
        public bool AlwaysShowAimingMarkers = false;

        public bool StatsChange { get; private set; }

        public List<int> ActiveTeams = new List<int>();
        public List<int> ActivePlayers = new List<int>();

        ScenePuzzle scene;

        PlayerInfo[] infos;
        public PlayerInfo this[int index] { get { return infos[index]; } }
        public int Length { get { return infos.Length; } }

        public const int ClawEffectID = 9;
        public const int ClawItemID = 5;

        public PlayerManager(ScenePuzzle scene)
        {
            this.scene = scene;

            // The array has one slot per possible player, and a slot stays null until that player
            // is activated.
            infos = new PlayerInfo[scene.PlayerManager.MaxPlayers];

            StatsChange = false;
        }

        public void ActivatePlayer(int i)
        {
            // Team IDs are added only once each, but the player index is appended on every call.
            infos[i] = new PlayerInfo(scene, i, scene.Choices.PlayerChoices[i]);

            if (!ActiveTeams.Contains(infos[i].TeamID))
                ActiveTeams.Add(infos[i].TeamID);

            ActivePlayers.Add(i);
        }

        public void DoTouchDestroy(int pindex)
        {
            int clawSlot = -1;
            if (clawSlot < 0)
            {
                // Finds the first inventory slot holding the claw item. If there is none, -1 is
                // passed on to the effect as the slot.
                for (int i = 0; i < infos[pindex].ItemIDs.Length; i++)
                    if (infos[pindex].ItemIDs[i] == ClawItemID)
                    {
                        clawSlot = i;
                        break;
                    }
            }

            CriticalMode critical = scene.ItemManager.DetermineCritical(pindex, true, false);

            // Queues the claw effect at the player body's current world position, with the chosen
            // critical mode.
            scene.ItemManager.AddItemEffect(new ItemEffectWaiting(ClawEffectID, clawSlot, pindex, critical, scene.Stage.PlayerBodies[pindex].WorldPosition, 0, BallColor.Wild));

            scene.RecordsKeeper.RecordTouchDestroy(pindex, critical == CriticalMode.Critical);
        }

        static readonly string[] PowerIcons = new string[] { "munitions", "power", "chroma" };
        /// <summary>
        /// Give a player an amount of a resource and show the gained usable points as floaty text.
        /// </summary>
        public void GainPowerAndDisplay(int pindex, int resource, float amount)
        {
            // Only a rise in whole usable points is shown. For example, if Usable stays at 2 after
            // adding 0.5, no text appears, and reaching 3 later shows +1.
            var powSet = infos[pindex].Resources[resource];

            int start = powSet.Usable;
            powSet.Add(amount);
            int final = powSet.Usable;

            if (start < final)
                scene.HUD.FloatyText.Play(PowerIcons[resource], final - start, scene.Stage.PlayerBodies[pindex].WorldPosition, true);
        }

        public void GainScoreAndDisplay(int pindex, int fromSlot, float score, Vector2 pos)
        {
            // Totals are truncated to int before comparing, so the floaty text shows the change in
            // whole points.
            int start = (int)scene.RecordsKeeper.Players[pindex].Score;
            scene.RecordsKeeper.RecordScore(score, pindex, fromSlot);
            int later = (int)scene.RecordsKeeper.Players[pindex].Score;

            if (later - start != 0)
            {
                scene.HUD.FloatyText.Play("score", later - start, pos, true);
            }

            if (score < 0)
            {
                // Negative scores make the bear sad. A score above 1 that beats the player's
                // average, read after this score is recorded, makes it happy.
                scene.HUD.SetEmote(pindex, SpritesetCorner.BearEmote.Sad);
            }
            else if (score > 1 && scene.RecordsKeeper.Players[pindex].AverageScore() < score)
            {
                scene.HUD.SetEmote(pindex, SpritesetCorner.BearEmote.Happy);
            }
        }

        public void GainScoreAndDisplay(int pindex, int fromSlot, float score)
        {
            GainScoreAndDisplay(pindex, fromSlot, score, scene.Stage.PlayerBodies[pindex].WorldPosition);
        }

        float VectorToAngle(ref Vector2 direction)
        {
            // Adding pi shifts the range to (0, 2pi], and the next check maps 2pi to 0. For
            // example, (1,0) gives pi+pi, which becomes 0, and (-1,0) gives pi.
            float ret = (float)(Math.Atan2(direction.Y, -direction.X) + Math.PI);
            if (ret == MathHelper.TwoPi)
                ret = 0;
            
            return ret;
        }

        public void RefreshAiming(int pindex, Vector2 direction)
        {
            // A zero vector has no direction, so the previous aim is kept.
            if (direction.X != 0 || direction.Y != 0)
            {
                float angle = VectorToAngle(ref direction);
                RefreshAiming(pindex, angle);
            }
        }

        public void RefreshAiming(int pindex, float angle)
        {
            if (infos[pindex].TrySetLastAim(angle))
            {
                PlayerBody player = scene.Stage.PlayerBodies[pindex];
                player.ArmRotation = angle;

                // Probes a point one unit from the body along the aim angle. The aim counts as
                // valid only while that point is inside the stage bounds.
                Vector2 arrow = DalvariaMath.RotationVectorAround(angle, 1, player.WorldPosition);
                infos[pindex].TargetAngleValid = scene.Stage.Bounds.TestPoint(ref arrow);
            }
        }

        public void RefreshPosition(int pindex, Vector2 direction)
        {
            PlayerBody player = scene.Stage.PlayerBodies[pindex];

            // Zero input stops any movement in progress and stores -1 as the last move.
            if (direction.X == 0 && direction.Y == 0)
            {
                if (player.IsMoving())
                    player.CancelMovement();
                
                infos[pindex].LastMove = -1;
            }
            else
            {
                RefreshPosition(pindex, VectorToAngle(ref direction));
            }
        }

        public void RefreshPosition(int pindex, float angle)
        {
            if (infos[pindex].TrySetLastMove(angle))
            {
                scene.Stage.PlayerBodies[pindex].MoveTo(angle);
            }
        }

        /// <summary>
        /// Checks player aurae and countdowns, and anything item ranges.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            //Check item ranges for cursors
            for (int i = 0; i < infos.Length; i++)
            {
                var info = infos[i];
                if (info != null)
                {
                    // The first pass refreshes what each player aims at and handles item-use
                    // requests. The flag is cleared before the call, so each request is tried
                    // once.
                    info.AimingAt = scene.ItemManager.TestRayCast(i);

                    if (info.AttemptUseItem)
                    {
                        info.AttemptUseItem = false;
                        scene.ItemManager.AttemptUseItem(i);
                    }
                }
            }

            // This is reset every frame. It reads true only for the frame in which some player's
            // auras were recalculated.
            StatsChange = false;
            for (int i = 0; i < infos.Length; i++)
            {
                var info = infos[i];
                if (info != null)
                {
                    info.StatsChange = false;

                    // Cooldowns and aura expiry pause while the stage or the player is frozen.
                    // Recalculation below still runs if an aura change is pending.
                    if (!scene.Stage.Frozen && !info.Frozen)
                    {
                        for (int j = 0; j < info.ItemCooldowns.Length; j++)
                            info.ItemCooldowns[j].Update(gameTime);

                        info.Auras.CheckForRemoves(gameTime);
                    }

                    if (info.Auras.NeedsCheck)
                    {
                        //Recalculate the effects from all auras
                        info.ApplyStatChanges();

                        info.Auras.NeedsCheck = false;
                        StatsChange = true;
                    }
                }
            }
        }
    }
}
