using System;
using System.IO;
using Dalvaria.Savefiles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Tests.Dalvaria
{
    public class TestProfile
    {
        public int Level;
        public string Name;
    }

    // SaveFile through the Storage replacement: loads and saves complete within the call.
    public class SaveFileTests : IDisposable, IDefaultFileCreator<TestProfile>
    {
        /// <summary>
        /// A GUID-named folder keeps one test's files from being seen by another.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "bb-save-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This is where the test expects SaveFile to write: a container folder named after the
        /// game, then FileName with ".bbsave" appended.
        /// </summary>
        private string FilePath { get { return Path.Combine(root, "BefuddledBears", "Save-Tester.bbsave"); } }

        /// <summary>
        /// RootDirectory is static. xUnit builds a new instance for each test, so every test points
        /// storage at its own folder here.
        /// </summary>
        public SaveFileTests() { StorageDevice.RootDirectory = root; }

        public void Dispose()
        {
            StorageDevice.RootDirectory = null;
            StorageDevice.SimulateDisconnected = false;
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        public TestProfile CreateDefaultFile() { return new TestProfile { Level = 1, Name = "default" }; }

        private SaveFile<TestProfile> Load()
        {
            var file = new SaveFile<TestProfile>("BefuddledBears", PlayerIndex.Two) { FileName = "Save-Tester", DefaultSettingsCreator = this };
            // Notes is cleared before loading so the asserts below see only the flags raised by
            // this load.
            file.Notes = 0;
            file.LoadSettings();
            Assert.False(file.IsWorking());
            Assert.True(file.HasSettings);
            return file;
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            var file = Load();
            file.Settings.Level = 7;
            file.Settings.Name = "seven";
            file.Notes = 0;
            file.SaveSettings();
            Assert.Equal(SaveFileNotes.SaveSuccess, file.Notes);
            Assert.True(File.Exists(FilePath));

            var again = Load();
            // A reload of a file that exists and parses is expected to report Updated alone,
            // without SwitchedToDefault.
            Assert.Equal(SaveFileNotes.Updated, again.Notes);
            Assert.Equal(7, again.Settings.Level);
            Assert.Equal("seven", again.Settings.Name);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<TestProfile><Level>not a number")]
        public void MissingOrCorruptFileGivesDefaults(string content)
        {
            if (content != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, content);
            }
            var file = Load();
            // In the null case nothing is written, so the file is missing. Both a missing file and
            // unparsable XML are expected to give SwitchedToDefault plus Updated, while saving
            // stays enabled.
            Assert.Equal(SaveFileNotes.SwitchedToDefault | SaveFileNotes.Updated, file.Notes);
            Assert.Equal(1, file.Settings.Level);
            Assert.False(file.SavingDisabled);
        }

        [Fact]
        public void DisconnectedDeviceDisablesSavingAndGivesDefaults()
        {
            StorageDevice.SimulateDisconnected = true;
            var file = Load();
            Assert.True(file.SavingDisabled);
            // A disconnected device is expected to give defaults and disable saving, with all
            // three flags raised together.
            Assert.Equal(SaveFileNotes.SavingDisabled | SaveFileNotes.SwitchedToDefault | SaveFileNotes.Updated, file.Notes);
            Assert.Equal("default", file.Settings.Name);

            StorageDevice.SimulateDisconnected = false;
            file.SaveSettings();
            // Reconnecting the device does not re-enable saving, so the save writes no file.
            Assert.False(File.Exists(FilePath));
        }

        [Fact]
        public void WriteFailureDisablesSaving()
        {
            var file = Load();
            Directory.CreateDirectory(root);
            // A plain file sits where the container folder should go. Directory.CreateDirectory in
            // OpenFile then throws IOException, so the save's write fails.
            File.WriteAllText(Path.Combine(root, "BefuddledBears"), "a file where the container folder goes");
            file.Notes = 0;
            file.SaveSettings();
            Assert.True(file.SavingDisabled);
            // Only SavingDisabled is expected, not SaveSuccess, because Notes was cleared just
            // before the failed save.
            Assert.Equal(SaveFileNotes.SavingDisabled, file.Notes);
        }
    }
}
