/*
 * Plays one SoundEffect with up to max overlapping instances, held in a fixed array and created
 * only when a slot is first needed.
 */
using Microsoft.Xna.Framework.Audio;

namespace Dalvaria.Audio
{
    class SFXMultiFAF : SFXBase
    {
        private SoundEffectInstance[] instances;
        private SoundEffect sfx;
        private int lastPlayed;

        public SFXMultiFAF(GameComponentAudio audio, int group, SoundEffect sfx, int max) : base(audio, group)
        {
            this.sfx = sfx;
            instances = new SoundEffectInstance[max];
        }

        /// <summary>
        /// Empty, so volume changes in the base class reach only instances started afterwards,
        /// through ActualVolume at play time.
        /// </summary>
        protected override void UpdateVolume()
        {
        }

        /// <summary>
        /// Takes the first empty slot or the first slot not playing. When all are playing, it
        /// restarts the slot after the last one played: with max 3 and lastPlayed 2, slot 0 is cut
        /// off.
        /// </summary>
        public void Play(float volume, float pan, float pitch)
        {
            for (int i = 0; i < instances.Length; i++)
            {
                if (instances[i] == null)
                {
                    instances[i] = sfx.CreateInstance();
                    PlayInstance(i, volume, pan, pitch);
                    return;
                }
                if (instances[i].State != SoundState.Playing)
                {
                    PlayInstance(i, volume, pan, pitch);
                    return;
                }
            }
            PlayInstance((lastPlayed + 1) % instances.Length, volume, pan, pitch);
        }

        private void PlayInstance(int i, float volume, float pan, float pitch)
        {
            instances[i].Volume = ActualVolume * volume;
            instances[i].Pan = pan;
            instances[i].Pitch = pitch;
            // Stopping first makes a reused instance start again from the beginning.
            instances[i].Stop();
            instances[i].Play();
            lastPlayed = i;
        }

        public override void Dispose()
        {
            // Slots that were never filled stay null and are skipped.
            for (int i = 0; i < instances.Length; i++)
            {
                if (instances[i] != null)
                    instances[i].Dispose();
            }
            base.Dispose();
        }
    }
}
