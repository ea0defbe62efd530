/*
 * Plays the game's music and menu sound effects and keeps their two volume groups in step with the
 * shared global settings. The constructor stores the settings source. Initialize assigns the music
 * player to the music group and registers for settings events. Load must run before any Play
 * method or SFX field is used, since it fills the songs and effect instances. On each settings
 * Update event the stored volumes are first pulled back into range and then pushed to the mixer,
 * and Dispose unregisters the watcher.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Dalvaria.Audio;


namespace BefuddledBears.Common
{
    public class GCBBAudio : GameComponentAudio, IGlobalSettingsWatcher
    {
        public const int MusicGroup = 0;
        public const int SFXGroup = 1;

        /// <summary>
        /// Settings store each volume as a whole step from 0 to 20, and SynchSettings divides by
        /// MaxSettingsVolume, so 20 is full volume.
        /// </summary>
        const int MinSettingsVolume = 0;
        const int MaxSettingsVolume = 20;


        private System.Random random;

        private DataSettingsManager data;
        private GCGlobalSettings globalSettings;

        private Song titleSong;
        private Song[] puzzleSongs;

        public SFXSimple SFXCancel;
        public SFXSimple SFXChoose;
        public SFXSimple SFXCursor;
        public SFXSimple SFXUnlock;

        /// <summary>
        /// The 2 passed to the base matches the two group indices declared here, MusicGroup 0 and
        /// SFXGroup 1.
        /// </summary>
        public GCBBAudio(Game game, DataSettingsManager data, GCGlobalSettings gm) : base(game, 2)
        {
            this.data = data;
            this.globalSettings = gm;
            this.random = new System.Random();
        }

        public override void Initialize()
        {
            base.Initialize();

            this.MusicPlayer.VolumeGroup = MusicGroup;
            this.globalSettings.EventWatchers.Add(this);
        }

        public void Load(ContentManager globalContent)
        {
            this.titleSong = globalContent.Load<Song>("Music\\LLS - Wasted");
            this.puzzleSongs = new Song[] {
                globalContent.Load<Song>("Music\\LLS - Calco Caelum"),
                globalContent.Load<Song>("Music\\LLS - GeoPRISM"),
                globalContent.Load<Song>("Music\\LLS - Pekoe")};

            // Each effect gets one instance created up front and tagged with SFXGroup, so the SFX
            // volume setting scales it.
            this.SFXCancel = new SFXSimple(this, SFXGroup) { SoundEffectInstance = globalContent.Load<SoundEffect>("Audio\\menu_cancel").CreateInstance() };
            this.SFXChoose = new SFXSimple(this, SFXGroup) { SoundEffectInstance = globalContent.Load<SoundEffect>("Audio\\menu_choose").CreateInstance() };
            this.SFXCursor = new SFXSimple(this, SFXGroup) { SoundEffectInstance = globalContent.Load<SoundEffect>("Audio\\menu_cursor").CreateInstance() };
            this.SFXUnlock = new SFXSimple(this, SFXGroup) { SoundEffectInstance = globalContent.Load<SoundEffect>("Audio\\unlock").CreateInstance() };
        }

        #region Disposal
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removes this watcher from the shared settings list so no further events reach a
            // disposed component.
            this.globalSettings.EventWatchers.Remove(this);
        }
        #endregion

        public void HandleGlobalSettingsEvent(GlobalSettingsEvent type)
        {
            switch (type)
            {
                case GlobalSettingsEvent.Update:
                    this.HandleSettingsUpdated();
                    break;
            }
        }
        
        private void HandleSettingsUpdated()
        {
            if (this.globalSettings.HasSettings)
            {
                // Validation runs first because it rewrites bad values in the shared settings
                // object; otherwise SynchSettings could pass a level outside 0 to 1.
                this.ValidateSettings();
                this.SynchSettings();
            }
        }

        public void ValidateSettings()
        {
            if (this.globalSettings.HasSettings)
            {
                BefuddledBearsSettings.SettingsGlobal settings = this.globalSettings.Settings;
                // An out-of-range volume, such as 25 or -1, is replaced with the default and
                // written back into the settings rather than clamped to the nearest bound.
                if (settings.MusicVolume < MinSettingsVolume || settings.MusicVolume > MaxSettingsVolume) { settings.MusicVolume = this.data.DefaultSettingsGlobal.MusicVolume; }
                if (settings.SFXVolume < MinSettingsVolume || settings.SFXVolume > MaxSettingsVolume) { settings.SFXVolume = this.data.DefaultSettingsGlobal.SFXVolume; }
            }
        }

        public void SynchSettings()
        {
            if (this.globalSettings.HasSettings)
            {
                BefuddledBearsSettings.SettingsGlobal settings = this.globalSettings.Settings;
                // Maps the 0 to 20 step onto 0 to 1, so a MusicVolume of 15 becomes 15 / 20 =
                // 0.75; the float cast avoids integer division, which would give 0.
                this.SetVolume(MusicGroup, ((float)settings.MusicVolume) / MaxSettingsVolume);
                this.SetVolume(SFXGroup, ((float)settings.SFXVolume) / MaxSettingsVolume);
            }
        }

        public void PlayMusicTitle()
        {
            this.MusicPlayer.PlayAfterFade(this.titleSong, 1f);
        }

        public void PlayMusicPuzzle()
        {
            // random.Next(3) returns 0, 1 or 2, so each puzzle song is equally likely and the same
            // song can play twice in a row.
            this.MusicPlayer.PlayAfterFade(this.puzzleSongs[random.Next(this.puzzleSongs.Length)], 1f);
        }
    }
}
