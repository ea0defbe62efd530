/*
 * Plays the first story act from the title screen to a win. It joins Player1 on story select, then
 * passes through the act's comic and the loadout pages. It sweeps the left stick until the bear's
 * aim marker locks on and pulses the trigger until play ends. Through the results' Next button and
 * every unlock screen it reaches story select again, checking the act mask there and in the
 * profile file saved to disk. Internal game members are read by reflection through Get and Is, and
 * each step waits on the harness for a scene or a state before the next input.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using BefuddledBears.Common;
using BefuddledBears.Puzzle;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Selection;
using BefuddledBears.StorySelect;
using BefuddledBears.Title;
using BefuddledBearsSettings;
using Dalvaria.Cursor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BefuddledBears.Tests
{
    public class StoryTests
    {
        /// <summary>
        /// Lets the reflection helpers below reach internal and private instance members of the
        /// game's types.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A missing property makes GetProperty return null, so the call throws and fails the test
        /// rather than returning null.
        /// </summary>
        static object Get(object owner, string property) { return owner.GetType().GetProperty(property, Any).GetValue(owner); }

        // A cursor handle of the given (internal) type, with the given field or property values.
        static bool Is(ICursorInteractive h, string type, params object[] values)
        {
            // values holds name and value pairs: Is(h, "CursorHandleAct", "Story", 0, "Act", 0)
            // checks Story == 0, then Act == 0, stepping i by 2.
            if (h.GetType().Name != type)
                return false;
            for (int i = 0; i < values.Length; i += 2)
            {
                // Takes the first member of that name and throws if there is none.
                MemberInfo m = h.GetType().GetMember((string)values[i], Any)[0];
                object v = m is FieldInfo f ? f.GetValue(h) : ((PropertyInfo)m).GetValue(h);
                // Equals compares the boxed values, so the given value's type must match the
                // member's exactly: an int 0 never equals a long 0.
                if (!Equals(v, values[i + 1]))
                    return false;
            }
            return true;
        }

        static SettingsProfile ReadProfile(GameHarness game)
        {
            // The profile is read back from the save file itself, so the assertion checks what was
            // written to disk and not the in-memory copy.
            using (FileStream file = File.OpenRead(Path.Combine(game.SaveDirectory, "BefuddledBears", "Save-Player1.bbsave")))
                return (SettingsProfile)new XmlSerializer(typeof(SettingsProfile)).Deserialize(file);
        }

        [Fact]
        public void FirstActPlayedToAWinOpensTheNextActAndSavesTheProfile()
        {
            using (GameHarness game = new GameHarness())
            {
                game.WaitFor<SceneTitle>(30);
                game.PointAt(h => StartTests.TitleButton(h, "Story"));
                game.Tap(Buttons.A);
                SceneStorySelect select = game.WaitFor<SceneStorySelect>();
                game.Tap(Buttons.A); // joins: Player1 signs in, a new profile
                game.StepUntil(() => game.Players.HasSettings(PlayerIndex.One));
                game.Step(10);
                // Before the win the next act of story 0 must still be closed, which gives the
                // final assertions something to prove.
                Assert.False(((UnlockedList)Get(select, "UnlockedList")).IsActUnlocked(0, 1));

                // act 0 (type Act): its comic, then the loadout with the act's bear and its locked items
                game.PointAt(h => Is(h, "CursorHandleAct", "Story", 0, "Act", 0));
                game.Tap(Buttons.A);
                game.StepUntil(() => game.Scene.GetType().Name == "SceneComicSplash");
                game.Step(40);
                game.Tap(Buttons.A);
                SceneCharSelect loadout = game.WaitFor<SceneCharSelect>();
                // The first player's loadout arrives preset with the act's bear 0 and items 1, 2
                // and 3.
                ChoicesPlayer choices = game.Field<ChoicesCollection>(loadout, "Choices").PlayerChoices[0];
                Assert.Equal(0, choices.CharacterID);
                Assert.Equal(new[] { 1, 2, 3 }, choices.Items);

                // Stage, Character, Items pages, then the arrow to the stage
                game.Tap(Buttons.RightShoulder); game.Step(30);
                game.Tap(Buttons.RightShoulder); game.Step(30);
                // Left false picks the forward arrow, the one that leads on to the stage.
                game.PointAt(h => Is(h, "CHandleSpritesetTransition", "Left", false));
                game.Tap(Buttons.A);
                ScenePuzzle puzzle = game.WaitFor<ScenePuzzle>();
                // Inputs sent before the puzzle reaches Play would be lost, so the test waits for
                // that state.
                game.StepUntil(() => Get(puzzle, "State").ToString() == "Play", 30);

                // sweep the aim (left stick) until the marker rests on a target, then fire (trigger, on release)
                PlayerBody bear = game.Field<PlayerBody[]>(Get(puzzle, "Stage"), "PlayerBodies")[0];
                // angle grows by 0.05 radians each step while no marker is set, and it freezes
                // once one is.
                double angle = 0;
                int frame = 0;
                game.StepUntil(() =>
                {
                    bool onTarget = bear.MarkerAiming != null;
                    angle += onTarget ? 0 : 0.05;
                    VirtualPads.SetStick(0, Buttons.LeftStick, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)));
                    // Because of the short-circuit, frame only counts on target, so the trigger
                    // goes 1, 0, 1, 0 and each release can fire.
                    VirtualPads.SetTrigger(0, Buttons.RightTrigger, onTarget && frame++ % 2 == 0 ? 1 : 0);
                    // The sweep stops once the state leaves Play, or after at most 240 steps.
                    return Get(puzzle, "State").ToString() != "Play";
                }, 240);
                object records = Get(puzzle, "RecordsKeeper");
                Assert.True(game.Field<bool>(records, "IsWin"));
                // 300 is the least score that counts here as a win.
                Assert.True((float)Get(records, "Score") >= 300);

                // results, Next, the unlock screens, then story select with act 1 open and the profile saved
                game.Step(120);
                game.PointAt(h => Is(h, "CHandleResultsButton", "Button", 1));
                game.Tap(Buttons.A);
                game.StepUntil(() => game.Scene.GetType().Name == "SceneUnlocked");
                // The number of unlock screens is not fixed, so the test keeps tapping until none
                // is showing; 40 steps let each screen settle, and 2 more let the scene change
                // before the check.
                while (game.Scene.GetType().Name == "SceneUnlocked")
                {
                    game.Step(40);
                    game.Tap(Buttons.A);
                    game.Step(2);
                }
                UnlockedList acts = (UnlockedList)Get(game.WaitFor<SceneStorySelect>(), "UnlockedList"); // the story player stays joined
                Assert.True(acts.IsActUnlocked(0, 1));
                Assert.False(acts.IsActUnlocked(0, 2));
                // 3 is the 1 and 2 bits set together; UnlockTests reads the 2 bit as the act that
                // opens next.
                Assert.Equal(3, ReadProfile(game).UnlockedActs[0]);
            }
        }
    }
}
