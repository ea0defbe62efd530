/*
 * Plays named sound effects through a shared pool of at most maxInstances SoundEffectInstance
 * objects, so one effect can overlap itself. Each effect keeps a circular ring of instances, and
 * its LoopFirst is the instance that plays next. Effects that hold instances sit in a doubly
 * linked list ordered from most recently played (first) to least recently played (last). When the
 * pool is full, an instance is taken from the last effect's ring and disposed before reuse. Update
 * must run each frame, because timeNow drives the ignore period in Play.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Dalvaria.Audio
{
    /// <summary>
    /// For playing multiple overlapping instances
    /// of the same SFX, and handling that, with timer
    /// support and at a maximum
    /// </summary>
    public class SFXBank
    {
        private GameComponentAudio gca;

        /// <summary>
        /// Passed to GetVolume on the audio component, and the result scales the volume of every
        /// play.
        /// </summary>
        int volumeGroup;
        int maxInstances;
        /// <summary>
        /// Total instances across all rings. Once it reaches maxInstances, new instances are stolen
        /// instead of allocated.
        /// </summary>
        int numInstances;

        /// <summary>
        /// Every registered effect by name. This includes effects whose ring is empty, which are
        /// not in the first..last list.
        /// </summary>
        Dictionary<string, SFXBankEffect> lists;
        /// <summary>
        /// Most recently played effect that owns instances; last is the least recent, and instances
        /// are taken from it.
        /// </summary>
        SFXBankEffect first;
        SFXBankEffect last;
        double timeNow;

        public SFXBank(GameComponentAudio audio, int group, int max)
        {
            this.gca = audio;
            volumeGroup = group;
            maxInstances = max;
            numInstances = 0;
            lists = new Dictionary<string, SFXBankEffect>();
        }

        public void Dispose()
        {
            // Rings are circular, so each inner walk disposes and nulls instances until it comes
            // back round to one already nulled.
            SFXBankEffect fx = first;
            while (fx != null)
            {
                if (fx.LoopFirst != null)
                {
                    SFXBankInstance item = fx.LoopFirst;
                    while (item.SFXi != null)
                    {
                        item.SFXi.Dispose();
                        item.SFXi = null;
                        item = item.Next;
                    }
                }
                fx = fx.Next;
            }
            first = null;
            last = null;
            numInstances = 0;
            lists.Clear();
        }

        public void AddSoundEffect(string name, SoundEffect effect)
        {
            // A repeated name keeps the first effect, and the new SoundEffect is ignored.
            if (!lists.ContainsKey(name))
            {
                SFXBankEffect s = new SFXBankEffect();
                s.SFX = effect;
                lists[name] = s;
            }
        }

        public void Play(string name, float volume, float pan, float pitch, float ignorePeriod)
        {
            // An unregistered name throws KeyNotFoundException from the dictionary indexer.
            SFXBankEffect fx = lists[name];
            // Calls within ignorePeriod seconds of this effect's last play are dropped. LastPlay
            // starts at double.MinValue, so the first call always passes.
            if (fx.LastPlay + ignorePeriod > timeNow) return;


            SFXBankInstance loopFirst = fx.LoopFirst;
            // A new instance is added only when the next one in the ring is still playing, so idle
            // instances are reused first.
            if (loopFirst == null || loopFirst.SFXi.State == SoundState.Playing)
            {
                // create sound and play
                CreateSFXInstance(fx);
            }
            PlaySFX(fx, volume, pan, pitch);
        }

        public void Play(string name, float volume, float ignorePeriod)
        {
            Play(name, volume, 0, 0, ignorePeriod);
        }

        /// <summary>
        /// Puts a fresh or stolen instance into the effect's ring as LoopFirst, so that PlaySFX
        /// plays it next.
        /// </summary>
        private void CreateSFXInstance(SFXBankEffect effect)
        {
            SFXBankInstance inst;
            bool hasRoom = numInstances < maxInstances;

            if (hasRoom)
            {
                inst = new SFXBankInstance();
                numInstances++;
            }
            else
            {
                // Steals the next instance of the least recently played effect. If it was that
                // effect's only instance, the effect leaves the list; otherwise the instance is
                // unlinked from the ring.
                inst = last.LoopFirst;
                if (inst.Next == inst)
                {
                    last.LoopFirst = null;
                    last = last.Prev;
                    if (last == null)
                    {
                        first = null;
                    }
                    else
                    {
                        last.Next.Prev = null;
                        last.Next = null;
                    }
                }
                else
                {
                    inst.Prev.Next = inst.Next;
                    inst.Next.Prev = inst.Prev;
                    last.LoopFirst = inst.Next;
                }
                inst.SFXi.Dispose();
            }
            // An effect's first instance forms a one-node ring and puts the effect at the front of
            // the list.
            if (effect.LoopFirst == null)
            {
                inst.Next = inst;
                inst.Prev = inst;

                effect.LoopFirst = inst;
                if (first == null)
                {
                    first = effect;
                    last = effect;
                }
                else
                {
                    effect.Prev = null;
                    effect.Next = first;
                    first.Prev = effect;
                    first = effect;
                }
            }
            else
            {
                // The instance goes just before the old LoopFirst, so after PlaySFX advances past
                // it, LoopFirst returns to the old one.
                inst.Next = effect.LoopFirst;
                inst.Prev = effect.LoopFirst.Prev;

                inst.Next.Prev = inst;
                inst.Prev.Next = inst;
                effect.LoopFirst = inst;
            }
            inst.SFXi = effect.SFX.CreateInstance();
        }

        /// <summary>
        /// Plays LoopFirst and advances the ring by one, so the next call rotates to another
        /// instance. It then moves the effect to the front of the list.
        /// </summary>
        private void PlaySFX(SFXBankEffect effect, float volume, float pan, float pitch)
        {
            SoundEffectInstance si = effect.LoopFirst.SFXi;
            si.Volume = volume * gca.GetVolume(volumeGroup);
            si.Pan = pan;
            si.Pitch = pitch;
            si.Play();
            effect.LastPlay = timeNow;
            effect.LoopFirst = effect.LoopFirst.Next;
            // move up the list
            if (first != effect)
            {
                // change last pointer
                if (last == effect)
                {
                    // When effect is last, its Next is null, so the unlink below also leaves the
                    // new last with a null Next.
                    last = effect.Prev;
                }
                else
                {
                    effect.Next.Prev = effect.Prev;
                }
                effect.Prev.Next = effect.Next;
                effect.Next = first;
                first.Prev = effect;
                effect.Prev = null;
                first = effect;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Play compares against this value, so it is zero before the first Update.
            timeNow = gameTime.TotalGameTime.TotalSeconds;
        }
    }

    class SFXBankEffect
    {
        public SFXBankInstance LoopFirst;
        public SFXBankEffect Prev;
        public SFXBankEffect Next;
        public SoundEffect SFX;
        /// <summary>
        /// double.MinValue plus any ignore period stays below any game time.
        /// </summary>
        public double LastPlay = double.MinValue;
    }

    class SFXBankInstance
    {
        public SFXBankInstance Prev;
        public SFXBankInstance Next;
        public SoundEffectInstance SFXi;
    }
}
