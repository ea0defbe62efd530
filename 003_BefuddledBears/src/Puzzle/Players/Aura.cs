/*
 * Pools aura instances in a static stack: Retrieve pops a recycled aura or builds a new one, Set
 * binds it to an aura settings entry and starts its timer, and Deactivate clears it and pushes it
 * back for reuse. An aura whose configured duration is zero or less is persistent, so its timer is
 * never set or ticked. A persistent aura reports the largest float as time left and full
 * percentage, and never counts as completed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.Players
{
    internal class Aura : IUpdateEachFrame
    {
        private static readonly Stack<Aura> cache = new Stack<Aura>();
        public static void ClearCache() { cache.Clear(); }

        private Cooldown cooldown;
        private DataSettingsManager data;

        public int AuraID { get; private set; }
        public bool Persistent { get; private set; }
        public float TimeLeft { get { return (Persistent ? Single.MaxValue : cooldown.Current); } }
        public float PercentageLeft { get { return (Persistent ? 1f : cooldown.PercentageLeft); } }
        public BefuddledBearsSettings.SettingsAura Settings { get { return data.AuraSettings[AuraID]; } }

        public static Aura Retrieve(DataSettingsManager data)
        {
            // A recycled aura keeps the settings manager it was first built with; the argument is
            // used only when the stack is empty.
            if (cache.Count > 0) { return cache.Pop(); }
            else { return new Aura(data); }
        }

        public Aura(DataSettingsManager data)
        {
            this.data = data;
            this.cooldown = new Cooldown();
            this.AuraID = -1;
            this.Persistent = false;
        }

        public void Set(int id)
        {
            this.AuraID = id;
            // A settings duration of 0 or below marks the aura as lasting until it is removed.
            this.Persistent = (data.AuraSettings[this.AuraID].Duration <= 0f);
            Restart();
        }

        public void Restart()
        {
            if (!this.Persistent)
            {
                this.cooldown.Set(data.AuraSettings[this.AuraID].Duration);
            }
        }

        public void Deactivate()
        {
            this.AuraID = -1;
            this.Persistent = false;
            // The aura goes back on the pool here, so the caller must drop its reference.
            cache.Push(this);
        }

        public bool IsCooldownCompleted()
        {
            // False for persistent auras, so expiry checks never remove them.
            return (!Persistent && !cooldown.Active);
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (!Persistent)
            {
                this.cooldown.Update(gameTime);
            }
        }
    }
}
