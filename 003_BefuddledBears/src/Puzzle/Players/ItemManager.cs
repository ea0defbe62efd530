/*
 * Runs item use in the puzzle scene, from checking whether a player may use the active item,
 * through paying costs and rolling a critical, to spawning projectiles or queuing ball effects
 * that gather balls and score them. Targeting methods never apply effects at once: they add
 * ItemEffectWaiting entries that Update later drains through HandleEffectHit. Each handled effect
 * gathers balls into a shared scratch list, resets and fills the ScoreCalculator, runs one effect
 * type, then awards the score. Balls destroyed along the way are collected and get their destroy
 * animation after all queued effects have run in the same Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.HUD;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Players
{
    class ItemManager
    {
        public static readonly string SFX_ItemNoUse = "Audio\\menu_cancel";

        /// <summary>
        /// Frame names in the "TargetAnims" sheet, indexed by BallColorTools.ColorIndex of the
        /// destroyed ball's color, so their order must follow that index.
        /// </summary>
        public static readonly string[] DestroyFrames =
        {
            "destroyred",
            "destroyyellow",
            "destroyblue",
            "destroywild"
        };

        /// <summary>
        /// Static, so one scratch list is shared by every ItemManager; GatherAffected appends to it
        /// and HandleEffectHit clears it after each effect.
        /// </summary>
        private static List<BallScoring> scoringList = new List<BallScoring>();

        private ScenePuzzle scene;
        /// <summary>
        /// Effects queued by AttemptUseItem's targeting methods and by projectile collisions; they
        /// are applied only on the next Update.
        /// </summary>
        private List<ItemEffectWaiting> waitingEffects;
        /// <summary>
        /// Balls destroyed while handling effects; Update plays their destroy animations after all
        /// waiting effects are handled, then empties the collection.
        /// </summary>
        private Set<BallScoring> deathAnims;

        public readonly ScoreCalculator Scorer;


        /// <summary>
        /// The ScoreCalculator is built here and reused for every effect, with Reset called before
        /// each one.
        /// </summary>
        public ItemManager(ScenePuzzle scene)
        {
            this.scene = scene;
            waitingEffects = new List<ItemEffectWaiting>();
            deathAnims = new Set<BallScoring>();
            Scorer = new ScoreCalculator(scene);
        }

        /// <summary>
        /// Preloads the cancel sound plus the item sound and every ball effect sound reachable from
        /// each present player's equipped items, the main BallEffect and the extra LoadBallEffects
        /// alike; null player entries are skipped.
        /// </summary>
        public void LoadSFX()
        {
            scene.LoadSFX(SFX_ItemNoUse);

            for (int p = 0; p < scene.Players.Length; p++)
            {
                var pinfo = scene.Players[p];
                if(pinfo == null) continue;
                for (int i = 0; i < pinfo.ItemIDs.Length; i++)
                {
                    var iset = scene.DataManager.ItemSettings[pinfo.ItemIDs[i]];
                    if(iset.Sound != null) scene.LoadSFX(iset.Sound.Name);
                    // A negative BallEffect means the item has no ball effect, so there is nothing
                    // further to load.
                    if (iset.BallEffect >= 0)
                    {
                        var eset = scene.DataManager.BallEffectSettings[iset.BallEffect];
                        if(eset.Sound != null) scene.LoadSFX(eset.Sound.Name);
                    }
                    foreach (var effid in iset.LoadBallEffects)
                    {
                        var eset = scene.DataManager.BallEffectSettings[effid];
                        if (eset.Sound != null) scene.LoadSFX(eset.Sound.Name);
                    }
                }            
            }
        }
        
        /// <summary>
        /// Effects are handled before the death animations because handling damage effects is what
        /// fills deathAnims; in this order a ball destroyed this frame also animates this frame.
        /// </summary>
        public void Update()
        {
            foreach (var iew in waitingEffects) HandleEffectHit(iew);
            waitingEffects.Clear();

            foreach (var b in deathAnims) DoBallDestroyAnim(b);
            deathAnims.Clear();
        }

        public void DoBallDestroyAnim(BallScoring ball)
        {
            // Plays one frame for 0.333 at the ball's position with a random rotation in [0, 2π).
            scene.Stage.Animator.Play("TargetAnims", DestroyFrames[BallColorTools.ColorIndex[ball.Color]], 1, 0.333f, ball.WorldPosition, (float)scene.Random.NextDouble() * MathHelper.TwoPi);
        }

        public void AddItemEffect(ItemEffectWaiting iew)
        {
            waitingEffects.Add(iew);
        }

        public void NotifyProjectileCollision(Projectile proj, FarseerPhysics.Dynamics.Body collision)
        {
            // Turns a projectile hit into a queued effect, carrying over the item info the
            // projectile got in CreateProjectile plus its position, rotation and the body it
            // struck.
            waitingEffects.Add(new ItemEffectWaiting(proj.EffectIndex, proj.FromSlot, proj.PlayerIndex, proj.CriticalMode, proj.WorldPosition, proj.Rotation, collision));
        }
        
        /// <summary>
        /// Same check with the cooldown respected.
        /// </summary>
        public bool CanUseItem(int pindex, int itemSlot)
        {
            return CanUseItem(pindex, itemSlot, false);
        }

        /// <summary>
        /// Checks run in order: cooldown unless ignoreCD, resource costs unless a FreeUse aura is
        /// active, toggle minimums, then the targeting requirement. Each of the three resources
        /// must cover its cost: PowerReqs {0,5,0} with 4 of resource 1 fails.
        /// </summary>
        public bool CanUseItem(int pindex, int itemSlot, bool ignoreCD)
        {
            var player = scene.Players[pindex];
            int itemID = player.ItemIDs[itemSlot];
            var itemSet = scene.DataManager.ItemSettings[itemID];
            if (!ignoreCD && player.ItemCooldowns[itemSlot].Active) return false;
            if (!player.HasSpecial(SettingsAuraSpecial.FreeUse))
            {
                for (int r = 0; r < 3; r++)
                {
                    if (player.Resources[r].Current < itemSet.PowerReqs[r]) return false;
                }
            }
            // Toggle minimums apply only when turning the toggle on, that is when its aura is not
            // yet present; switching it off needs no resources beyond PowerReqs.
            if (itemSet.Toggle != null && !player.Auras.HasAura(itemSet.Toggle.Aura))
            {
                for (int r = 0; r < 3; r++)
                {
                    if (player.Resources[r].Current < itemSet.Toggle.ResourceMin[r]) return false;
                }
            }
            switch (itemSet.TargetingType)
            {
                case SettingsItemTargetingType.Auto:
                    return true;
                case SettingsItemTargetingType.Projectile:
                    // Projectiles only need a valid aim angle, while ray casts also need something
                    // under the aim.
                    return player.TargetAngleValid;
                case SettingsItemTargetingType.RayCast:
                    return (player.TargetAngleValid && player.AimingAt != null);
                case SettingsItemTargetingType.MostDamaged:
                    // Most-damaged targeting needs at least one scoring ball on the stage.
                    return scene.Stage.BallScoringCollection.Count > 0;
            }
            return true; // should never hit this line
        }

        /// <summary>
        /// Returns one of three modes: Critical, NormalAddMeter where the score later feeds
        /// ScoreSinceLastCrit, or NormalSkipMeter when crits are impossible, so the score does not
        /// feed the meter.
        /// </summary>
        public CriticalMode DetermineCritical(int pindex, bool canCrit, bool consumeAuras)
        {
            var player = scene.Players[pindex];
            if (canCrit && !player.HasSpecial(SettingsAuraSpecial.NoCrits))
            {
                bool crit = false;
                // A NextIsCrit aura forces a crit and is spent, but only when consumeAuras is set;
                // otherwise the meter roll decides.
                if (consumeAuras && player.HasSpecial(SettingsAuraSpecial.NextIsCrit))
                {
                    player.Auras.RemoveBySpecial(SettingsAuraSpecial.NextIsCrit | SettingsAuraSpecial.OneUse);
                    crit = true;
                }
                else
                {
                    // The meter ratio drives the chance: at 1 or more a crit is certain.
                    float critratio = player.ScoreSinceLastCrit / player.CritScoreLimit;
                    if (critratio >= 1)
                    {
                        crit = true;
                    }
                    else
                    {
                        // Below a ratio of 0.5 the chance is negative and no crit happens; 0.75
                        // gives (0.75 - 0.5) * 2 * 0.8 = 0.4, and just under 1 approaches 0.8.
                        float chance = (critratio - 0.5f) * 2.0f * 0.8f;
                        crit = (scene.Random.NextDouble() < chance);
                    }
                }
                // Any crit, forced or rolled, empties the meter.
                if (crit) player.ScoreSinceLastCrit = 0;
                if (crit)
                {
                    return CriticalMode.Critical;
                }
                else
                {
                    return CriticalMode.NormalAddMeter;
                }
            }
            else
            {
                return CriticalMode.NormalSkipMeter;
            }
        }

        /// <summary>
        /// Returns false and plays the cancel sound when the item cannot be used; because the check
        /// comes before DetermineCritical, a refused use spends no NextIsCrit aura, resources or
        /// cooldown.
        /// </summary>
        public bool AttemptUseItem(int pindex)
        {
            var player = scene.Players[pindex];
            int curslot = player.ActiveItemSlot;
            int itemID = player.ItemIDs[curslot];
            if(!CanUseItem(pindex, player.ActiveItemSlot))
            {
                scene.SFXBank.Play(SFX_ItemNoUse, 1.0f, 1.0f);
                return false;
            }
            var itemSet = scene.DataManager.ItemSettings[itemID];
            CriticalMode critted = DetermineCritical(pindex, itemSet.CanCritical, true);
            bool isCritical = (critted == CriticalMode.Critical);
            // A MinimumCooldown aura, or a crit on an item whose crit effect includes NoCooldown,
            // replaces the item's cooldown with 0.1 seconds.
            if (player.HasSpecial(SettingsAuraSpecial.MinimumCooldown) ||
                (isCritical && (itemSet.CriticalEffect & SettingsItemCritEffect.NoCooldown) == SettingsItemCritEffect.NoCooldown))
            {
                player.ItemCooldowns[player.ActiveItemSlot].Set(0.1f);
            }
            else
            {
                player.ItemCooldowns[player.ActiveItemSlot].Set(itemSet.CooldownSeconds);
            }
            // Costs are taken and recorded per resource; under FreeUse nothing is taken and
            // one-use FreeUse auras are removed instead.
            if (!player.HasSpecial(SettingsAuraSpecial.FreeUse))
            {
                for (int r = 0; r < 3; r++)
                {
                    player.Resources[r].Take(itemSet.PowerReqs[r]);
                    scene.RecordsKeeper.RecordResourceUse(pindex, r, itemSet.PowerReqs[r]);
                }
            }
            else
            {
                player.Auras.RemoveBySpecial(SettingsAuraSpecial.FreeUse | SettingsAuraSpecial.OneUse);
            }
            for (int r = 0; r < 3; r++)
            {
                if (itemSet.PowerGains[r] > 0)
                {
                    scene.Players.GainPowerAndDisplay(pindex, r, itemSet.PowerGains[r]);
                }
            }
            // The aura is granted with the crit mode already decided, so a crit can give the
            // CritUser and CritOther auras instead.
            if (itemSet.Aura != null) ExecuteUseAura(pindex, itemSet.Aura, critted);
            bool animAndSFX = true;
            // Toggle items flip their aura: switching off removes it and suppresses the use
            // animation and sound, switching on adds it. CanUseItem saw the state before this
            // flip.
            if (itemSet.Toggle != null)
            {
                if (player.Auras.HasAura(itemSet.Toggle.Aura))
                {
                    player.Auras.RemoveAura(itemSet.Toggle.Aura);
                    animAndSFX = false;
                }
                else
                {
                    player.Auras.TryAddAura(itemSet.Toggle.Aura);
                }
            }
            if(animAndSFX)
            {
                var body = scene.Stage.PlayerBodies[pindex];
                // Crit bubbles are shown only on a critical use.
                DoAnimation(itemSet.Animation, body.WorldPosition, body.ArmRotation, (critted == CriticalMode.Critical ? itemSet.Bubbles : null));
                if (itemSet.Sound != null)
                {
                    DoSFX(itemSet.Sound);
                }
            }
            // The targeting type picks how the ball effect is delivered: fired projectile, instant
            // ray cast, the most damaged ball, or a queued effect with no position or source.
            if (itemSet.BallEffect >= 0)
            {
                switch (itemSet.TargetingType)
                {
                    case SettingsItemTargetingType.Projectile:
                        ExecuteFireProjectile(pindex, curslot, critted, itemSet);
                        break;
                    case SettingsItemTargetingType.RayCast:
                        ExecuteRayCast(pindex, curslot, critted, itemSet);
                        break;
                    case SettingsItemTargetingType.MostDamaged:
                        ExecuteFindMostDamaged(pindex, curslot, critted, itemSet);
                        break;
                    case SettingsItemTargetingType.Auto:
                        // Auto effects carry a zero position, zero angle and wild color.
                        AddItemEffect(new ItemEffectWaiting(itemSet.BallEffect, curslot, pindex, critted, Vector2.Zero, 0.0f, BallColor.Wild));
                        break;
                }
            }
            // Recording and the surprised emote happen after delivery, and an item counts as used
            // even when a ray cast or search finds no target.
            if (isCritical)
            {
                scene.HUD.SetEmote(pindex, SpritesetCorner.BearEmote.Surprised);
            }
            scene.RecordsKeeper.RecordItemUsed(pindex, curslot, isCritical);
            return true;
        }

        /// <summary>
        /// Plays the effect animation and, when a bubble frame list is given, one random crit
        /// bubble near the hit.
        /// </summary>
        private void DoAnimation(SettingsBallEffectAnimation anim, Vector2 hitPos, float hitRot, int[] bubbles)
        {
            if(anim != null)
            {
                float rot = 0.0f;
                // Rotation modes other than Match and Random leave the rotation at 0.
                switch (anim.Rotation)
                {
                    case SettingsBallEffectAnimationRot.Match: rot = hitRot; break;
                    case SettingsBallEffectAnimationRot.Random: rot = (float)scene.Random.NextDouble() * MathHelper.TwoPi; break;
                }
                // Centered animations play at the stage's world center instead of the hit
                // position.
                scene.Stage.Animator.Play(anim.Sheet, anim.Frame, anim.Length, anim.Period, anim.Centered ? PuzzleStage.WorldCenter : hitPos, rot);
            }
            if (bubbles != null && bubbles.Length > 0)
            {
                int frame = bubbles[scene.Random.Next(bubbles.Length)];
                // The bubble position uses a random angle and a length between 1 and 2 around
                // hitPos, and the bubble is tilted by up to ±π/8.
                Vector2 pos = DalvariaMath.RotationVectorAround((float)scene.Random.NextDouble() * MathHelper.TwoPi, 1.0f + 1.0f * (float)scene.Random.NextDouble(), ref hitPos);
                float rot = MathHelper.PiOver4 * ((float)scene.Random.NextDouble() - 0.5f);
                scene.Stage.Animator.Play("CritBubbles", frame, 1, 1.0f, pos, rot);
            }
        }

        private void DoSFX(SettingsItemSFX sfx)
        {
            if (sfx != null) scene.SFXBank.Play(sfx.Name, sfx.Volume, 0.0f, sfx.Pitch, 0.25f);
        }

        /// <summary>
        /// Grants the item's aura to every present player on the user's team, the user included;
        /// the user gets User or CritUser, teammates get Other or CritOther.
        /// </summary>
        private void ExecuteUseAura(int pindex, SettingsItemAura itemAura, CriticalMode crit)
        {
            int team = scene.Players[pindex].TeamID;
            for (int p = 0; p < scene.Players.Length; p++)
            {
                if (scene.Players[p] != null && scene.Players[p].TeamID == team)
                {
                    var auras = scene.Players[p].Auras;
                    int which = -1;
                    if (crit == CriticalMode.Critical)
                    {
                        which = (p == pindex) ? itemAura.CritUser : itemAura.CritOther;
                    }
                    else
                    {
                        which = (p == pindex) ? itemAura.User : itemAura.Other;
                    }
                    // A negative index means no aura for that role. The excited emote shows only
                    // when TryAddAura reports the aura was gained.
                    if (which >= 0)
                    {
                        bool gainedAura = auras.TryAddAura(which);
                        if (gainedAura)
                        {
                            scene.HUD.SetEmote(p, SpritesetCorner.BearEmote.Excited);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Targets the ball with the fewest hits left before destruction, measured as MaxDamage
        /// minus CurrentDamage; on ties the first found wins. For example a ball at 1 of 3 has 2
        /// left and loses to one at 2 of 3. An empty collection queues nothing.
        /// </summary>
        private void ExecuteFindMostDamaged(int pindex, int slot, CriticalMode crit, SettingsItem set)
        {
            BallScoring bestBall = null;
            int bestDamageLeft = int.MaxValue;

            foreach(var ball in scene.Stage.BallScoringCollection)
            {
                int damageLeft = ball.MaxDamage - ball.CurrentDamage;
                if (damageLeft < bestDamageLeft)
                {
                    bestBall = ball;
                    bestDamageLeft = damageLeft;
                    if (damageLeft == 1) break; // early out. Won't get better than this.
                }
            }
            if (bestBall != null)
            {
                AddItemEffect(new ItemEffectWaiting(set.BallEffect, slot, pindex, crit, bestBall.WorldPosition, 0.0f, bestBall));
            }
        }

        /// <summary>
        /// The ray starts 0.5556 units out along the arm from the player body and is cast along the
        /// arm's rotation; null means nothing was hit.
        /// </summary>
        public BallScoring TestRayCast(int pindex)
        {
            var body = scene.Stage.PlayerBodies[pindex];
            var center = DalvariaMath.RotationVectorAround(body.ArmRotation, 0.55559987f, body.WorldPosition);
            return RayCastTargeting.FindHit(scene, center, body.ArmRotation);
        }

        private void ExecuteRayCast(int pindex, int slot, CriticalMode crit, SettingsItem set)
        {
            var hit = TestRayCast(pindex);
            if (hit != null)
            {
                // The hit angle is the arm rotation plus π, pointing from the hit ball back toward
                // the shooter; a miss queues no effect.
                AddItemEffect(new ItemEffectWaiting(set.BallEffect, slot, pindex, crit, hit.WorldPosition, scene.Stage.PlayerBodies[pindex].ArmRotation + MathHelper.Pi, hit));
            }
        }

        /// <summary>
        /// Spawns one, three or five projectiles one unit out along the arm, fanned symmetrically
        /// around the fire angle.
        /// </summary>
        private void ExecuteFireProjectile(int pindex, int slot, CriticalMode crit, SettingsItem set)
        {
            var body = scene.Stage.PlayerBodies[pindex];
            Vector2 position = DalvariaMath.RotationVectorAround(body.ArmRotation, 1.0f, body.WorldPosition);
            var pset = set.Projectile;
           
            float fireAngle = body.ArmRotation;
            // With ReachAround, a successful FindFlipSide moves the launch to the other side with
            // its new angle and spends the one-use aura; if it fails, the shot fires normally and
            // the aura stays.
            if (scene.Players[pindex].HasSpecial(SettingsAuraSpecial.ReachAround))
            {
                Vector2 fromPos;
                float fromAngle;
                bool proceed = FlipSideLogic.FindFlipSide(scene, ref position, fireAngle, out fromPos, out fromAngle);
                if (proceed)
                {
                    fireAngle = fromAngle;
                    position = DalvariaMath.RotationVectorAround(fromAngle, 1.0f, ref fromPos);
                    scene.Players[pindex].Auras.RemoveBySpecial(SettingsAuraSpecial.ReachAround | SettingsAuraSpecial.OneUse);
                }
            }
            int sidePairs = 0;
            // Shoot3 is tested first, so when both flags are set three projectiles are fired.
            if ((pset.Flags & SettingsItemProjectileFlags.Shoot3) == SettingsItemProjectileFlags.Shoot3)
            {
                sidePairs = 1;
            }
            else if ((pset.Flags & SettingsItemProjectileFlags.Shoot5) == SettingsItemProjectileFlags.Shoot5)
            {
                sidePairs = 2;
            }
            for (int i = 0; i <= sidePairs; i++)
            {
                if (i == 0)
                {
                    // no increment
                    CreateProjectile(pindex, set.BallEffect, slot, crit, fireAngle, position, pset);
                }
                else
                {
                    // Spread per side pair is 30° divided by the pair count times the pair number:
                    // Shoot3 gives ±30°, Shoot5 gives ±15° and ±30°.
                    float inc = MathHelper.ToRadians(30) / sidePairs * i;
                    for (int sign = -1; sign <= 1; sign += 2)
                    {
                        float fa = fireAngle + inc * sign;
                        CreateProjectile(pindex, set.BallEffect, slot, crit, fa, position, pset);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a projectile from Projectile.Retrieve, configures it from the projectile settings,
        /// and hands it to the ChangeManager's Activate list instead of adding it to the stage
        /// directly.
        /// </summary>
        private void CreateProjectile(int pindex, int effectID, int slot, CriticalMode crit, float fireAngle, Vector2 firePos, SettingsItemProjectile pset)
        {
            var proj = Projectile.Retrieve(scene);
            proj.SetItemInfo(pindex, effectID, slot, crit);
            proj.SetCollisionInfo(0);
            proj.Radius = pset.Radius;
            proj.SetAnimation(pset.AnimSheet, pset.AnimFrame, pset.AnimLength, pset.AnimPeriod);
            proj.SpriteOffset = pset.AnimOffset;
            // Only bouncy projectiles survive a hit.
            proj.DestroyAfterHit = ((pset.Flags & SettingsItemProjectileFlags.Bouncy) != SettingsItemProjectileFlags.Bouncy);
            proj.Heavy = ((pset.Flags & SettingsItemProjectileFlags.Heavy) == SettingsItemProjectileFlags.Heavy);
            proj.HighInertia = ((pset.Flags & SettingsItemProjectileFlags.HighInertia) == SettingsItemProjectileFlags.HighInertia);
            proj.Lifetime = pset.Lifetime;
            proj.LaunchSpeed = pset.Speed;
            proj.LaunchRotation = fireAngle;
            proj.WorldPosition = firePos;
            scene.ChangeManager.Activate.Add(proj);
        }

        /// <summary>
        /// An effect needing a source is skipped when its source is null, but its animation and
        /// sound still play.
        /// </summary>
        private void HandleEffectHit(ItemEffectWaiting iew)
        {
            var ballEffectSet = scene.DataManager.BallEffectSettings[iew.EffectId];
            if (!ballEffectSet.RequireSource || iew.Source != null)
            {
                GatherAffected(iew.Source, iew.MatchColor, iew.HitPosition, iew.HitAngle, ballEffectSet, scoringList);
                // Chain length is recorded for every gathering type except All.
                if(ballEffectSet.GatheringType != SettingsItemBallGatheringType.All) scene.RecordsKeeper.RecordChain(iew.PlayerIndex, scoringList.Count);

                // Ball effects
                Scorer.Reset();
                Scorer.CurrentBEID = iew.EffectId;
                Scorer.CurrentPlayer = iew.PlayerIndex;
                Scorer.Critical = (iew.Critical == CriticalMode.Critical);
                switch (ballEffectSet.EffectType)
                {
                    case SettingsItemBallEffectType.Damage: ItemEffectDamage(iew.PlayerIndex, ballEffectSet); break;
                    case SettingsItemBallEffectType.ColorSet: ItemEffectSetColor(iew.PlayerIndex, ballEffectSet, iew.MatchColor); break;
                    case SettingsItemBallEffectType.DamageSet: ItemEffectSetDamage(iew.PlayerIndex, ballEffectSet, iew.Source); break;
                    case SettingsItemBallEffectType.Explosion: ItemEffectExplosion(iew.PlayerIndex, ballEffectSet, iew.HitAngle, iew.Critical == CriticalMode.Critical); break;
                    case SettingsItemBallEffectType.Transform: ItemEffectTransform(iew.PlayerIndex, iew.FromSlot, ballEffectSet, iew.Source, iew.Critical == CriticalMode.Critical); break;
                    case SettingsItemBallEffectType.PlainScore: ItemEffectPlainScore(iew.PlayerIndex, ballEffectSet); break;
                    case SettingsItemBallEffectType.BizarreLoot: ItemEffectBizarreLoot(iew.PlayerIndex, ballEffectSet); break;
                }
                // Only NormalAddMeter lets the score feed the crit meter; crits and
                // NormalSkipMeter do not.
                StandardScoring(iew.Critical == CriticalMode.NormalAddMeter, iew.FromSlot);

                // The list is shared and static, so it must be emptied before the next effect
                // gathers into it.
                scoringList.Clear();
            }
            DoAnimation(ballEffectSet.Anim, iew.HitPosition, iew.HitAngle, (iew.Critical == CriticalMode.Critical ? ballEffectSet.Bubbles : null));
            DoSFX(ballEffectSet.Sound);
        }

        /// <summary>
        /// Computes the tallied score and power, displays the score when it is nonzero, and adds it
        /// to the crit meter only when it is positive and addToCrit is set.
        /// </summary>
        private void StandardScoring(bool addToCrit, int fromSlot)
        {
            Scorer.FigureScore();
            if (Scorer.CalculatedScore != 0)
            {
                scene.Players.GainScoreAndDisplay(Scorer.CurrentPlayer, fromSlot, Scorer.CalculatedScore, Scorer.CumulativeCenter);
                if (Scorer.CurrentPlayer >= 0)
                {
                    if (addToCrit && Scorer.CalculatedScore > 0) scene.Players[Scorer.CurrentPlayer].ScoreSinceLastCrit += Scorer.CalculatedScore;
                }
            }
            // Calculated power always goes to resource index 1, and only for a valid player.
            if (Scorer.CurrentPlayer >= 0 && Scorer.CalculatedPower > 0)
            {
                scene.Players.GainPowerAndDisplay(Scorer.CurrentPlayer, 1, Scorer.CalculatedPower);
            }
        }

        /// <summary>
        /// Damages every non-invincible gathered ball; ChainNumber still counts invincible ones.
        /// </summary>
        private void ItemEffectDamage(int pindex, SettingsBallEffect effect)
        {
            var args = (SettingsBallEffectArgsDamaging)effect.EffectArgs;
            Scorer.ChainNumber = scoringList.Count;
            foreach (var ball in scoringList)
            {
                if (!ball.Invincible)
                {
                    // Lethal hits destroy the ball for 1 Destroy point plus Damage points for the
                    // extra hits it still had. With MaxDamage 4, CurrentDamage 1 and Damage 3: 1 +
                    // 3 >= 4, and addPoints = 4 - 1 - 1 = 2.
                    if (args.InstantDestroy || ball.CurrentDamage + args.Damage >= ball.MaxDamage)
                    {
                        // Destruction goes through the ChangeManager, and the death animation
                        // waits for Update.
                        scene.ChangeManager.Deactivate.Add(ball);
                        deathAnims.Add(ball);
                        Scorer.Tally(1, ball, PointGainMethod.Destroy);
                        if (!args.InstantDestroy && args.Damage > 1)
                        {
                            int addPoints = ball.MaxDamage - ball.CurrentDamage - 1;
                            if (addPoints > 0)
                            {
                                Scorer.Tally(addPoints, ball, PointGainMethod.Damage);
                            }
                        }
                        scene.LootManager.TrySpawn(ball, 1f);
                        scene.RecordsKeeper.RecordBallDestroyed(pindex);
                    }
                    else
                    {
                        // Non-lethal hits raise the damage by Damage and score Damage points.
                        scene.ChangeManager.ChangeDamage(ball, ball.CurrentDamage + args.Damage);
                        Scorer.Tally(args.Damage, ball, PointGainMethod.Damage);
                        ball.StartTremor(1.5f);
                    }
                    Scorer.AddToPosition(ball);
                }
            }
        }

        /// <summary>
        /// Recolors gathered balls to the match color, to wild, or to a random color per ball.
        /// </summary>
        private void ItemEffectSetColor(int pindex, SettingsBallEffect effect, BallColor matchColor)
        {
            var args = (SettingsBallEffectArgsColorSet)effect.EffectArgs;
            BallColor setTo = BallColor.Wild;
            bool random = false;
            switch (args.Mode)
            {
                case SettingsBallEffectArgsColorSetType.Match: setTo = matchColor; break;
                case SettingsBallEffectArgsColorSetType.Wild: setTo = BallColor.Wild; break;
                case SettingsBallEffectArgsColorSetType.Randomize: random = true; break;
            }
            Scorer.ChainNumber = 0;
            foreach (var ball in scoringList)
            {
                if (random)
                {
                    // Next(6) gives 0 to 5: values 3 to 5 mean wild, so wild comes up half the
                    // time, and 0 to 2 index ColorOrder.
                    int v = scene.Random.Next(6);
                    setTo = (v >= 3) ? BallColor.Wild : BallColorTools.ColorOrder[v];
                }
                // Only balls whose color actually changes count toward ChainNumber and score, but
                // every ball counts toward the score position.
                if (ball.Color != setTo)
                {
                    scene.ChangeManager.ChangeColor[ball] = setTo;
                    Scorer.ChainNumber++;
                    Scorer.Tally(1, ball, PointGainMethod.Transform);
                    ball.StartTremor(1.5f);
                }
                Scorer.AddToPosition(ball);
            }
        }

        /// <summary>
        /// Sets the damage of gathered non-invincible balls either to one short of destruction
        /// (Crumbled) or to the origin ball's current damage.
        /// </summary>
        private void ItemEffectSetDamage(int pindex, SettingsBallEffect effect, IBallChainable origin)
        {
            var args = (SettingsBallEffectArgsDamageSet)effect.EffectArgs;
            int setTo = -1;
            // int.MaxValue is clamped below to MaxDamage - 1, leaving each ball one hit from
            // breaking.
            if (args.Mode == SettingsBallEffectArgsDamageSetType.Crumbled)
            {
                setTo = int.MaxValue;
            }
            else if (origin is BallScoring)
            {
                setTo = ((BallScoring)origin).CurrentDamage;
            }

            Scorer.ChainNumber = 0;
            // When the origin is not a scoring ball in copy mode, setTo stays -1 and nothing
            // changes or scores.
            if (setTo >= 0)
            {
                foreach (var ball in scoringList)
                {
                    if (!ball.Invincible)
                    {
                        // The target is capped at MaxDamage - 1 so this effect never destroys a
                        // ball: copying damage 2 onto a ball with MaxDamage 2 sets it to 1.
                        int reset = (int)MathHelper.Min(ball.MaxDamage - 1, setTo);
                        if (reset != ball.CurrentDamage)
                        {
                            scene.ChangeManager.ChangeDamage(ball, reset);
                            Scorer.ChainNumber++;
                            Scorer.Tally(1, ball, PointGainMethod.Transform);
                            ball.StartTremor(1.5f);
                        }
                        Scorer.AddToPosition(ball);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes every gathered ball with the same force vector along the hit angle and makes it
        /// pass-through for a set time; it tallies no score.
        /// </summary>
        private void ItemEffectExplosion(int pindex, SettingsBallEffect effect, float angle, bool isCrit)
        {
            var args = (SettingsBallEffectArgsExplosion)effect.EffectArgs;
            float force = isCrit ? args.ForceCritical : args.ForceNormal;
            Vector2 forceVec = DalvariaMath.RotationVector(angle, force);
            foreach (var ball in scoringList)
            {
                // A zero force skips the push, so the balls only become pass-through.
                if (force > 0f)
                    scene.Stage.ControllerForce.WaitingForces.Add(new ControllerForce.WaitingForce(ball.Body, ref forceVec));
                ball.StartPassThrough(args.PassThroughTime);
            }
        }

        /// <summary>
        /// Replaces the origin ball with a player-made ball of the configured kind, with the same
        /// color, position and rotation, and an expiry time that depends on the crit.
        /// </summary>
        private void ItemEffectTransform(int pindex, int fromSlot, SettingsBallEffect effect, IBallChainable origin, bool isCrit)
        {
            var earg = (SettingsBallEffectArgsTransform)effect.EffectArgs;

            PhysicsObjects.BallUserMade ball;
            switch (earg.Type)
            {
                case SettingsBallEffectArgsTransformType.Attractor:
                    {
                        var arg = (SettingsBallEffectArgsTransformAttr)earg;
                        var magnet = BallMagnet.Retrieve(scene);
                        magnet.AttractivePower = arg.Power;
                        ball = magnet;
                    }
                    break;
                case SettingsBallEffectArgsTransformType.Spikey:
                    {
                        var arg = (SettingsBallEffectArgsTransformSpikey)earg;
                        var spikey = BallSpikey.Retrieve(scene);
                        spikey.EffectID = arg.BallEffect;
                        spikey.MaxHits = isCrit ? arg.NumHitsCritical : arg.NumHitsNormal;
                        spikey.FromSlot = fromSlot;
                        ball = spikey;
                    }
                    break;
                case SettingsBallEffectArgsTransformType.Pulsar:
                    {
                        var arg = (SettingsBallEffectArgsTransformPulsar)earg;
                        var pulsar = BallPulsar.Retrieve(scene);
                        pulsar.EffectID = arg.BallEffect;
                        pulsar.PulseInterval = arg.PulsePeriod;
                        pulsar.FromSlot = fromSlot;
                        ball = pulsar;
                    }
                    break;
                // Any other transform type throws ArgumentException.
                default:
                    throw new ArgumentException();
            }
           
            ball.PlayerIndex = pindex;
            ball.Color = origin.Color;
            ball.FrameIndexStart = earg.SpritesheetFrame;
            ball.ExpireTime = isCrit ? earg.LifetimeCritical : earg.LifetimeNormal;
            ball.Expiring = true;
            ball.WorldPosition = origin.WorldPosition;
            ball.Rotation = origin.Body.Rotation;
            // The new ball is activated and the origin deactivated through the ChangeManager, so
            // both changes are applied together later.
            scene.ChangeManager.Activate.Add(ball);
            scene.ChangeManager.Deactivate.Add(origin as PhysicsObjects.PhysicsObject);
        }

        /// <summary>
        /// Awards one Grant point per gathered ball with no other change.
        /// </summary>
        private void ItemEffectPlainScore(int pindex, SettingsBallEffect effect)
        {
            Scorer.ChainNumber = scoringList.Count;
            foreach (var ball in scoringList)
            {
                Scorer.AddToPosition(ball);
                Scorer.Tally(1, ball, PointGainMethod.Grant);
            }
        }

        /// <summary>
        /// Turns every loot ball in the LootManager into Bizarre loot, restarts its lifetime and
        /// restricts it to the user's team; it does not use the gathered list.
        /// </summary>
        private void ItemEffectBizarreLoot(int pindex, SettingsBallEffect effect)
        {
            float lifetime = scene.LootManager.LootValues[LootType.Bizarre].Lifetime;
            int team = scene.Players[pindex].TeamID;
            foreach (var ball in scene.LootManager.LootCollection)
            {
                ball.LootType = LootType.Bizarre;
                ball.Remaining = lifetime;
                ball.OnlyForTeam = team;
            }
        }

        /// <summary>
        /// Appends the balls an effect reaches to list according to its gathering type; the list is
        /// not cleared here.
        /// </summary>
        private void GatherAffected(IBallChainable source, BallColor matchColor, Vector2 hitPos, float hitAngle, SettingsBallEffect effect, List<BallScoring> list)
        {
            switch (effect.GatheringType)
            {
                case SettingsItemBallGatheringType.Chained: ChainingLogic.FigureChainedBalls(source, (int)effect.GatheringArg, 1.6770833f, list); break;
                case SettingsItemBallGatheringType.Hit:
                    {
                        // Hit gathering adds only a source that is a scoring ball.
                        if (source is BallScoring) list.Add((BallScoring)source);
                    }
                    break;
                case SettingsItemBallGatheringType.All: list.AddRange(scene.Stage.BallScoringCollection); break;
                // The circle radius is GatheringArg measured in ball radii: an argument of 3 gives
                // a circle three ball radii wide. RadiusWild passes Wild where Radius passes the
                // hit's match color.
                case SettingsItemBallGatheringType.RadiusWild: CatchAreaLogic.FindInCircle(scene, hitPos, effect.GatheringArg * BallAbstract.Radius, BallColor.Wild, list); break;
                case SettingsItemBallGatheringType.Radius: CatchAreaLogic.FindInCircle(scene, hitPos, effect.GatheringArg * BallAbstract.Radius, matchColor, list); break;
                // Spokes uses GatheringArg, truncated to an int, as its count argument.
                case SettingsItemBallGatheringType.Spokes: CatchSpokeLogic.FindAlongSpokes(scene, hitPos, hitAngle, (int)effect.GatheringArg, matchColor, list); break;
            }
        }
    }
}
