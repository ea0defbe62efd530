/*
 * Loads and saves the game-wide settings file from the game loop and tells registered watchers
 * what happened. Callers only raise flags through BeginLoading and SaveSettings. Update later
 * drives the SaveFile, and it starts a load or save only while the file is idle and the guide is
 * closed. At the end of each frame, Update reads the SaveFile's note bits, clears them, and passes
 * each set bit to every watcher in EventWatchers as a GlobalSettingsEvent. When no file exists,
 * the SaveFile gets its defaults from this component through CreateDefaultFile.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dalvaria.Savefiles;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace BefuddledBears.Common
{
    public class GCGlobalSettings : GameComponent, IDefaultFileCreator<SettingsGlobal>
    {
        private SaveFile<SettingsGlobal> SaveFile;
        /// <summary>
        /// These flags hold pending requests. Repeated calls before Update runs merge into one load
        /// or one save.
        /// </summary>
        private bool needsLoad;
        private bool needsSave;

        /// <summary>
        /// Update calls these watchers directly, in list order, once for each event.
        /// </summary>
        public List<IGlobalSettingsWatcher> EventWatchers;

        private DataSettingsManager dataManager;

        public GCGlobalSettings(Game game, DataSettingsManager data)
            : base(game)
        {
            needsLoad = false;
            needsSave = false;

            dataManager = data;

            EventWatchers = new List<IGlobalSettingsWatcher>();

            SaveFile = new SaveFile<SettingsGlobal>("BefuddledBears");
            SaveFile.DefaultSettingsCreator = this;
            SaveFile.FileName = "BefuddledBearsGlobal";
        }

        private void Fire(GlobalSettingsEvent type)
        {
            foreach (IGlobalSettingsWatcher watcher in EventWatchers)
            {
                watcher.HandleGlobalSettingsEvent(type);
            }
        }

        #region IDefaultFileCreator<SettingsGlobal> Members

        /// <summary>
        /// Builds a fresh settings object with an empty score list. Only the music and effects
        /// volumes are copied from the data defaults; every other field keeps its constructor
        /// value.
        /// </summary>
        public SettingsGlobal CreateDefaultFile()
        {
            SettingsGlobal newSettings = new SettingsGlobal();
            SettingsGlobal defaultSettings = dataManager.DefaultSettingsGlobal;

            newSettings.Scores = new List<SettingsPlayerScores>();

            newSettings.MusicVolume = defaultSettings.MusicVolume;
            newSettings.SFXVolume = defaultSettings.SFXVolume;
            return newSettings;
        }

        #endregion

        public void BeginLoading()
        {
            needsLoad = true;
        }

        public bool HasSettings
        {
            get
            {
                return SaveFile.HasSettings;
            }
            
        }

        public SettingsGlobal Settings
        {
            get
            {
                return SaveFile.Settings;
            }
        }

        public void SaveSettings()
        {
            needsSave = true;
        }

        public void ResetSettings()
        {
            SaveFile.UseDefaultSettings();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);


            // While the guide overlay is showing, no file work is advanced or started, and pending
            // flags wait until it closes.
            if (!Guide.IsVisible)
            {
                if (SaveFile.IsWorking())
                {
                    SaveFile.Work();
                }

                // IsWorking is checked again after Work, so a new request can start in the same
                // frame the previous operation finishes. A load takes precedence over a save, and
                // a save that is still pending waits until the load is done.
                if (!SaveFile.IsWorking())
                {
                    if (needsLoad)
                    {
                        SaveFile.LoadSettings();
                        needsLoad = false;
                    }
                    else if (needsSave)
                    {
                        SaveFile.SaveSettings();
                        needsSave = false;
                    }
                }
            }
                      

            if (SaveFile.Notes != SaveFileNotes.Blank)
            {
                // The notes are copied and cleared before any event fires, so each note is
                // reported only once.
                SaveFileNotes notes = SaveFile.Notes;
                SaveFile.Notes = SaveFileNotes.Blank;

                // Several bits can be set at once. For example, notes holding both SaveSuccess and
                // Updated fire Save and then Update, in this fixed order.
                if (TestNote(notes, SaveFileNotes.SaveSuccess))
                {
                    Fire(GlobalSettingsEvent.Save);
                }
                if (TestNote(notes, SaveFileNotes.SavingDisabled))
                {
                    Fire(GlobalSettingsEvent.DisableSaving);
                }
                if (TestNote(notes, SaveFileNotes.SwitchedToDefault))
                {
                    Fire(GlobalSettingsEvent.UsingDefault);
                }
                if (TestNote(notes, SaveFileNotes.Updated))
                {
                    Fire(GlobalSettingsEvent.Update);
                }
            }
        }

        private bool TestNote(SaveFileNotes notes, SaveFileNotes test)
        {
            // True only when every bit of test is present in notes.
            return (notes & test) == test;
        }
    }
}
