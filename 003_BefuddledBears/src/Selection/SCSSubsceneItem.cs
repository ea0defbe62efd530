/*
 * Runs the item-picking stage of character select, where each player fills three equipment slots
 * from a grid of item panels. A static map reorders item IDs into panel positions, and every panel
 * starts locked until RefreshUnlockables compares each item's unlocked state with the last known
 * one and unlocks it. Each player has an active slot, stored in activeSlots. Each also has a
 * remembered request per slot, stored in requestedItems, so an item that is locked or taken away
 * can return to its slot once it becomes available. In Story mode, frozen slots restrict a slot to
 * one item and block deselecting it. Input chooses items into the active slot or moves between
 * slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dalvaria;
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using BefuddledBears.Common;
using SpriteSheetRuntime;

namespace BefuddledBears.Selection
{
    // map the item ID number to something easier to use in the item icon sheet.

    public class SCSSubsceneItem : SCSSubsceneBase
    {
        public SCSSubsceneItem(SceneCharSelect scene)
            : base(scene)
        {
            // instantiate component groups

            itemPanels = new SpritesetItems(0, Scene.SpriteManager,
                Scene.CursorManager, 10,
                itemMap.Count);
            // The item panels must exist and have their sheets before MatchSettings and
            // SetUnlocked are called per panel below.
            itemPanels.FrameTexture = Scene.Load<Texture2D>(
                @"Textures\Selection\itemframe");
            itemPanels.IconTextureSheet = Scene.Load<SpriteSheet>(
                @"Sheets\Selection\ItemIcons");
            foreach (var pair in itemMap)
            {
                int itemID = pair.Key;
                int panelIndex = pair.Value;

                // determine properties of component pieces

                itemPanels.MatchSettings(panelIndex,
                    Scene.DataManager.ItemSettings[itemID]);

                // set everything thereafter locked

                itemPanels.SetUnlocked(panelIndex, false);
            }
            Scene.CameraStrata.AddDrawGroup(itemPanels);

            // initialize per-player data

            activeSlots = new int[Scene.PlayerManager.MaxPlayers];
            // Every slot starts with no request (-1), and every player starts on slot 0 with no
            // defaults applied.
            requestedItems =
                new int[Scene.PlayerManager.MaxPlayers][];
            defaultsSelected = new bool[Scene.PlayerManager.MaxPlayers];
            for (int i = 0; i < activeSlots.Length; i++)
            {
                activeSlots[i] = 0;
                defaultsSelected[i] = false;
                requestedItems[i] = new int[3];
                for (int j = 0; j < requestedItems[i].Length; j++)
                {
                    requestedItems[i][j] = -1;
                }
            }

            // keep track of what items were unlocked last time;
            // start everything at false, since not yet added

            wasUnlocked = new bool[itemMap.Count];
            // All false so that the first RefreshUnlockables call treats every item that is
            // already unlocked as a change and unlocks its panel.
            for (int i = 0; i < wasUnlocked.Length; i++)
            {
                wasUnlocked[i] = false;
            }

            // freeze Story-mode loadout

            if (Scene.Choices.Mode == ChoicesMode.Story)
            {
                // Slots are handled in order: each frozen slot gets its item selected and frozen
                // for every player, and the first free slot becomes every player's active slot,
                // after which the loop stops, so slots past it are not visited here.
                int[] freezes = ((ULLStory)Scene.UnlockedLists).FrozenSlots;
                for (int slot = 0; slot < freezes.Length; slot++)
                {
                    if (freezes[slot] >= 0)
                    {
                        for (int p = 0; p < Scene.PlayerManager.MaxPlayers; p++)
                        {
                            // IsSlotLocked lets this through because the item equals the freeze;
                            // if the item is still locked, only the request is recorded.
                            AttemptSelectItem((PlayerIndex)p, slot,
                                freezes[slot]);
                            Scene.PlayerPanels.SetEquipmentFrozen(
                                (PlayerIndex)p, slot, true);
                        }
                    }
                    else
                    {
                        for (int p = 0; p < Scene.PlayerManager.MaxPlayers; p++)
                        {
                            // may select first item on list
                            AttemptSelectSlot((PlayerIndex)p, slot);
                        }
                        // first freeDrop in list starts free selection
                        break;
                    }
                }
            }

            // parse item descriptions as requested - coroutine

            for (int itemID = 0; itemID < scene.DataManager.ItemSettings.Length;
                itemID++)
            {
                // Each item's description is handed to the scene's LoadParse, one item at a time,
                // for every entry in ItemSettings, not just the mapped ones.
                scene.LoadParse(scene.DataManager.ItemSettings[itemID].InfoDesc);
            }
        }

        // static fields

        # region Item ID mapping, with icon sheet shuffling
        
        // The purpose of this is to reshuffle elements in the
        // item icon sheet for easier browsing.

        private static Dictionary<int, int> itemMap = MakeItemIDDictionary();
        
        /// <summary>
        /// Builds a mapping from item ID to panel index by position in the list: item 11 goes to
        /// panel 0, item 8 to panel 1, and so on for 30 entries. IDs not in the list fail the
        /// ContainsKey check in AttemptSelectItem.
        /// </summary>
        private static Dictionary<int, int> MakeItemIDDictionary()
        {
            Dictionary<int, int> dict = new Dictionary<int, int>();

            // which weapon is in which icon

            int[] weaponMap = new int[] { 11, 8, 3, 1, 2, 4, 7, 23,
                6, 12, 9, 10, 13, 29, 14, 30, 24, 25, 26, 27, 18, 19,
                20, 5, 17, 28, 15, 16, 21, 22 };

            for (int i = 0; i < weaponMap.Length; i++)
            {
                dict[weaponMap[i]] = i;
            }

            return dict;
        }

        # endregion Item ID mapping, with icon sheet shuffling

        // instance fields
        
        private SpritesetItems itemPanels;

        private int[] activeSlots;
        private int[][] requestedItems;
        private bool[] wasUnlocked;
        private bool[] defaultsSelected;

        public override void Dispose()
        {
            itemPanels.Dispose();
        }

        public override void Activate()
        {
            base.Activate();

            Scene.PlayerPanels.SetEquipmentGlows(true);
            Scene.PlayerPanels.EquipmentCursorInteractive = true;
            itemPanels.SetCursorActive(true);
        }

        public override void Inactivate()
        {
            base.Inactivate();

            Scene.PlayerPanels.SetEquipmentGlows(false);
            Scene.PlayerPanels.EquipmentCursorInteractive = false;
            itemPanels.SetCursorActive(false);
        }

        public override void RefreshSpritePositions(ResizableRect screenBounds, ResizableRect sceneBounds)
        {
            itemPanels.PositionSprites(sceneBounds);
        }

        public override void RefreshUnlockables()
        {
            // Only items whose state changed since the last call are handled, so calling this
            // repeatedly costs nothing beyond the comparisons.
            foreach (var pair in itemMap)
            {
                int itemID = pair.Key;
                int panelIndex = pair.Value;
                bool nowUnlocked = Scene.UnlockedLists.IsItemUnlocked(itemID);

                // only do something if not already on/off

                if (nowUnlocked != wasUnlocked[panelIndex])
                {
                    wasUnlocked[panelIndex] = nowUnlocked;
                    itemPanels.SetUnlocked(panelIndex, nowUnlocked);

                    // catch unlocked things if unlocked...

                    for (int pi = 0; pi < Scene.PlayerManager.MaxPlayers; pi++)
                    {
                        ChoicesPlayer p = Scene.Choices.PlayerChoices[pi];

                        // remove items from inventory

                        if (!nowUnlocked)
                        {
                            // When an item is re-locked, every slot holding it is emptied through
                            // AttemptDeselectItem, which stores the item as that slot's request; a
                            // frozen slot refuses and keeps it.
                            for(int slot = 0; slot < p.Items.Length; slot++)
                            {
                                if (p.Items[slot] >= 0 && p.Items[slot] == itemID)
                                {
                                    // forcibly deselect if it's taken
                                    AttemptDeselectItem((PlayerIndex)pi, slot);
                                                     
                                }
                            }
                        }
                        else // ...supersede with requested...
                        {

                            // attempt selection starting at slot 0, since nothing else
                            // can match it at this stage anymore

                            for (int slot = 0; slot < requestedItems[pi].Length; slot++)
                            {
                                if (requestedItems[pi][slot] == itemID)
                                {
                                    AttemptSelectItem((PlayerIndex)pi, slot, itemID);
                                }
                            }
                        }
                    }
                }
            }
        }

        // item selection handling

        private bool IsSlotLocked(int slot, int itemID)
        {
            // in story mode, slots can be locked to
            // specific items, to force training camp
            // and story mode battles to be more manageable

            if (Scene.Choices.Mode == ChoicesMode.Story)
            {
                // A frozen slot (freeze >= 0) accepts only its own item. With a freeze of 5,
                // selecting 5 passes, selecting 7 is refused, and deselecting, which passes -1, is
                // refused too.
                int freeze = ((ULLStory)(Scene.UnlockedLists)).FrozenSlots[slot];
                return freeze >= 0 && (itemID != freeze);
            }
            else
            {
                return false;
            }
        }

        // begin by attempting to deselect items from the top,
        // which may be borrowed from the beginning of another.

        public bool AttemptDeselectItem(PlayerIndex playerIndex, int slot)
        {
            if (!IsSlotLocked(slot, -1))
            {
                int pi = (int)playerIndex;
                ChoicesPlayer player = Scene.Choices.PlayerChoices[pi];
                
                // The item moves into the request so that RefreshUnlockables can restore it; an
                // already empty slot records -1.
                Scene.PlayerPanels.SetEquipment(playerIndex, slot,
                        "empty");
                requestedItems[pi][slot] = player.Items[slot];
                player.Items[slot] = -1;

                Scene.RefreshReadyState();

                return true;
            }
            else
            {
                return false;
            }
        }

        public bool AttemptSelectItem(PlayerIndex playerIndex, int slot, int itemID)
        {
            bool selected = false;

            // Empty slots (-1) and unmapped IDs end here and do nothing. The request is written
            // before the unlock check, so a locked item waits in requestedItems until it unlocks.
            if (itemMap.ContainsKey(itemID) && (!IsSlotLocked(slot, itemID)))
            {
                int pi = (int)playerIndex;
                requestedItems[pi][slot] = itemID;

                // check to see if it's unlocked

                if (Scene.UnlockedLists.IsItemUnlocked(itemID))
                {
                    ChoicesPlayer player = Scene.Choices.PlayerChoices[pi];

                    // check to see if it's already in inventory

                    bool lockedElsewhere = false;

                    // An item may sit in only one slot, so one already elsewhere is moved out of
                    // its old slot first; at most one other slot can hold it, so the search stops
                    // at the first match. If that slot is frozen, the selection fails.
                    for (int j = 0; j < player.Items.Length; j++)
                    {
                        if (j != slot)
                        {
                            if (player.Items[j] == itemID)
                            {
                                lockedElsewhere = !AttemptDeselectItem(playerIndex, j);
                                break;
                            }
                        }
                    }

                    if (!lockedElsewhere)
                    {

                        Scene.PlayerPanels.SetEquipment(playerIndex, slot,
                            Scene.DataManager.ItemSettings[itemID].IconFrame);

                        player.Items[slot] = itemID;

                        selected = true;

                        Scene.RefreshReadyState();

                        // Any successful pick, including one made by the defaults loop, clears the
                        // flag, so AttemptSelectDefaultItems sets it again after its loop.
                        defaultsSelected[pi] = false;
                    }
                }
            }
            // else, invalid entry

            return selected;
        }

        public void AttemptSelectDefaultItems(PlayerIndex playerIndex, int charId)
        {
            // selected after item selection
            // assorted items

            if (Scene.Choices.Mode == ChoicesMode.Story)
            {
                int sel = (int)playerIndex;
                ChoicesPlayer player = Scene.Choices.PlayerChoices[sel];

                // Defaults are applied again only if they were the last thing applied or if all
                // three slots are empty, so a player's own picks are not overwritten.
                if (defaultsSelected[sel]
                    || (player.Items[0] < 0 && player.Items[1] < 0
                        && player.Items[2] < 0))
                {
                    BefuddledBearsSettings.SettingsCharacter settChar;
                    settChar = Scene.DataManager.CharacterSettings[charId];

                    // Slot i advances only on a successful pick, so failing defaults are skipped.
                    // For example, defaults {4, 99, 7, 2} fill slot 0 with 4, skip 99, then put 7
                    // in slot 1 and 2 in slot 2. If slot i refuses, later defaults keep trying
                    // that same slot.
                    for (int i = 0, j = 0;
                        j < settChar.DefaultWeapons.Length && i < 3;
                        j++)
                    {
                        if (AttemptSelectItem(playerIndex, i,
                            settChar.DefaultWeapons[j]))
                        {
                            i++;
                        }
                    }

                    defaultsSelected[sel] = true;
                }
            }
        }

        public override void HandlePlayerActivationChange(PlayerIndex playerIndex, bool active)
        {
            if (active)
            {
                ChoicesPlayer player = Scene.Choices.PlayerChoices[(int)playerIndex];

                // match choices; if fail, no action - try/catch bad

                for (int i = 0; i < player.Items.Length; i++)
                {
                    // Every stored choice is applied again to the rejoining player's panels; empty
                    // or invalid entries are refused by AttemptSelectItem and leave nothing
                    // changed.
                    AttemptSelectItem(playerIndex, i, player.Items[i]);
                }
            }
        }

        // equipment panels

        public void AttemptSelectSlot(PlayerIndex playerIndex, int slot)
        {
            // Slot numbers outside 0 to 2 are ignored, leaving the active slot as it was.
            if (slot >= 0 && slot < 3)
            {
                Scene.PlayerPanels.SetEquipmentSelectedSlot(playerIndex, slot);
                activeSlots[(int)playerIndex] = slot;
            }
        }

        // other

        public override void UpdateSprites()
        {
        }

        public override void HandleTriggeredInput(PlayerIndex playerIndex,
            SceneCharSelectButton button,
            Vector2 cursorPosition, CursorHandle cursorOver)
        {
            switch (button)
            {
                case SceneCharSelectButton.Forward:
                    // Confirming over an item icon picks that item into the player's active slot,
                    // with a cancel sound when it is refused; confirming over an equipment slot
                    // makes that slot active.
                    if (cursorOver is SpritesetItems.CursorHandleIcon)
                    {
                        int sel = (int)playerIndex;
                        bool selected = AttemptSelectItem(playerIndex, activeSlots[sel],
                            ((SpritesetItems.CursorHandleIcon)cursorOver).ItemID);

                        if (selected)
                        {
                            Scene.AudioManager.SFXChoose.Play();
                        }
                        else
                        {
                            Scene.AudioManager.SFXCancel.Play();
                        }
                    }
                    else if (cursorOver is CursorHandleEquipment)
                    {
                        CursorHandleEquipment cursorHandle = (CursorHandleEquipment)cursorOver;
                        AttemptSelectSlot(playerIndex, cursorHandle.Slot);
                        Scene.AudioManager.SFXChoose.Play();
                    }
                    break;
                case SceneCharSelectButton.InventoryCycle:
                    CycleSlot(playerIndex);
                    Scene.AudioManager.SFXChoose.Play();
                    break;
            }
        }

        private void CycleSlot(PlayerIndex playerIndex)
        {
            // Wraps from slot 2 back to slot 0.
            AttemptSelectSlot(playerIndex, (activeSlots[(int)playerIndex] + 1) % 3);
        }

        public override void UpdateCursorOffset(Vector2 offset)
        {
            itemPanels.SetCursorOffset(offset);
        }
    }
}
