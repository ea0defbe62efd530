/*
 * Holds one player's puzzle state: three resource bars, four item slots with cooldowns, auras, and
 * stats derived from them. Each stat is the bear's character stat plus aura additions. StatValue
 * turns a stat into bar growth, crit score limit and movement speed, and ApplyStatChanges
 * reapplies these and flags the UI. The constructor sets bar maxima and applies stats before
 * filling the bars. Selecting the active item precomputes its aiming flags, and
 * TrySetLastMove/TrySetLastAim store an input angle only when it changed.
 */
using System;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Players
{
    internal class PlayerInfo
    {
        private const float StatLimitFraction = 0.4f;

        private DataSettingsManager data;
        public readonly int Index;
        public float LastMove = -1f;
        public float LastAim = -1f;
        public bool TargetAngleValid;

        public BallScoring AimingAt;
        public Power[] Resources;
        public float MovementSpeed;
        public float ScoreSinceLastCrit;
        public float CritScoreLimit;

        public int BearID;
        public int[] ItemIDs;
        public int ActiveItemSlot { get; private set; }
        public Cooldown[] ItemCooldowns;
        public AuraCollection Auras;
        public bool StatsChange; // has any stat changed, forcing an update to their UI representation
        public bool AttemptUseItem;
        public BefuddledBearsSettings.SettingsAuraSpecial SpecialFlags;
        // precalcs for input optimisation
        public bool ActiveItemAiming;
        public bool ActiveItemMarker;
        // multiplayer related stuff
        public int TeamID;
        public bool Frozen;

        public PlayerInfo(ScenePuzzle scene, int index, Common.ChoicesPlayer choices)
        {
            this.data = scene.DataManager;

            this.Index = index;
            this.TargetAngleValid = false;

            this.Resources = new Power[3];
            Resources[0] = new Power();
            Resources[1] = new Power();
            Resources[2] = new Power();

            this.BearID = choices.CharacterID;
            // Slot 0 always holds item ID 0, the unarmed entry; slots 1 to 3 come from the
            // player's choices.
            this.ItemIDs = new int[4] { 0, choices.Items[0], choices.Items[1], choices.Items[2] };
            this.ItemCooldowns = new Cooldown[4] {
                new Cooldown(),   // unarmed
                new Cooldown(),   // slot 1
                new Cooldown(),   // slot 2
                new Cooldown()    // slot 3
            };
            this.Auras = new AuraCollection(scene, index);
            this.SpecialFlags = 0;
            this.AttemptUseItem = false;

            // multiplayer
            this.TeamID = choices.TeamID;
            this.Frozen = false;
            
            // Runs while SpecialFlags is still 0, so the LockActiveItem check cannot block this
            // initial selection.
            AttemptSetActiveItemSlot(0);
            // base stat setup
            Resources[0].Max = 10f;  // 1 = fire      : Orange
            Resources[1].Max = 10f;  // 2 = deluge    : Cyan
            Resources[2].Max = 10f;  // 3 = magnitude : Yellow
            Resources[2].Growth = 1f;
            // apply stat modifications
            ApplyStatChanges();
            // fill to max stats initially
            for (int i = 0; i < 3; i++)
            {
                Resources[i].Current = Resources[i].Max;
            }
            // the yellow bar starts at the character's stat value
            Resources[2].Current = data.CharacterSettings[BearID].Stats[2];
        }

        private int Stat(int index)
        {
            return data.CharacterSettings[BearID].Stats[index] + Auras.StatAdditions[index];
        }

        /// <summary>
        /// Up to 5 the stat moves the value by normalIncr per point, e.g. stat 3 with (1, 0.1)
        /// gives 1 - 2 * 0.1 = 0.8. Above 5 each point closes 40% of the remaining gap to
        /// normalIncr / 0.4. With incr = 0.25, stat 6 gives 1.1 and stat 7 gives 1.16, so the value
        /// never passes 1.25.
        /// </summary>
        private float StatValue(int statIndex, float stat5value, float normalIncr)
        {
            int stat = Stat(statIndex);
            if (stat <= 5)
            {
                return stat5value - ((5 - stat) * normalIncr);
            }
            else
            {
                float incr = normalIncr / StatLimitFraction;
                float accum = 0f;           // essentially a loop of accum = accum + (incr - accum) / 2.5; count 6 to <stat>
                for (int i = 5; i < stat; i++)
                {
                    accum = accum + (incr - accum) * StatLimitFraction;
                }
                return stat5value + accum;
            }
        }

        public void ApplyStatChanges()
        {
            Resources[0].Growth = StatValue(0, 1f, 0.1f);
            Resources[1].Growth = StatValue(1, 1f, 0.1f);
            // A negative step makes higher stats lower the limit: stat 3 gives 60 and stat 5 gives
            // 40, with values approaching 15 from above.
            this.CritScoreLimit = StatValue(3, 40f, -10f);
            // The divisor is 8 - stat up to stat 5 and falls toward 0.5 above it, so it stays
            // positive: stat 5 gives 2π/3.
            this.MovementSpeed = ((float)(Math.PI * 2)) / StatValue(4, 3f, -1f);
            this.SpecialFlags = Auras.Specials;
            // could simplify but have separate cooldown ticks to track stuff for GUI icons
            bool quick = HasSpecial(BefuddledBearsSettings.SettingsAuraSpecial.FastCooldowns);
            foreach (Cooldown timer in this.ItemCooldowns)
            {
                timer.Quickened = quick;
            }
            this.StatsChange = true;
        }

        public void AttemptSetActiveItemSlot(int slot)
        {
            // While the lock special is active, the request is silently ignored and the
            // precomputed flags keep their old values.
            if (!HasSpecial(BefuddledBearsSettings.SettingsAuraSpecial.LockActiveItem))
            {
                this.ActiveItemSlot = slot;
                // set these flags appropriately; don't want dictionary lookups in InputManager, so precalc this stuff
                var targeting = data.ItemSettings[ItemIDs[slot]].TargetingType;
                this.ActiveItemAiming = (targeting == BefuddledBearsSettings.SettingsItemTargetingType.Projectile ||
                    targeting == BefuddledBearsSettings.SettingsItemTargetingType.RayCast);
                this.ActiveItemMarker = (targeting == BefuddledBearsSettings.SettingsItemTargetingType.RayCast);
            }
        }

        public bool TrySetLastMove(float rot)
        {
            // Compares with FloatEquals' tolerance; the -1 start value makes the first angle count
            // as a change.
            if (!FarseerPhysics.Common.MathUtils.FloatEquals(rot, this.LastMove))
            {
                this.LastMove = rot;
                return true;
            }
            else { return false; }
        }

        public bool TrySetLastAim(float rot)
        {
            if (!FarseerPhysics.Common.MathUtils.FloatEquals(rot, this.LastAim))
            {
                this.LastAim = rot;
                return true;
            }
            else { return false; }
        }

        public bool HasSpecial(BefuddledBearsSettings.SettingsAuraSpecial spec)
        {
            // Returns true only when every bit in spec is set, so a combined mask needs all of its
            // flags.
            return (this.SpecialFlags & spec) == spec;
        }
    }
}
