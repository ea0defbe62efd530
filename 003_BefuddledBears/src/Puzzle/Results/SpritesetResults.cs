/*
 * Applies the results of a finished stage to player profiles and builds the results screen.
 * Unlocks.Process collects profiles for qualifying players and classifies the stage. It then adds
 * to the lifetime counters, marks story acts, grants each unlock whose stage-wide and per-player
 * conditions both hold, records the grants in NewUnlocks and saves the profiles. SpritesetResults
 * creates its bear, page-icon and button sprites up front. LoadContent must then build the pages
 * and assign sheets and frames, Position places everything around two window frames, and
 * MatchRecords hands records to the pages before Draw shows the selected page.
 */
using System;
using System.Collections.Generic;

using Dalvaria.Cursor;
using Dalvaria.Sprites;

using BefuddledBears.Common;
using BefuddledBears.Puzzle.Players;

using BefuddledBearsSettings;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Puzzle.Results
{
    /// <summary>
    /// Every private helper reads the stage fields and the profiles array that Process fills first,
    /// so these helpers only give meaningful results inside Process.
    /// </summary>
    internal class Unlocks
    {
        private ScenePuzzle scene;

        /// <summary>
        /// StageType is 0 for story, 1 for a preset challenge and -1 otherwise. StageID1 is the
        /// story data index or the challenge's driver option item. StageID2 is the act index, or 0
        /// for challenges.
        /// </summary>
        private int StageType;
        private int StageID1;
        private int StageID2;

        /// <summary>
        /// Holds one entry per unlock granted, with the player and the index into UnlockSettings;
        /// nothing here clears it, so a second Process call appends to it.
        /// </summary>
        public readonly List<NewUnlock> NewUnlocks;

        /// <summary>
        /// Indexed by player slot; an entry is null where GetProfile found no settings.
        /// </summary>
        private SettingsProfile[] profiles;

        public Unlocks(ScenePuzzle scene)
        {
            this.scene = scene;
            NewUnlocks = new List<NewUnlock>();
        }

        /// <summary>
        /// Counters and story acts are applied before any unlock is checked, so lifetime-counter
        /// and AllBonuses conditions already include this stage's progress.
        /// </summary>
        public void Process()
        {
            // Find active players
            bool[] activePlayers = new bool[scene.PlayerManager.MaxPlayers];
            profiles = new SettingsProfile[activePlayers.Length];
            for (int i = 0; i < activePlayers.Length; i++)
            {
                profiles[i] = GetProfile(i);
                // A player counts only when active, signed in and holding a profile, so every
                // later step can index profiles[i] for active players without a null check.
                activePlayers[i] = scene.PlayerManager.IsPlayerActive((PlayerIndex)i)
                                   && scene.PlayerManager.IsPlayerSignedIn((PlayerIndex)i)
                                   && (profiles[i] != null);
            }

            // Setup for rest of operations
            FindStageType();

            // Do counters
            ApplyCounters(activePlayers);

            // Do story act
            ApplyStoryAct(activePlayers);

            // Find all possible unlocks
            for (int i = 0; i < scene.DataManager.UnlockSettings.Length; i++)
            {
                SettingsUnlock set = scene.DataManager.UnlockSettings[i];

                // Don't check for specific players if the unlock isn't even available
                if(ConditionMet(set))
                {
                    for (int pidx = 0; pidx < activePlayers.Length; pidx++)
                    {
                        // IsNotUnlocked stops an unlock from being granted or reported twice for
                        // the same player; an unrecognised OpenType returns false there, so it is
                        // never granted.
                        if (activePlayers[pidx] && IsNotUnlocked(set, pidx) && ConditionMet(set, pidx))
                        {
                            // Save unlock
                            DoUnlock(set, pidx);

                            // But make a note for significance
                            NewUnlocks.Add(new NewUnlock
                                {
                                    Player = (PlayerIndex)pidx,
                                    ID = i,
                                });
                        }
                    }
                }
            }

            // Save profiles
            for (int pidx = 0; pidx < activePlayers.Length; pidx++)
            {
                // Only qualifying players are saved, and these are the only profiles the steps
                // above change.
                if (activePlayers[pidx])
                {
                    scene.PlayerManager.SaveSettings((PlayerIndex)pidx);
                }
            }
        }

        /// <summary>
        /// For story stages with act index up to 5, sets bit (act + 1) in that story's act mask;
        /// for example, act 2 sets bit 3, value 8. Challenge stages and later acts leave the mask
        /// untouched.
        /// </summary>
        private void ApplyStoryAct(bool[] activePlayers)
        {
            if (StageType == 0 && StageID2 <= 5) // We care about story on acts 1-5 only
            {
                for (int i = 0; i < activePlayers.Length; i++)
                {
                    if (activePlayers[i])
                    {
                        profiles[i].UnlockedActs[StageID1] |= 1 << (StageID2 + 1);
                    }
                }
            }
        }

        private void ApplyCounters(bool[] activePlayers)
        {
            // Counted first so that counter 3 rises for each participant only when more than one
            // qualifying player took part.
            int numActivePlayers = 0;
            for (int i = 0; i < activePlayers.Length; i++)
            {
                if (activePlayers[i])
                {
                    numActivePlayers++;
                }
            }

            for (int i = 0; i < activePlayers.Length; i++)
            {
                if (activePlayers[i])
                {
                    // 0: All stages played
                    profiles[i].Counters[0]++;

                    // 1: Gender Swap only story land acts
                    if (StageType == 0 && StageID2 >= 7)
                    {
                        profiles[i].Counters[1]++;
                    }

                    // 2: Challenge land only challenges
                    if (StageType == 1)
                    {
                        profiles[i].Counters[2]++;
                    }

                    // 3: Any multiplayer only
                    if (numActivePlayers > 1)
                    {
                        profiles[i].Counters[3]++;
                    }

                    // 4: All balls destroyed
                    profiles[i].Counters[4] += scene.RecordsKeeper.Players[i].BallsDestroyed;

                    // 5: All powerups gained
                    profiles[i].Counters[5] += scene.RecordsKeeper.Players[i].PowerupsGained;

                    // 6: All score accrued
                    profiles[i].Counters[6] += (int)scene.RecordsKeeper.Players[i].Score;

                    // 7: All items used
                    profiles[i].Counters[7] += scene.RecordsKeeper.Players[i].ItemsUsed;
                }
            }
        }

        /// <summary>
        /// Returns null unless the slot is active and has stored settings; Process treats null as a
        /// player who does not take part.
        /// </summary>
        private SettingsProfile GetProfile(int i)
        {
            PlayerIndex pindex = (PlayerIndex)i;
            if (scene.PlayerManager.IsPlayerActive(pindex) && scene.PlayerManager.HasSettings(pindex))
            {
                return scene.PlayerManager.GetSettings(pindex);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// OpenID[0] names the character, item, key or story. For Story, OpenID[1] is a bit in that
        /// story's act mask, so OpenID {3, 8} tests bit 8 of UnlockedActs[3].
        /// </summary>
        private bool IsNotUnlocked(SettingsUnlock set, int pindex)
        {
            switch (set.OpenType)
            {
                case SettingsUnlockItem.Character:
                    return !profiles[pindex].UnlockedChars.Contains(set.OpenID[0]);
                case SettingsUnlockItem.Item:
                    return !profiles[pindex].UnlockedItems.Contains(set.OpenID[0]);
                case SettingsUnlockItem.Story:
                    return (profiles[pindex].UnlockedActs[set.OpenID[0]] & (1 << set.OpenID[1])) == 0;
                case SettingsUnlockItem.ChallengeKey:
                    return !profiles[pindex].UnlockedChallengeKeys.Contains(set.OpenID[0]);
            }

            // Wrong usage
            return false;
        }

        /// <summary>
        /// Mirrors IsNotUnlocked case by case; an OpenType outside these four changes nothing.
        /// </summary>
        private void DoUnlock(SettingsUnlock set, int pindex)
        {
            switch (set.OpenType)
            {
                case SettingsUnlockItem.Character:
                    profiles[pindex].UnlockedChars.Add(set.OpenID[0]);
                    break;
                case SettingsUnlockItem.Item:
                    profiles[pindex].UnlockedItems.Add(set.OpenID[0]);
                    break;
                case SettingsUnlockItem.Story:
                    profiles[pindex].UnlockedActs[set.OpenID[0]] |= (1 << set.OpenID[1]);
                    break;
                case SettingsUnlockItem.ChallengeKey:
                    profiles[pindex].UnlockedChallengeKeys.Add(set.OpenID[0]);
                    break;
            }
        }

        /// <summary>
        /// Checks the parts of a condition that do not depend on the player. For stage-bound types,
        /// ConditionData[0..2] identify the stage and ConditionData[3] holds a threshold.
        /// MaxTargetCount and the two time conditions test their threshold here. Score, ItemUse and
        /// TargetDestroys only test the stage here and leave the threshold to the per-player
        /// overload.
        /// </summary>
        private bool ConditionMet(SettingsUnlock set)
        {
            switch (set.ConditionType)
            {
                case SettingsUnlockCondition.Complete:
                case SettingsUnlockCondition.Score:
                case SettingsUnlockCondition.ItemUse:
                case SettingsUnlockCondition.TargetDestroys:
                    return IsStage(set.ConditionData);

                case SettingsUnlockCondition.MaxTargetCount:
                    return IsStage(set.ConditionData)
                        && scene.RecordsKeeper.MaxBallCount <= set.ConditionData[3];

                case SettingsUnlockCondition.LongTime:
                    // TotalSeconds is fractional, so 59.5 seconds does not reach a LongTime
                    // threshold of 60.
                    return IsStage(set.ConditionData)
                        && scene.RecordsKeeper.PlayTime.TotalSeconds >= set.ConditionData[3];

                case SettingsUnlockCondition.ShortTime:
                    return IsStage(set.ConditionData)
                        && scene.RecordsKeeper.PlayTime.TotalSeconds <= set.ConditionData[3];

                default:
                    return true;
            }
        }

        /// <summary>
        /// Checks the per-player part of a condition. Counter and lifetime types compare the
        /// matching counter slot from ApplyCounters against ConditionData[0]. Types not listed
        /// return true, so a stage-only condition such as Complete passes once the stage-wide check
        /// has passed.
        /// </summary>
        private bool ConditionMet(SettingsUnlock set, int pindex)
        {
            switch (set.ConditionType)
            {
                // Full unlock conditions
                case SettingsUnlockCondition.AllBonuses: // Needs to be done on each character
                    // Every story index listed must have all four bonus bits set in its act mask.
                    // A mask of 0x780 passes, while 0x380 fails, and an empty list passes.
                    for (int i = 0; i < set.ConditionData.Length; i++)
                    {
                        if ((profiles[pindex].UnlockedActs[set.ConditionData[i]] & AllBonusMask) != AllBonusMask)
                        {
                            return false;
                        }
                    }
                    return true;

                case SettingsUnlockCondition.CounterBonus:
                    return profiles[pindex].Counters[1] >= set.ConditionData[0];

                case SettingsUnlockCondition.CounterChallenge:
                    return profiles[pindex].Counters[2] >= set.ConditionData[0];

                case SettingsUnlockCondition.CounterGames:
                    return profiles[pindex].Counters[0] >= set.ConditionData[0];

                case SettingsUnlockCondition.CounterMultiplayer:
                    return profiles[pindex].Counters[3] >= set.ConditionData[0];

                case SettingsUnlockCondition.ItemUse:
                    // Passes when the player used at most ConditionData[3] items, so a threshold
                    // of 0 means no items were used.
                    return scene.RecordsKeeper.Players[pindex].ItemsUsed <= set.ConditionData[3];

                case SettingsUnlockCondition.Keys:
                    // The player must hold every listed challenge key; an empty list passes.
                    for (int i = 0; i < set.ConditionData.Length; i++)
                    {
                        if (!profiles[pindex].UnlockedChallengeKeys.Contains(set.ConditionData[i]))
                        {
                            return false;
                        }
                    }
                    return true;

                case SettingsUnlockCondition.LifetimeDestroys:
                    return profiles[pindex].Counters[4] >= set.ConditionData[0];

                case SettingsUnlockCondition.LifetimeItemUses:
                    return profiles[pindex].Counters[7] >= set.ConditionData[0];

                case SettingsUnlockCondition.LifetimePowerups:
                    return profiles[pindex].Counters[5] >= set.ConditionData[0];

                case SettingsUnlockCondition.LifetimeScore:
                    return profiles[pindex].Counters[6] >= set.ConditionData[0];
                
                // Appear/conditional actions
                case SettingsUnlockCondition.Score:
                    return scene.RecordsKeeper.Players[pindex].Score >= set.ConditionData[3];

                case SettingsUnlockCondition.TargetDestroys:
                    return scene.RecordsKeeper.Players[pindex].BallsDestroyed >= set.ConditionData[3];

                default:
                    return true;
            }
        }

        /// <summary>
        /// For challenges (type 1), only the type and driver ID are compared, because FindStageType
        /// fixes StageID2 at 0 there. Any other type must also match the act, so {0, 2, 4} matches
        /// story index 2, act 4.
        /// </summary>
        private bool IsStage(int[] data)
        {
            if (data[0] == 1)
            {
                return data[0] == StageType 
                    && data[1] == StageID1;
            }
            else
            {
                return data[0] == StageType 
                    && data[1] == StageID1
                    && data[2] == StageID2;
            }
        }

        /// <summary>
        /// For preset challenges, StageID1 becomes the item chosen at the option position whose
        /// type is Driver. If several positions are Driver the last one wins, and if none is,
        /// StageID1 keeps its earlier value. A StageType of -1 makes ApplyStoryAct and counters 1
        /// and 2 skip this stage.
        /// </summary>
        private void FindStageType()
        {
            if (scene.Choices.Mode == ChoicesMode.Story)
            {
                ChoicesStory cs = scene.Choices.StoryChoices;
                StageType = 0;
                StageID1 = cs.DataIndex;
                StageID2 = cs.ActIndex;
            }
            else
            {
                ChoicesChallenge cc = scene.Choices.ChallengeChoices;
                SettingsChallengeRule rc = scene.DataManager.ChallengeRuleSettings[cc.RuleID];

                if (rc.Rule == SettingsChallengeType.Preset)
                {
                    StageType = 1;
                    for (int i = 0; i < rc.Options.Length; i++)
                    {
                        if (scene.DataManager.ChallengeOptionSettings[rc.Options[i]].Type == SettingsChallengeOptionType.Driver)
                        {
                            StageID1 = cc.OptionItemIDs[i];
                        }
                    }
                    StageID2 = 0;
                }
                else
                {
                    // Something isn't supported
                    StageType = -1;
                }
            }
        }

        /// <summary>
        /// Equals 0x780.
        /// </summary>
        private const int AllBonusMask = 0xF << 7; // bits 7-10
    }

    // Component "spriteset"
    internal class SpritesetResults
    {
        public const float DisplayPadding = 16;
        /// <summary>
        /// Pixel sizes of the two window frames. Their shared width of 712 also bounds the bear row
        /// and the page area in Position.
        /// </summary>
        public static Vector2 BearDimensions = new Vector2(712,144);
        public static Vector2 DataDimensions = new Vector2(712,248);

        /// <summary>
        /// Indexed by player slot, while TeamIconFrames is indexed by TeamID; both are frames in
        /// the Icons\Misc sheet.
        /// </summary>
        public static string[] PlayerIconFrames = new string[]
            {
                "player1", "player2", "player3", "player4"
            };

        public static string[] TeamIconFrames = new string[]
            {
                "team1", "team2", "team3", "team4"
            };

        /// <summary>
        /// Each entry becomes one PageTable and one tab icon at the same index, so this length sets
        /// the number of pages, and selectedPage must stay below it.
        /// </summary>
        private static PageTableType[] PageOrder = new PageTableType[]
            {
                PageTableType.Score,
                PageTableType.Time,
                
                PageTableType.ItemUse,
                PageTableType.ItemScore,
                PageTableType.Targets,
                
                PageTableType.Resources,
                PageTableType.Misc,
            };

        /// <summary>
        /// Indexed by the winning team ID in SetWinningTeam.
        /// </summary>
        private static string[] TeamNames = new string[]
            {
                "Bombshell", "Arrowhead", "Diamond", "Honeycomb"
            };

        private WindowBackground bearFrame;
        private WindowBackground dataFrame; // main data "page"

        private SpritesetResultsButton[] buttons;
        
        private ComponentString compHeader;
        private ComponentString compWinner;
        private SpritesetResultsPlayer[] spritePlayers;
        private SpritesetResultsIcon[] spriteIcons;

        private IResultsPage[] pages;
        private bool drawTeams;
        private bool drawPlayerIcons;

        /// <summary>
        /// Starts at 0, so the first page shows until SetVisiblePage changes it.
        /// </summary>
        private int selectedPage;
        
        /// <summary>
        /// activePlayers sets the number of bear slots, and that count must equal the ActivePlayers
        /// count used later. The pages array is only filled in LoadContent, so Position, Draw and
        /// MatchRecords need LoadContent to run first. All cursor handles start inactive until
        /// SetCursorActive.
        /// </summary>
        public SpritesetResults(int activePlayers, int corder, CursorManager cman)
        {
            bearFrame = new WindowBackground();
            dataFrame = new WindowBackground();

            // Index 0 is replay and 1 is next; the same numbers become each handle's Button value.
            buttons = new SpritesetResultsButton[] 
                {
                    new SpritesetResultsButton("replay", 0, corder, cman),
                    new SpritesetResultsButton("next", 1, corder, cman),
                };

            spritePlayers = new SpritesetResultsPlayer[activePlayers];
            for (int i = 0; i < spritePlayers.Length; i++)
            {
                spritePlayers[i] = new SpritesetResultsPlayer();
            }

            compHeader = new ComponentString()
                {
                    Color = Color.Black,
                    String = "Results"
                };

            compWinner = new ComponentString()
                {
                    Color = Color.Black,
                };

            spriteIcons = new SpritesetResultsIcon[PageOrder.Length];
            pages = new IResultsPage[PageOrder.Length];
            for (int i = 0; i < PageOrder.Length; i++)
            {
                spriteIcons[i] = new SpritesetResultsIcon(i, corder, cman);
            }
        }

        /// <summary>
        /// spritePlayers is indexed by position in ActivePlayers, not by player slot. Each player
        /// on the winning team gets the happy frame, and winningPlayer ends as the last such slot,
        /// or 0 if none matched. When every player is on a separate team, the winner's gamertag is
        /// shown; otherwise the team name is shown.
        /// </summary>
        public void SetWinningTeam(PlayerManager players, GCBBPlayers signedIn, int winningTeam)
        {
            int winningPlayer = 0;
            for (int i = 0; i < players.ActivePlayers.Count; i++)
            {
                int pidx = players.ActivePlayers[i];
                if (players[pidx].TeamID == winningTeam)
                {
                    spritePlayers[i].CompBear.FrameName = "happy";
                    winningPlayer = pidx;
                }
                else
                {
                    spritePlayers[i].CompBear.FrameName = "sad";
                }
            }

            if (winningTeam < 0)
            {
                compWinner.String = "Loss";
            }
            else if (players.ActivePlayers.Count == players.ActiveTeams.Count)
            {
                compWinner.String = string.Format("{0} wins!",
                        signedIn.GetSignedInGamer((PlayerIndex)winningPlayer).Gamertag);
            }
            else
            {
                compWinner.String = string.Format("Team {0} wins!",
                        TeamNames[winningTeam]);
            }
        }

        public void LoadContent(ScenePuzzle scene)
        {
            // Make pages
            for (int i = 0; i < PageOrder.Length; i++)
            {
                // Each page's Icon frame name is copied onto the matching tab icon, which is why
                // pages must exist before the icons are drawn.
                pages[i] = new PageTable(scene.Players.ActivePlayers, PageOrder[i]);
                spriteIcons[i].CompIcon.FrameName = pages[i].Icon;
            }

            // Apply bears and fill items
            List<int> activePlayers = scene.Players.ActivePlayers;
            for (int i = 0; i < activePlayers.Count; i++)
            {
                int pidx = activePlayers[i];
                PlayerInfo pinfo = scene.Players[pidx];
                SpritesetResultsPlayer cp = spritePlayers[i];
                cp.CompBear.Sheet = scene.Load<SpriteSheetRuntime.SpriteSheet>
                        (@"Sheets\HUD\Bears\" + scene.DataManager.CharacterSettings[pinfo.BearID].IconFrame);

                // Shows the items stored at ItemIDs 1 to 3; entry 0 is not displayed.
                for (int j = 0; j < 3; j++)
                {
                    cp.CompItems[j].FrameName = scene.DataManager.ItemSettings[pinfo.ItemIDs[j + 1]].IconFrame;
                }

                cp.CompPlayer.FrameName = PlayerIconFrames[pidx];
                cp.CompTeam.FrameName = TeamIconFrames[pinfo.TeamID];
            }

            // Team icons appear only when some team has more than one player, for example four
            // players in two teams. Player icons appear only when more than one player took part.
            drawTeams = activePlayers.Count != scene.Players.ActiveTeams.Count;
            drawPlayerIcons = activePlayers.Count > 1;

            SpriteSheetRuntime.SpriteSheet windowSkin = scene.Load<SpriteSheetRuntime.SpriteSheet>
                    (@"Sheets\WindowSkin\Comic", true);

            bearFrame.Skin(windowSkin, 2, true, false, false);
            dataFrame.Skin(windowSkin, 2, true, false, false);

            SpriteSheetRuntime.SpriteSheet stdButton = scene.Load<SpriteSheetRuntime.SpriteSheet>
                    (@"Sheets\HUD\ReplayNext");
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].CompButton.Sheet = stdButton;
            }
            SpriteSheetRuntime.SpriteSheet icons = scene.Load<SpriteSheetRuntime.SpriteSheet>
                    (@"Sheets\Icons\Misc", true);
            for (int i = 0; i < spritePlayers.Length; i++)
            {
                for (int j = 0; j < spritePlayers[i].CompItems.Length; j++)
                {
                    spritePlayers[i].CompItems[j].Sheet = icons;
                }
                spritePlayers[i].CompPlayer.Sheet = icons;
                spritePlayers[i].CompTeam.Sheet = icons;
            }
            Texture2D highlightTex = scene.Load<Texture2D>(@"Textures\HUD\activeitem");

            SpriteFont largeFont = scene.Load<SpriteFont>(@"Fonts\Komika Display N", true);
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].SetResources(largeFont, icons);
                spriteIcons[i].CompIcon.Sheet = icons;
                spriteIcons[i].CompHighlight.Texture = highlightTex;
            }
            compWinner.Font = largeFont;

            compHeader.Font = scene.Load<SpriteFont>(@"Fonts\Komika Axis", true);
        }

        internal void Position(ResizableRect bounds43i)
        {
            bearFrame.Dimensions = BearDimensions;
            // Centres the bear frame in bounds43i, then lifts it by (248 + 48 + 16) / 2 = 156
            // pixels so the data frame and buttons below it fit in the same area.
            PositionableHelper.Anchor(bearFrame,
                    PositionablePoint.Center,
                    bounds43i,
                    PositionablePoint.Center,
                    new Vector2(0, -(DataDimensions.Y + 48 + DisplayPadding)/2));

            PositionableHelper.Anchor(compHeader,
                    PositionablePoint.Bottom,
                    bearFrame, PositionablePoint.Top,
                    new Vector2(0, 6));
            PositionableHelper.Anchor(compWinner,
                    PositionablePoint.Top,
                    bearFrame, PositionablePoint.Top,
                    new Vector2(0, DisplayPadding));

            // Splits the inner width evenly among bears. With two players the stride is (712 - 32)
            // / 2 = 340, so slot 0 centres at 340 * 0.5 + 12 = 182 from the frame's left edge.
            float stridex = (BearDimensions.X - 32) / spritePlayers.Length;
            for (int i = 0; i < spritePlayers.Length; i++)
            {
                Vector2 sp = new Vector2(stridex*(i + 0.5f) + 12, 74);
                SpritesetResultsPlayer p = spritePlayers[i];
                // The bear sits 32 pixels left of the slot point. Items run to the right in
                // 32-pixel steps, and the player and team icons sit above them at offsets 16 and
                // 48.
                PositionableHelper.Anchor(p.CompBear,
                        PositionablePoint.Center, 
                        bearFrame, PositionablePoint.TopLeft,
                        sp + new Vector2(-32, 0));
                for (int j = 0; j < p.CompItems.Length; j++)
                {
                    PositionableHelper.Anchor(p.CompItems[j],
                            PositionablePoint.Top, 
                            bearFrame, PositionablePoint.TopLeft,
                            sp + new Vector2(32*j, 0));
                }
                PositionableHelper.Anchor(p.CompPlayer,
                        PositionablePoint.Bottom,
                        bearFrame, PositionablePoint.TopLeft,
                        sp + new Vector2(DisplayPadding, 4));
                PositionableHelper.Anchor(p.CompTeam,
                        PositionablePoint.Bottom,
                        bearFrame, PositionablePoint.TopLeft,
                        sp + new Vector2(48, 4));
            }

            // Do page
            dataFrame.Dimensions = DataDimensions;
            PositionableHelper.Anchor(dataFrame, 
                    PositionablePoint.Top, 
                    bearFrame, PositionablePoint.Bottom,
                    new Vector2(0, 8));
            // The int arithmetic runs first. With seven icons, -32 * 7 / 2 = -112, and adding 16
            // places the tabs 32 pixels apart from -96 to 96 around the data frame's top centre.
            float initx = -32 * spriteIcons.Length / 2 + DisplayPadding;
            for (int i = 0; i < spriteIcons.Length; i++)
            {
                PositionableHelper.Anchor(spriteIcons[i].CompIcon,
                        PositionablePoint.Center,
                        dataFrame, PositionablePoint.Top,
                        new Vector2(initx + 32*i, 32));
                PositionableHelper.Anchor(spriteIcons[i].CompHighlight, 
                        PositionablePoint.Center, spriteIcons[i].CompIcon, PositionablePoint.Center);
                // Comes after the anchor so the cursor handle is fitted to the icon at its placed
                // position.
                spriteIcons[i].Chandle.WrapToPositionable(spriteIcons[i].CompIcon);
            }

            // The page area starts 16 pixels in and 44 pixels down from the data frame, and
            // measures 680 by 188 (248 - 28 - 32).
            Vector2 pagebound = dataFrame.Position + new Vector2(DisplayPadding, 28 + DisplayPadding);
            ResizableRect res = new ResizableRect(pagebound, new Vector2(BearDimensions.X - 32, DataDimensions.Y - 28 - 32));
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].Position(res);
            }

            // Replay hangs from the data frame's bottom-left corner and next from its bottom-right
            // corner, each 8 pixels below it.
            PositionableHelper.Anchor(buttons[0].CompButton, 
                    PositionablePoint.TopLeft, 
                    dataFrame, PositionablePoint.BottomLeft,
                    new Vector2(0, 8));
            PositionableHelper.Anchor(buttons[1].CompButton, 
                    PositionablePoint.TopRight, 
                    dataFrame, PositionablePoint.BottomRight,
                    new Vector2(0, 8));
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Chandle.WrapToPositionable(buttons[i].CompButton);
            }
        }

        /// <summary>
        /// Draw order sets the layering: frames first, then tab highlights under their icons, the
        /// selected page's icons, the winner text over them and the page text above that, with the
        /// buttons last.
        /// </summary>
        public void Draw(GameComponentSprites sm)
        {
            bearFrame.DrawBackground(sm);
            dataFrame.DrawBackground(sm);
            sm.DrawComponent(compHeader);

            for (int i = 0; i < spritePlayers.Length; i++)
            {
                sm.DrawComponent(spritePlayers[i].CompBear);
            }

            for (int i = 0; i < spriteIcons.Length; i++)
            {
                // A tab is highlighted while the cursor is on it and also while its page is
                // selected.
                if (spriteIcons[i].Highlit || (selectedPage == i))
                {
                    sm.DrawComponent(spriteIcons[i].CompHighlight);
                }
            }
            for (int i = 0; i < spriteIcons.Length; i++)
            {
                sm.DrawComponent(spriteIcons[i].CompIcon);
            }

            for (int i = 0; i < spritePlayers.Length; i++)
            {
                if (drawTeams) sm.DrawComponent(spritePlayers[i].CompTeam);
                if (drawPlayerIcons) sm.DrawComponent(spritePlayers[i].CompPlayer);
                // Every player holds three item components, so the first player's count serves for
                // all of them.
                for (int j = 0; j < spritePlayers[0].CompItems.Length; j++)
                {
                    sm.DrawComponent(spritePlayers[i].CompItems[j]);
                }
            }

            // Needs LoadContent first, and selectedPage must be a valid page index.
            pages[selectedPage].DrawIcons(sm);
            sm.DrawComponent(compWinner);
            pages[selectedPage].DrawText(sm);

            for (int i = 0; i < buttons.Length; i++)
            {
                sm.DrawComponent(buttons[i].CompButton);
            }
        }

        /// <summary>
        /// Every page receives the same records, so switching pages needs no further update.
        /// </summary>
        internal void MatchRecords(RecordsKeeper recordsKeeper)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].SetRecords(recordsKeeper);
            }
        }

        internal void SetCursorActive(bool active)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Chandle.Active = active;
            }
            for (int i = 0; i < spriteIcons.Length; i++)
            {
                spriteIcons[i].Chandle.Active = active;
            }
        }

        internal void SetVisiblePage(int page)
        {
            selectedPage = page;
        }

        /// <summary>
        /// sprite is a position in ActivePlayers order. The rectangle reflects the bear's current
        /// placement, so it is only meaningful after Position.
        /// </summary>
        internal ResizableRect MakeBearRect(int sprite)
        {
            return new ResizableRect(spritePlayers[sprite].CompBear.Position, spritePlayers[sprite].CompBear.Dimensions);
        }
    }

    /// <summary>
    /// Components for one bear slot: the bear, three item icons, and the team and player markers.
    /// </summary>
    internal class SpritesetResultsPlayer
    {
        public ComponentSheetManual CompBear;
        public ComponentSheetManual[] CompItems;
        public ComponentSheetManual CompTeam;
        public ComponentSheetManual CompPlayer;

        public SpritesetResultsPlayer()
        {
            CompBear = new ComponentSheetManual();
            CompItems = new ComponentSheetManual[3];
            for (int i = 0; i < CompItems.Length; i++)
            {
                CompItems[i] = new ComponentSheetManual();
            }
            CompTeam = new ComponentSheetManual();
            CompPlayer = new ComponentSheetManual();
        }
    }

    /// <summary>
    /// Highlit is written by the icon's cursor handle and read by SpritesetResults.Draw.
    /// </summary>
    internal class SpritesetResultsIcon
    {
        public ComponentSheetManual CompIcon;
        public ComponentTexture CompHighlight;
        public CHandleResultsIcon Chandle;
        public bool Highlit;

        public SpritesetResultsIcon(int index, int corder, CursorManager cman)
        {
            CompIcon = new ComponentSheetManual();
            CompHighlight = new ComponentTexture();
            Chandle = new CHandleResultsIcon(cman, this, index)
                {
                    Active = false,
                    CursorOrder = corder,
                };
        }
    }

    /// <summary>
    /// Registers itself as the handle's highlightable, so every highlight change from the cursor
    /// passes through Highlit. ResultsIndex is the page index this tab stands for.
    /// </summary>
    internal class CHandleResultsIcon : CursorHandle, IHighlightable
    {
        private SpritesetResultsIcon icon;
        public int ResultsIndex { get; private set; }

        public CHandleResultsIcon(CursorManager cman, SpritesetResultsIcon icon, int index)
            : base(cman)
        {
            this.icon = icon;
            ResultsIndex = index;
            Highlightable = this;
        }

        private bool highlit;
        public bool Highlit
        {
            get
            {
                return highlit;
            }
            // Mirrors the value onto the icon so Draw can show the highlight without reaching into
            // the handle.
            set
            {
                highlit = value;
                icon.Highlit = highlit;
            }
        }
    }

    internal class SpritesetResultsButton
    {
        public ComponentHighlight CompButton;
        public CHandleResultsButton Chandle;

        /// <summary>
        /// The highlighted frame adds "-HL" to the name, so "next" switches to "next-HL". The
        /// handle highlights the button component directly.
        /// </summary>
        public SpritesetResultsButton(string frame, int button, int corder, CursorManager cman)
        {
            CompButton = new ComponentHighlight()
                {
                NormalName = frame,
                HighlitName = frame + "-HL",
            };

            Chandle = new CHandleResultsButton(cman, button)
                {
                Highlightable = CompButton,
                Active = false,
                CursorOrder = corder,
                };
        }
    }

    /// <summary>
    /// Button holds 0 for replay or 1 for next, matching the order of the buttons array.
    /// </summary>
    internal class CHandleResultsButton : CursorHandle
    {
        public int Button { get; private set; }
        public CHandleResultsButton(CursorManager cman, int button) : base(cman)
        {
            Button = button;
        }
    }
}
