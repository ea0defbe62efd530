/*
 * Spawns collectible loot balls when a ball is destroyed and applies each loot type's effect when
 * a player touches one. TrySpawn makes one chance roll, then, for each entry in LootValues, draws
 * a count from that type's SpawnPercs and queues that many loot balls built by Spawn for
 * activation. LootTouched reads the type's Power and routes it to munitions, score or aura
 * rewards, then records the gather and queues the loot for deactivation. LootTypeInfo holds the
 * per-type power, lifetime, sprite frame and weighted spawn counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Players
{
    class LootManager
    {
        public static readonly LootType[] LootOrdering = {
            LootType.Munitions,
            LootType.ScorePlus,
            LootType.ScoreMinus,
            LootType.StatBoost,
            LootType.ColorBonus,
            LootType.Bizarre 
            };

        public readonly Dictionary<LootType, LootTypeInfo> LootValues;

        /// <summary>
        /// Count weight tables for LootTypeInfo.SetSpawnPercs: the index is a spawn count and the
        /// value its weight.
        /// </summary>
        public static readonly int[] SpawnAverage3High = { 0, 4, 4, 2, 1 };
        public static readonly int[] SpawnAverage1High = { 4, 4, 1 };
        public static readonly int[] SpawnAverage5High = { 0, 3, 4, 6, 6, 3, 2 };
        public static readonly int[] SpawnAverage7High = { 0, 1, 1, 2, 4, 7, 4, 2 };
        public static readonly int[] SpawnAverage3Low = { 2, 4 };
        public static readonly int[] SpawnAverage1Low = { 7, 2 };
        public static readonly int[] SpawnAverage5Low = { 1, 6, 2 };
        public static readonly int[] SpawnAverage7Low = { 0, 5, 3, 1 };


        public readonly Set<BallLoot> LootCollection = new Set<BallLoot>();

        private ScenePuzzle scene;

        public LootManager(ScenePuzzle scene)
        {
            this.scene = scene;
            // Each type is built with the parameterless LootTypeInfo constructor, so its
            // SpawnPercs map starts with no entries. Power is read differently per type: a
            // munitions amount, a score delta (negative for ScoreMinus) or, for StatBoost and
            // ColorBonus, not read at all.
            LootValues = DictionaryBuilder.Build<LootType, LootTypeInfo>(
                LootType.Munitions, new LootTypeInfo()
                    {
                        Power = 1,
                        Lifetime = 10f,
                        SpriteFrame = 4
                    },
                LootType.ScorePlus, new LootTypeInfo()
                    {
                        Power = 5,
                        Lifetime = 10,
                        SpriteFrame = 17
                    },
                LootType.ScoreMinus, new LootTypeInfo()
                    {
                        Power = -10,
                        Lifetime = 10,
                        SpriteFrame = 18
                    },
                LootType.StatBoost, new LootTypeInfo()
                    {
                        Power = 1,
                        Lifetime = 10,
                        SpriteFrame = 19
                    },
                LootType.ColorBonus, new LootTypeInfo()
                {
                    Power = 1.5f,
                    Lifetime = 10,
                    SpriteFrame = 20
                },
                LootType.Bizarre, new LootTypeInfo()
                {
                    Power = 1f,
                    Lifetime = 15,
                    SpriteFrame = 21
                }
            );
        }

        public void TrySpawn(Vector2 pos, float rot, float basePercentage)
        {
            // A single roll gates the whole burst; once it passes, every loot type draws its own
            // count, which may be zero.
            if (scene.Random.NextDouble() < basePercentage)
            {
                foreach (var spawnInfo in LootValues)
                {
                    int spawnCount = spawnInfo.Value.SpawnPercs.Get(scene.Random);
                    for (int i = 0; i < spawnCount; i++)
                    {
                        var spawned = Spawn(pos, rot, spawnInfo.Key);
                        // Each spawned ball gets a random direction at a fixed speed of 8,
                        // replacing the zero velocity that Spawn sets.
                        spawned.InitialVelocity = DalvariaMath.RotationVector(
                            (float)(scene.Random.NextDouble() * MathHelper.TwoPi),
                            8f);
                        scene.ChangeManager.Activate.Add(spawned);
                    }
                }
            }
        }

        public void TrySpawn(BallAbstract ball, float basePercentage)
        {
            TrySpawn(ball.WorldPosition, ball.Rotation, basePercentage);
        }

        public BallLoot Spawn(Vector2 pos, float rot, LootType type)
        {
            // Every field is set here rather than left to whatever Retrieve returns, so no state
            // from an earlier use of the object carries over.
            BallLoot loot = BallLoot.Retrieve(scene);
            loot.Rotation = rot;
            loot.WorldPosition = pos;
            loot.LootType = type;
            loot.Remaining = LootValues[type].Lifetime;
            loot.OnlyForTeam = -1; //redundant safety
            loot.InitialVelocity = Vector2.Zero;
            return loot;
        }

        public void LootTouched(int pindex, BallLoot loot)
        {
            var player = scene.Players[pindex];
            float power = LootValues[loot.LootType].Power;
            switch (loot.LootType)
            {
                case LootType.Munitions:
                    GainMunitions(pindex, power);
                    break;
                case LootType.ScorePlus:
                    GiveScore(pindex, power);
                    break;
                case LootType.ScoreMinus:
                    GiveScore(pindex, power);
                    break;
                case LootType.StatBoost:
                    GiveRankingAura(pindex, StatBoostAuras);
                    break;
                case LootType.ColorBonus:
                    GiveRankingAura(pindex, ColorBonusAuras);
                    break;
                case LootType.Bizarre:
                    // Picks a random Bizarre aura the player lacks, dropping already-held
                    // candidates from the list until one is free. If all five are held, the list
                    // empties and a random one is offered anyway.
                    var auras = scene.Players[pindex].Auras;
                    PossibleBizarre.AddRange(BizarreAuras);
                    while (PossibleBizarre.Count > 0)
                    {
                        int i = scene.Random.Next(PossibleBizarre.Count);
                        if (auras.HasAura(PossibleBizarre[i]))
                        {
                            PossibleBizarre.RemoveAt(i);
                        }
                        else
                        {
                            auras.TryAddAura(PossibleBizarre[i]);
                            break;
                        }
                    }
                    if (PossibleBizarre.Count == 0)
                    {
                        auras.TryAddAura(BizarreAuras[scene.Random.Next(BizarreAuras.Length)]);
                    }
                    // PossibleBizarre is a static scratch list shared by every instance, so it
                    // must be emptied before the next Bizarre pickup refills it.
                    PossibleBizarre.Clear();
                    GainMunitions(pindex, power);
                    break;
            }

            scene.RecordsKeeper.RecordLootGather(pindex);
            scene.ChangeManager.Deactivate.Add(loot);
        }

        /// <summary>
        /// Indexed by ActivePlayers - 1, so ActivePlayers must be 1 to 4. With 3 players, Munitions
        /// power 1 yields 1 × 2 = 2.
        /// </summary>
        static float[] MultiplayerMunitionsMult = { 1, 1.5f, 2, 2.5f };
        private void GainMunitions(int pindex, float power)
        {
            scene.Players.GainPowerAndDisplay(pindex,
                0,
                power * MultiplayerMunitionsMult[scene.PlayerManager.ActivePlayers - 1]);
        }

        private void GiveScore(int pindex, float score)
        {
            // A negative score is zeroed when the player has ScoreGuard; a positive one is scaled
            // by the player's ColorBonuses[3], so ScorePlus 5 with a bonus of 1.5 gives 7.5.
            if (score < 0)
            {
                if (scene.Players[pindex].HasSpecial(SettingsAuraSpecial.ScoreGuard))
                {
                    score = 0;
                }
            }
            else
            {
                score *= scene.Players[pindex].Auras.ColorBonuses[3];
            }
            scene.Players.GainScoreAndDisplay(pindex, -1, score);
        }

        /// <summary>
        /// Each row is an upgrade chain, read left to right by GiveRankingAura.
        /// </summary>
        private static int[][] StatBoostAuras = new[]
        {
            new[] { 24, 25, 26 },
            new[] { 27, 28, 29 },
            new[] { 30, 31, 32 },
            new[] { 33, 34, 35 }
        };
        private static int[][] ColorBonusAuras = new[]
        {
            new[] { 41, 42, 43 },
            new[] { 44, 45, 46 },
            new[] { 47, 48, 49 }
        };
        private static int[] BizarreAuras = new[]
        {
            36, 37, 38, 39, 40
        };

        /// <summary>
        /// Capacity matches BizarreAuras, since LootTouched fills it with that whole array on each
        /// Bizarre pickup.
        /// </summary>
        private static readonly List<int> PossibleBizarre = new List<int>(BizarreAuras.Length);

        /// <summary>
        /// Scans the rows in order and stops at the first aura the player holds, offering the next
        /// aura in that row, or the same last aura if the chain is at its end. With 28 held in
        /// StatBoostAuras, 29 is offered. If nothing in the table is held, the first aura of a
        /// random row is offered. Returns whatever TryAddAura reported.
        /// </summary>
        private bool GiveRankingAura(int pindex, int[][] auras)
        {
            AuraCollection playerAuras = scene.Players[pindex].Auras;
            bool hasOne = false;
            bool added = false;
            for (int column = 0; column < auras.Length; column++)
            {
                for (int i = 0; i < auras[column].Length; i++)
                {
                    if (playerAuras.HasAura(auras[column][i]))
                    {
                        int next = i + 1 >= auras[column].Length ? i : i + 1;
                        added = playerAuras.TryAddAura(auras[column][next]);
                        hasOne = true;
                        break;
                    }
                }
                if (hasOne)
                {
                    break;
                }
            }
            if (!hasOne)
            {
                int selected = auras[scene.Random.Next(auras.Length)][0];
                added = playerAuras.TryAddAura(selected);
            }
            return added;
        }

    }

    class LootTypeInfo
    {
        public ProbabilityMap<int> SpawnPercs;
        public float Power;
        public float Lifetime;
        public int SpriteFrame;

        public LootTypeInfo()
        {
            SpawnPercs = new ProbabilityMap<int>();
        }

        public LootTypeInfo(IList<int> percs)
            : this()
        {
            SetSpawnPercs(percs);
        }

        /// <summary>
        /// Rebuilds the map from scratch and skips non-positive weights; SpawnAverage7Low {0, 5, 3,
        /// 1} gives counts 1, 2 and 3 with weights 5, 3 and 1.
        /// </summary>
        public void SetSpawnPercs(IList<int> percs)
        {
            SpawnPercs.Clear();
            for (int i = 0; i < percs.Count; i++)
            {
                if (percs[i] > 0)
                {
                    SpawnPercs.AddOrAdjust(i, percs[i]);
                }
            }
        }
    }
}
