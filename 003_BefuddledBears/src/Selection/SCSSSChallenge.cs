/*
 * Runs the challenge setup stage of character select. Players pick a rule, then one of its
 * options, then that option's item on a slider, and each player picks a team. Rule and Option
 * records built from the data settings hold unlock state and item lists, and each change is
 * written into Scene.Choices and mirrored onto the SpritesetChallenge display. Options are
 * addressed three ways: by option ID (index into ChallengeOptionSettings), by rule index (position
 * in a rule's Options array) and by sprite slot (display position). Small helpers convert between
 * them. Item lists are filled only by RefreshUnlockables.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using Dalvaria.Cursor;
using BefuddledBears.Common;
using BefuddledBearsSettings;

namespace BefuddledBears.Selection
{
    internal class SCSSSChallenge : SCSSubsceneStage
    {
        /// <summary>
        /// Display order of rule types. A rule ID (settings index) equal to one of these values
        /// takes its position here as its sprite slot, and top-row button i selects rule ID
        /// RuleOrdering[i].
        /// </summary>
        private static int[] RuleOrdering =
        {
            (int)SettingsChallengeType.ScoreLimit,
            (int)SettingsChallengeType.TimedScore,
            (int)SettingsChallengeType.Survival,
            (int)SettingsChallengeType.ItemLimit,
            (int)SettingsChallengeType.Preset
        };
        /// <summary>
        /// Left-to-right order of a rule's options by type; an option whose type is missing here
        /// gets no slot.
        /// </summary>
        private static SettingsChallengeOptionType[] OptionOrdering =
        {
            SettingsChallengeOptionType.Map,
            SettingsChallengeOptionType.ScoreLimit,
            SettingsChallengeOptionType.TimeLimit,
            SettingsChallengeOptionType.ItemLimit,
            SettingsChallengeOptionType.TargetLimit,
            SettingsChallengeOptionType.TargetColors,
            SettingsChallengeOptionType.TargetStrength,
            SettingsChallengeOptionType.Gimmick,
            SettingsChallengeOptionType.ScoreReset,
            SettingsChallengeOptionType.Loot,
            SettingsChallengeOptionType.Spawning,
            SettingsChallengeOptionType.Hazards,
            SettingsChallengeOptionType.Attractor,
            SettingsChallengeOptionType.Driver
        };

        /// <summary>
        /// A single shared comparer: its Option is set before each sort in RefreshUnlockables and
        /// cleared afterwards.
        /// </summary>
        private static ItemComparer Comparer = new ItemComparer();

        private class ItemComparer : Comparer<int>
        {
            public SettingsChallengeOption Option;
            /// <summary>
            /// Sorts item IDs by ascending SortPriority and breaks ties by Title, looking both up
            /// in the items of Option by ID.
            /// </summary>
            public override int Compare(int x, int y)
            {
                if (Option.Items[x].SortPriority == Option.Items[y].SortPriority)
                {
                    return Option.Items[x].Title.CompareTo(Option.Items[y].Title);
                }
                else
                {
                    return Option.Items[x].SortPriority - Option.Items[y].SortPriority;
                }
            }
        }

        private Rule[] rules;
        private Option[] options;

        private SpritesetChallenge sprites;
        private ULLChallenge unlocks;

        /// <summary>
        /// Stays -1 until the constructor picks a rule; selectedOptionID is set by the first
        /// SelectRule call.
        /// </summary>
        private int selectedRuleID = -1;
        private int selectedOptionID = -1;
        /// <summary>
        /// Teams the players chose. They are put back when leaving the Preset rule, which forces
        /// team i for player i.
        /// </summary>
        private int[] wantedTeams;

        private class Rule
        {
            public int SpriteIndex;
            /// <summary>
            /// For each sprite slot, the index into the rule's settings Options. Slots left
            /// unfilled keep 0, which refers to the rule's first option.
            /// </summary>
            public int[] OptionOrdering;
            public bool Unlocked;
            public Rule(int sprite, int numOpts)
            {
                SpriteIndex = sprite;
                OptionOrdering = new int[numOpts];
                Unlocked = false;
            }
        }

        private class Option
        {
            /// <summary>
            /// Item ID last chosen or restored from saved choices, or -1 if none. Unlike
            /// SelectedItemIndex, which indexes ItemOrdering, it survives re-sorting and unlock
            /// changes.
            /// </summary>
            public int WantedItemID;
            public int SelectedItemIndex;
            public List<int> ItemOrdering;
            /// <summary>
            /// True only when some unlocked item other than the default exists, that is, when there
            /// is a real choice to make.
            /// </summary>
            public bool Unlocked;

            public Option()
            {
                WantedItemID = -1;
                SelectedItemIndex = 0;
                ItemOrdering = new List<int>();
                Unlocked = false;
            }
        }

        public SCSSSChallenge(SceneCharSelect scene)
            : base(scene)
        {
            int maxOptItems = 0;
            int maxRuleOpts = 0;

            options = new Option[scene.DataManager.ChallengeOptionSettings.Length];
            for (int oi = 0; oi < options.Length; oi++)
            {
                options[oi] = new Option();
            }

            // Rules are indexed by rule ID. For each rule, this loop maps its options to slots and
            // tracks the largest option count and item count used to size the spriteset.
            rules = new Rule[scene.DataManager.ChallengeRuleSettings.Length];
            for (int ri = 0; ri < rules.Length; ri++)
            {
                SettingsChallengeRule rsettings = Scene.DataManager.ChallengeRuleSettings[ri];
                Scene.LoadParse(rsettings.InfoDesc);
                Rule r = new Rule(ri, rsettings.Options.Length);
                // The sprite slot defaults to the rule ID and is replaced by the rule's position
                // in RuleOrdering when the rule is listed there.
                for (int i = 0; i < RuleOrdering.Length; i++)
                {
                    if (ri == RuleOrdering[i])
                    {
                        r = new Rule(i, rsettings.Options.Length);
                    }
                }
                int oindex = 0;
                // The outer loop walks types in display order, and the inner loop finds the rule's
                // first option of that type, which takes the next slot. Example: Options of [a
                // ScoreLimit option, a Map option] give OptionOrdering [1, 0].
                for (int oto = 0; oto < OptionOrdering.Length; oto++)
                {
                    for (int oti = 0; oti < rsettings.Options.Length; oti++)
                    {
                        SettingsChallengeOption osettings = Scene.DataManager.ChallengeOptionSettings[rsettings.Options[oti]];
                        if (osettings.Type == OptionOrdering[oto])
                        {
                            r.OptionOrdering[oindex] = oti;
                            oindex++;
                            // Counts all items, locked or not, so the slider can hold any unlocked
                            // subset.
                            maxOptItems = (int)MathHelper.Max(maxOptItems, osettings.Items.Length);
                            Scene.LoadParse(osettings.InfoDesc);
                            break;
                        }
                    }
                }
                
                rules[ri] = r;
                maxRuleOpts = (int)MathHelper.Max(maxRuleOpts, oindex);

            }

            unlocks = (ULLChallenge)Scene.UnlockedLists;
            this.sprites = new SpritesetChallenge(0, Scene.SpriteManager, 10, Scene.CursorManager, rules.Length, maxRuleOpts, maxOptItems, Scene.PlayerManager.MaxPlayers);
            sprites.LoadContent(Scene);
            Scene.CameraStrata.AddDrawGroup(sprites);

            for (int i = 0; i < rules.Length; i++)
            {
                sprites.MatchSettingsRule(rules[i].SpriteIndex, Scene.DataManager.ChallengeRuleSettings[i]);
            }

            // Intitializes teams based on player choices
            wantedTeams = new int[scene.PlayerManager.MaxPlayers];
            // Seeds wantedTeams and the team sprites from the stored player choices.
            for (int i = 0; i < Scene.PlayerManager.MaxPlayers; i++)
            {
                SelectTeam(i, Scene.Choices.PlayerChoices[i].TeamID);
            }

            // Initializes challenges based on player choices
            ChoicesChallenge choices = Scene.Choices.ChallengeChoices;
            // Saved item IDs are indexed by rule index and copied into each option's WantedItemID.
            // The actual selection is resolved by AttemptSynchWantedAndSelectedItem once items are
            // unlocked.
            if (choices.RuleID >= 0)
            {
                selectedRuleID = choices.RuleID;
                SettingsChallengeRule ruleSettings = Scene.DataManager.ChallengeRuleSettings[choices.RuleID];
                for (int i = 0; i < ruleSettings.Options.Length; i++)
                {
                    options[ruleSettings.Options[i]].WantedItemID = choices.OptionItemIDs[i];
                }
            }
            else
            {
                selectedRuleID = 0;
            }
            // No rule is Unlocked yet, so this first pass shows the rule as locked and sets the
            // stored RuleID to -1. A later RefreshUnlockables call writes it again from
            // selectedRuleID.
            SelectRule(selectedRuleID);
        }

        public override void Dispose()
        {
            sprites.Dispose();
        }

        public override void Activate()
        {
            base.Activate();
            sprites.CursorInteractive = true;
        }
        public override void Inactivate()
        {
            base.Inactivate();
            sprites.CursorInteractive = false;
        }

        public override void RefreshSpritePositions(ResizableRect screenBounds, ResizableRect sceneBounds)
        {
            sprites.Position(sceneBounds);
        }

        /// <summary>
        /// Linear search over the rule's slots for the given option ID; returns -1 when the rule
        /// does not contain that option.
        /// </summary>
        private int OptionSprIndexFromRuleOptionID(int ruleID, int optionID)
        {
            for (int optSIndex = 0; optSIndex < rules[ruleID].OptionOrdering.Length; optSIndex++)
            {
                int thisOptID = OptionIDFromRuleSprIndex(ruleID, optSIndex);
                if (optionID == thisOptID)
                {
                    return optSIndex;
                }
            }
            return -1;
        }

        private int OptionIDFromRuleRuleIndex(int ruleID, int optionRuleIndex)
        {
            return Scene.DataManager.ChallengeRuleSettings[ruleID].Options[optionRuleIndex];
        }

        /// <summary>
        /// A slot becomes an option ID by way of the rule index. With Options [7, 3] and
        /// OptionOrdering [1, 0], slot 0 gives rule index 1 and then option ID 3.
        /// </summary>
        private int OptionIDFromRuleSprIndex(int ruleID, int optionSprIndex)
        {
            return OptionIDFromRuleRuleIndex(ruleID, OptionRuleIndexFromRuleSprIndex(ruleID, optionSprIndex));
        }

        private int OptionRuleIndexFromRuleSprIndex(int ruleID, int optionSprIndex)
        {
            return rules[ruleID].OptionOrdering[optionSprIndex];
        }

        public override void RefreshUnlockables()
        {
            // Rebuilds each option's item list from the unlock keys, sorted by the comparer. An
            // option with only its default item unlocked stays locked and keeps the default as its
            // choice.
            for (int optIndex = 0; optIndex < options.Length; optIndex++)
            {
                SettingsChallengeOption oSettings = Scene.DataManager.ChallengeOptionSettings[optIndex];
                Option o = options[optIndex];
                o.Unlocked = false;
                o.ItemOrdering.Clear();
                for (int i = 0; i < oSettings.Items.Length; i++)
                {
                    if (unlocks.IsChallengeKeyUnlocked(oSettings.Items[i].UnlockKey))
                    {
                        o.ItemOrdering.Add(i);
                        if (oSettings.DefaultItem != i)
                        {
                            o.Unlocked = true;
                        }
                    }
                }
                Comparer.Option = oSettings;
                o.ItemOrdering.Sort(Comparer);
            }
            foreach (var r in rules)
            {
                // Each rule is marked unlocked here, unconditionally.
                r.Unlocked = true;
                sprites.UnlockRule(r.SpriteIndex, r.Unlocked);
            }
            Comparer.Option = null;
            // Re-applies the current rule so its selections are resolved against the new item
            // lists.
            RefreshSelectedRule();
        }

        private void SelectRule(int ruleID)
        {
            selectedRuleID = ruleID;
            Rule r = rules[selectedRuleID];

            bool foundOption = false;
            // The current option stays selected if the new rule also has it. Otherwise the first
            // slot's option is chosen, or option 0 when the rule has no options.
            for (int i = 0; i < r.OptionOrdering.Length; i++)
            {
                if (OptionIDFromRuleSprIndex(selectedRuleID, i) == selectedOptionID)
                {
                    foundOption = true;
                    break;
                }
            }
            if (!foundOption)
            {
                SelectOption(r.OptionOrdering.Length > 0 ? OptionIDFromRuleSprIndex(ruleID, 0) : 0);
            }
            RefreshSelectedRule();

            // Preset rules hide team choice and put player i on team i; other rules restore the
            // teams the players asked for.
            if (Scene.DataManager.ChallengeRuleSettings[ruleID].Rule == SettingsChallengeType.Preset)
            {
                sprites.SetTeamsAvailable(false);
                for (int i = 0; i < Scene.PlayerManager.MaxPlayers; i++)
                {
                    Scene.Choices.PlayerChoices[i].TeamID = i;
                }
            }
            else
            {
                sprites.SetTeamsAvailable(true);
                for (int i = 0; i < Scene.PlayerManager.MaxPlayers; i++)
                {
                    Scene.Choices.PlayerChoices[i].TeamID = wantedTeams[i];
                }
            }
        }

        private void RefreshSelectedRule()
        {
            Rule r = rules[selectedRuleID];
            string ruleText;
            if (r.Unlocked)
            {
                Scene.Choices.ChallengeChoices.RuleID = selectedRuleID;
                sprites.DisplayNumOptions(r.OptionOrdering.Length);
                ruleText = Scene.DataManager.ChallengeRuleSettings[selectedRuleID].Title;
                for (int i = 0; i < r.OptionOrdering.Length; i++)
                {
                    // Each slot's item is resolved before RefreshOptionChoice, which reads
                    // SelectedItemIndex.
                    int thisOptID = OptionIDFromRuleSprIndex(selectedRuleID, i);
                    sprites.MatchSettingsOption(i, Scene.DataManager.ChallengeOptionSettings[thisOptID], options[thisOptID].Unlocked);
                    AttemptSynchWantedAndSelectedItem(thisOptID);
                    RefreshOptionChoice(thisOptID);
                }
            }
            else
            {
                Scene.Choices.ChallengeChoices.RuleID = -1;
                sprites.DisplayNumOptions(0);
                ruleText = "Locked";
            }
            sprites.SelectRule(r.SpriteIndex, ruleText);
            // Runs in both branches, since a locked rule also changes the stored RuleID.
            Scene.RefreshReadyState();
            RefreshOptionSlider();
        }

        /// <summary>
        /// Picks the selected index by preference: the wanted item, else the default item, else
        /// slot 0. Example: ItemOrdering [4, 2, 9] with wanted 9 and default 2 gives index 2; with
        /// an absent wanted item 5 it gives index 1.
        /// </summary>
        private void AttemptSynchWantedAndSelectedItem(int optionID)
        {
            Option o = options[optionID];
            int wantedSelectedIndex = -1;
            int defaultSelectedIndex = -1;
            int wantedItem = o.WantedItemID;
            int defaultItem = Scene.DataManager.ChallengeOptionSettings[optionID].DefaultItem;
            for (int i = 0; i < o.ItemOrdering.Count; i++)
            {
                int val = o.ItemOrdering[i];
                if (val == wantedItem)
                {
                    wantedSelectedIndex = i;
                    break;
                }
                else if (val == defaultItem)
                {
                    defaultSelectedIndex = i;
                }
            }
            if (wantedSelectedIndex >= 0)
            {
                o.SelectedItemIndex = wantedSelectedIndex;
            }
            else if (defaultSelectedIndex >= 0)
            {
                o.SelectedItemIndex = defaultSelectedIndex;
            }
            else
            {
                o.SelectedItemIndex = 0;
            }
        }

        private void SynchOptionChoice()
        {
            // Slider slots line up with ItemOrdering positions, since the slot count is set to its
            // Count. Storing WantedItemID keeps the choice across later refreshes.
            int chosenSlot = sprites.GetSliderChosenSlot();
            Option o = options[selectedOptionID];

            o.SelectedItemIndex = chosenSlot;
            o.WantedItemID = o.ItemOrdering[chosenSlot];

            RefreshOptionChoice(selectedOptionID);

            RefreshSliderText();
        }

        private void RefreshOptionChoice(int optionID)
        {
            Option option = options[optionID];
            // Finds the option's slot within the selected rule, and the rule index that
            // OptionItemIDs uses.
            int optionSpriteIndex = OptionSprIndexFromRuleOptionID(selectedRuleID, optionID);
            int optionRuleIndex = OptionRuleIndexFromRuleSprIndex(selectedRuleID, optionSpriteIndex);
            SettingsChallengeOption osettings = Scene.DataManager.ChallengeOptionSettings[optionID];
            if (option.Unlocked)
            {
                int chosenItemID = option.ItemOrdering[option.SelectedItemIndex];
                Scene.Choices.ChallengeChoices.OptionItemIDs[optionRuleIndex] = chosenItemID;
                SettingsChallengeOptionItem itemSettings = osettings.Items[chosenItemID];
                sprites.MatchSettingsChoice(optionSpriteIndex, itemSettings);
            }
            else
            {
                // A locked option records its default item here, and its choice sprite is left
                // unchanged.
                Scene.Choices.ChallengeChoices.OptionItemIDs[optionRuleIndex] = osettings.DefaultItem;
            }
        }

        private void SelectOption(int optionID)
        {
            selectedOptionID = optionID;
            RefreshOptionSlider();
        }

        private void RefreshOptionSlider()
        {
            Option option = options[selectedOptionID];
            string optionText;
            if (option.Unlocked)
            {
                // The slider gets one slot per unlocked item and starts at the selected one; a
                // locked option hides the slider instead.
                sprites.SetSliderNumSlots(option.ItemOrdering.Count);
                sprites.SetSliderChosenSlot(option.SelectedItemIndex);
                RefreshSliderText();
                sprites.SetSliderVisible(true);
                optionText = Scene.DataManager.ChallengeOptionSettings[selectedOptionID].Title;
            }
            else
            {
                sprites.SetSliderVisible(false);
                optionText = "Locked";
            }
            sprites.SelectOption(OptionSprIndexFromRuleOptionID(selectedRuleID, selectedOptionID), optionText);
        }

        private void RefreshSliderText()
        {
            Option option = options[selectedOptionID];
            int chosenItemID = option.ItemOrdering[option.SelectedItemIndex];
            sprites.SetSliderText(Scene.DataManager.ChallengeOptionSettings[selectedOptionID].Items[chosenItemID].Title);
        }

        public override void UpdateSprites()
        {
        }

        public override void HandleTriggeredInput(Microsoft.Xna.Framework.PlayerIndex playerIndex, SceneCharSelectButton button, Vector2 cursorPosition, CursorHandle cursorOver)
        {
            // Only the Forward button is handled; other buttons do nothing here.
            if (button == SceneCharSelectButton.Forward)
            {
                if (cursorOver is ChandleChallengeButton)
                {
                    ChandleChallengeButton cbutton = (ChandleChallengeButton)cursorOver;
                    if (cbutton.IsTopRow)
                    {
                        // Top-row button indices are sprite slots, mapped back to rule IDs through
                        // RuleOrdering.
                        SelectRule(RuleOrdering[cbutton.Index]);
                    }
                    else
                    {
                        SelectOption(OptionIDFromRuleSprIndex(selectedRuleID, cbutton.Index));
                    }
                    Scene.AudioManager.SFXChoose.Play();
                }
                else if (cursorOver is CHandleSpriteSlider)
                {
                    CHandleSpriteSlider slider = (CHandleSpriteSlider)cursorOver;
                    bool valueChanged = false;
                    switch (slider.Type)
                    {
                        case CHandleSpriteSliderType.NudgeLeft:
                            valueChanged = sprites.SliderNudgeChosenLeft();
                            break;
                        case CHandleSpriteSliderType.NudgeRight:
                            valueChanged = sprites.SliderNudgeChosenRight();
                            break;
                        case CHandleSpriteSliderType.SeekCursor:
                            valueChanged = sprites.SliderSeekChosen(cursorPosition);
                            break;
                    }
                    // A nudge or seek that leaves the value unchanged plays the cancel sound
                    // instead of the choose sound.
                    if (valueChanged)
                    {
                        SynchOptionChoice();
                        Scene.AudioManager.SFXChoose.Play();
                    }
                    else
                    {
                        Scene.AudioManager.SFXCancel.Play();
                    }
                }
                else if (cursorOver is CHandleTeam)
                {
                    CHandleTeam chandle = (CHandleTeam)cursorOver;
                    SelectTeam((int)playerIndex, chandle.Index);
                    Scene.AudioManager.SFXChoose.Play();
                }
            }
        }

        private void SelectTeam(int pindex, int tindex)
        {
            // Also stored in wantedTeams, so the choice comes back after a Preset rule has
            // overridden teams.
            Scene.Choices.PlayerChoices[pindex].TeamID = tindex;
            sprites.SetTeamSelection(pindex, tindex);
            wantedTeams[pindex] = tindex;
        }

        public override void HandlePlayerActivationChange(Microsoft.Xna.Framework.PlayerIndex playerIndex, bool active)
        {
            // Shows or hides that player's team selector as the player joins or leaves.
            sprites.SetTeamSelectVisible((int)playerIndex, active);
        }

        public override void UpdateCursorOffset(Microsoft.Xna.Framework.Vector2 offset)
        {
            sprites.CursorOffset = offset;
        }


    }
}
