/*
 * Tests the options screen from the title: the volume sliders, the two reset buttons with their
 * confirmation dialog, and the scrolling credits. Helpers open the screen, find cursor handles of
 * internal types by matching their type name and member values through reflection, and read the
 * game's XML save files straight from the harness's save folder to check what was written. The
 * volume test runs two harnesses on one folder, so the second start has to read what the first one
 * saved.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using BefuddledBears.Common;
using BefuddledBears.HighScores;
using BefuddledBears.Title;
using BefuddledBearsSettings;
using Dalvaria.Cursor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class OptionsTests
    {
        internal static void WaitForScene(GameHarness game, string name, double seconds = 20)
        {
            // Matches on the type's name rather than the type, then steps forty more times so the
            // new scene settles before any input is sent.
            game.StepUntil(() => game.Scene != null && game.Scene.GetType().Name == name, seconds);
            game.Step(40);
        }

        // A field or property of an object of an internal type, by name.
        internal static object Get(object o, string name)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = o.GetType().GetField(name, any);
            // A field wins over a property of the same name; when neither exists, GetProperty
            // returns null and the call throws a NullReferenceException, which fails the test.
            return f != null ? f.GetValue(o) : o.GetType().GetProperty(name, any).GetValue(o);
        }

        // A handle of an internal type, by its type name and the values of its members, written as text.
        internal static bool Handle(ICursorInteractive h, string type, params string[] values)
        {
            if (h.GetType().Name != type)
                return false;
            // The values alternate a member name and its expected text, as "Type", "NudgeRight";
            // every pair must match by ToString, and passing no pairs matches any handle of that
            // type.
            for (int i = 0; i < values.Length; i += 2)
                if (Get(h, values[i]).ToString() != values[i + 1])
                    return false;
            return true;
        }

        static GCBBAudio Audio(GameHarness game) { return game.Field<GCBBAudio>(game.Game, "audioManager"); }

        static T ReadSave<T>(GameHarness game, string file)
        {
            // Saves sit in a BefuddledBears subfolder of the harness's save directory with a
            // .bbsave extension, and each is deserialized as XML of the requested settings type.
            using (Stream s = File.OpenRead(Path.Combine(game.SaveDirectory, "BefuddledBears", file + ".bbsave")))
                return (T)new XmlSerializer(typeof(T)).Deserialize(s);
        }

        static void OpenOptions(GameHarness game)
        {
            game.WaitFor<SceneTitle>(30);
            game.PointAt(h => StartTests.TitleButton(h, "Options"));
            game.Tap(Buttons.A);
            WaitForScene(game, "SceneOptions");
        }

        // Points at a button, presses A, then says yes in the dialog it opens.
        static void ResetAndConfirm(GameHarness game, string button)
        {
            game.PointAt(h => Handle(h, "CHandleOptionButton", "Type", button));
            game.Tap(Buttons.A);
            // The dialog's yes handle is picked out by its Affirmative flag.
            game.PointAt(h => h is CursorHandleDialog d && d.Affirmative);
            // Reaches the dialog's background window through three private members in turn, then
            // compares border tilers 0 and 4.
            var edges = (Dalvaria.Sprites.TextureTiler[])Get(Get(Get(game.Scene, "dialog"), "background"), "borderTilers");
            Assert.Equal(edges[4].Dimensions, edges[0].Dimensions); // the window's top edge spans it as its bottom edge does
            game.Tap(Buttons.A);
        }

        [Fact]
        public void VolumeSlidersChangeTheVolumeAtOnceAndAreKeptAcrossARestart()
        {
            string folder;
            using (GameHarness game = new GameHarness())
            {
                folder = game.SaveDirectory;
                OpenOptions(game);
                // The two sliders are told apart by height: the music slider lies above y 250 and
                // the effects slider below it.
                game.PointAt(h => Handle(h, "CHandleSpriteSlider", "Type", "NudgeRight") && h.CursorRect.Y < 250);
                for (int i = 0; i < 3; i++)
                    game.Tap(Buttons.A);
                game.PointAt(h => Handle(h, "CHandleSpriteSlider", "Type", "NudgeLeft") && h.CursorRect.Y > 250);
                game.Tap(Buttons.A);
                // Volumes are counted in twentieths: from the default 10, three nudges right give
                // 13, read back as 0.65, and one nudge left gives 9, read back as 0.45.
                Assert.Equal(13 / 20f, Audio(game).GetVolume(GCBBAudio.MusicGroup), 3);
                Assert.Equal(9 / 20f, Audio(game).GetVolume(GCBBAudio.SFXGroup), 3);

                // Once B has led back to the title, the global save file must already hold the new
                // music level.
                game.Tap(Buttons.B);
                game.WaitFor<SceneTitle>();
                Assert.Equal(13, ReadSave<SettingsGlobal>(game, "BefuddledBearsGlobal").MusicVolume);
            }
            // A new harness is given the first one's folder, so matching volumes show that the
            // saved file was read back at startup.
            using (GameHarness game = new GameHarness(1, folder))
            {
                game.WaitFor<SceneTitle>(30);
                Assert.Equal(13 / 20f, Audio(game).GetVolume(GCBBAudio.MusicGroup), 3);
                Assert.Equal(9 / 20f, Audio(game).GetVolume(GCBBAudio.SFXGroup), 3);
            }
        }

        [Fact]
        public void PlayerResetAfterItsDialogResetsAndSavesThatPlayersProfile()
        {
            using (GameHarness game = new GameHarness())
            {
                // Signing in before the options open gives player one a profile that the reset can
                // act on.
                LocalProfiles.SignIn(PlayerIndex.One, "Player1", false);
                OpenOptions(game);
                Assert.True(game.Players.HasSettings(PlayerIndex.One));
                // Bear 9 is added so that the reset has something to remove.
                game.Players.GetSettings(PlayerIndex.One).UnlockedChars.Add(9); // a bear won

                ResetAndConfirm(game, "PlayerData");
                game.Step(10);
                Assert.DoesNotContain(9, game.Players.GetSettings(PlayerIndex.One).UnlockedChars);
                // The saved profile holds exactly the four default bears, 0 to 3.
                Assert.Equal(new[] { 0, 1, 2, 3 }, ReadSave<SettingsProfile>(game, "Save-Player1").UnlockedChars);
            }
        }

        [Fact]
        public void GlobalResetEmptiesTheHighScoresAndRestoresTheDefaultVolumes()
        {
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                DateTime date = DateTime.Now;
                // A 500-point score is inserted directly through a HighScoreReader so that the
                // global reset has a score to clear.
                new HighScoreReader(game.Global, game.Field<DataSettingsManager>(game.Game, "dataManager"), 0).Insert("Player1", 500, 0, 1, 2, 3, ref date);
                // Music is moved off its default of 10 so that the reset's effect can be seen.
                game.Global.Settings.MusicVolume = 3;
                OpenOptions(game);

                ResetAndConfirm(game, "GlobalData");
                game.Step(10);
                Assert.Empty(game.Global.Settings.Scores);
                Assert.Equal(10, game.Global.Settings.MusicVolume);
                // The audio group follows at once: 10 of 20 gives 0.5.
                Assert.Equal(0.5f, Audio(game).GetVolume(GCBBAudio.MusicGroup), 3);
                SettingsGlobal saved = ReadSave<SettingsGlobal>(game, "BefuddledBearsGlobal");
                Assert.Empty(saved.Scores);
                Assert.Equal(10, saved.MusicVolume);
            }
        }

        [Fact]
        public void CreditsScrollAndABringsBackTheOptions()
        {
            using (GameHarness game = new GameHarness())
            {
                OpenOptions(game);
                game.PointAt(h => Handle(h, "CHandleOptionButton", "Type", "Credits"));
                game.Tap(Buttons.A);
                WaitForScene(game, "SceneCredits");
                // The camera is held as a plain object, and its Position property is read through
                // reflection on every call of the lambda.
                object camera = game.Field<object>(game.Scene, "cameraStrata");
                Func<float> scrolled = () => ((Vector2)camera.GetType().GetProperty("Position").GetValue(camera)).Y;
                float y = scrolled();
                game.Step(30);
                // The assertion expects thirty steps to make one second of play.
                Assert.Equal(y + 25f, scrolled(), 1); // 25 px a second

                // A leaves the credits even while they are still scrolling.
                game.Tap(Buttons.A);
                WaitForScene(game, "SceneOptions");
            }
        }
    }
}
