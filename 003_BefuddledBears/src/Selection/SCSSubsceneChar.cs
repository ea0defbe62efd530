/*
 * Manages the character-selection page of the character select scene: it builds the portrait grid
 * and keeps each player's character choice in line with unlock state. A fixed table maps each
 * character id to a display slot, and textures, portraits and unlock flags are all indexed by that
 * slot. A selection attempt on a locked character is remembered per player, so RefreshUnlockables
 * can apply it once the character unlocks. Locking a character does the reverse: it clears that
 * character from any player holding it and keeps it as their pending request. Each selection
 * change ends by asking the scene to recheck its ready state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvaria.Utils;
using Dalvaria.Sprites;
using Dalvaria.Cursor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using BefuddledBearsSettings;
using SpriteSheetRuntime;
using BefuddledBears.Common;

namespace BefuddledBears.Selection {
    public class SCSSubsceneChar : SCSSubsceneBase {
        /// <summary>
        /// Inverts the display-order array into an id-to-slot lookup; for example, id 11 is at
        /// index 0, so it maps to slot 0, and id 0 maps to slot 1.
        /// </summary>
        private static Dictionary<int, int> MakeCharIDDictionary() {
            Dictionary<int, int> d = new Dictionary<int, int>();
            int[] arr = new int[] { 11, 0, 7, 6, 10, 1, 2, 3, 9, 8, 5, 4 };
            for(int i = 0; i < arr.Length; ++i) {
                d[arr[i]] = i;
            }
            return d;
        }

        /// <summary>
        /// Built once and shared; its keys are ids 0 to 11, so Count is 12.
        /// </summary>
        private static Dictionary<int, int> charMap = MakeCharIDDictionary();

        private SpritesetChars charPortraits;
        private Texture2D[] charTextures;
        /// <summary>
        /// The last character each player asked for, whether or not it was granted; -1 means no
        /// request.
        /// </summary>
        private int[] requestedChar;
        /// <summary>
        /// Unlock state indexed by display slot, as of the last refresh.
        /// </summary>
        private bool[] wasUnlocked;
                           
        public SCSSubsceneChar(SceneCharSelect scene) : base(scene) {
            charPortraits = new SpritesetChars(0, Scene.SpriteManager, Scene.CursorManager, 10, charMap.Count);
            charPortraits.FrameSheet = Scene.Load<SpriteSheet>(@"Sheets\Selection\CharFrame");
            charPortraits.NameSheet = Scene.Load<SpriteSheet>(@"Sheets\Selection\CharNames");
            charPortraits.PortraitSheet = Scene.Load<SpriteSheet>(@"Sheets\Selection\CharPortraits");

            charTextures = new Texture2D[charMap.Count];
            // Treats settings index i as character id i and stores the results at that id's
            // display slot.
            for (int i = 0; i < charMap.Count; ++i) {
                var newPos = charMap[i];
                SettingsCharacter charInfo = scene.DataManager.CharacterSettings[i];

                charTextures[newPos] = Scene.Load<Texture2D>(@"Textures\Selection\Characters\" + charInfo.IconFrame);

                charPortraits.MatchSettings(newPos, charInfo);
                // Every portrait starts locked, matching wasUnlocked, so the first refresh unlocks
                // whatever is currently available.
                charPortraits.SetUnlocked(newPos, false);
            }

            requestedChar = new int[Scene.PlayerManager.MaxPlayers];
            for (int i = 0; i < requestedChar.Length; ++i) {
                requestedChar[i] = -1;
            }

            wasUnlocked = new bool[charMap.Count];
            for (int i = 0; i < wasUnlocked.Length; ++i) {
                wasUnlocked[i] = false;
            }

            Scene.CameraStrata.AddDrawGroup(charPortraits);
            for (int i = 0; i < scene.DataManager.CharacterSettings.Length; ++i) {
                scene.LoadParse(scene.DataManager.CharacterSettings[i].DescriptionID);
            }
        }

        public override void Dispose() {
            charPortraits.Dispose();
        }

        public override void Activate() {
            base.Activate();
            charPortraits.SetCursorActive(true);
        }

        public override void Inactivate() {
            base.Inactivate();
            charPortraits.SetCursorActive(false);
        }

        public override void RefreshSpritePositions(ResizableRect screenBounds,
        ResizableRect sceneBounds) {
            charPortraits.PositionSprites(sceneBounds);
        }
        
        public override void UpdateSprites() {

        }

        public override void UpdateCursorOffset(Vector2 offset) {
            charPortraits.SetCursorOffset(offset);
        }
        
        public override void RefreshUnlockables() {
            // Only characters whose lock state changed since the last call are handled, so calling
            // this repeatedly has no further effect.
            foreach(KeyValuePair<int, int> entry in charMap) {
                int key = entry.Key;
                int pos = entry.Value;
                bool nowUnlocked = Scene.UnlockedLists.IsCharacterUnlocked(key);
                if(nowUnlocked != wasUnlocked[pos]) {
                    wasUnlocked[pos] = nowUnlocked;
                    charPortraits.SetUnlocked(pos, nowUnlocked);

                    for (int i = 0; i < Scene.PlayerManager.MaxPlayers; ++i) {
                        ChoicesPlayer pc = Scene.Choices.PlayerChoices[i];
                        if (!nowUnlocked) {
                            // A negative CharacterID means no character is chosen, so those
                            // players are never deselected here.
                            if (pc.CharacterID >= 0 && pc.CharacterID == key) {
                                DeselectCharacter((PlayerIndex)i);
                            }
                        } else {
                            // Restores a selection that was asked for earlier, or one saved by
                            // DeselectCharacter when the character was locked.
                            if (requestedChar[i] == key) {
                                AttemptSelectCharacter((PlayerIndex)i, key);
                            }
                        }
                    }
                }
            }
        }

        public void DeselectCharacter(PlayerIndex playerIndex) {
            int i = (int)playerIndex;
            Scene.PlayerPanels.SetCharacterVisible(playerIndex, false);

            ChoicesPlayer pc = Scene.Choices.PlayerChoices[i];
            // The current id is saved as the pending request before it is cleared, so a later
            // unlock of the same character gives it back.
            requestedChar[i] = pc.CharacterID;
            pc.CharacterID = -1;
            Scene.RefreshReadyState();
        }

        /// <summary>
        /// Returns true only for a known, unlocked id; an unknown id such as -1 changes nothing
        /// except the ready check.
        /// </summary>
        public bool AttemptSelectCharacter(PlayerIndex playerIndex, int charId) {
            int i = (int)playerIndex;
            bool retVal = false;
            if (charMap.ContainsKey(charId)) {
                // The request is recorded even when the character is locked, so RefreshUnlockables
                // can complete it later.
                requestedChar[i] = charId;
                if (Scene.UnlockedLists.IsCharacterUnlocked(charId)) {
                    Scene.PlayerPanels.SetCharacterTexture(playerIndex, charTextures[charMap[charId]]);
                    Scene.Choices.PlayerChoices[i].CharacterID = charId;
                    ((SCSSubsceneItem)Scene.Subscenes[(int)SceneCharSelectMode.Items]).
                        AttemptSelectDefaultItems(playerIndex, charId);
                    Scene.PlayerPanels.SetCharacterVisible(playerIndex, true);
                    retVal = true;
                }
            }
            // Runs on every path, including failed attempts.
            Scene.RefreshReadyState();
            return retVal;
        }
        
        public override void HandlePlayerActivationChange(PlayerIndex playerIndex, bool active) {
            if(active) {
                // Reapplies the stored choice when a player joins; with no stored choice the id is
                // -1 and the attempt does nothing.
                AttemptSelectCharacter(playerIndex, Scene.Choices.PlayerChoices[(int)playerIndex].CharacterID);
            }
        }
        
        public override void HandleTriggeredInput(PlayerIndex playerIndex, SceneCharSelectButton button, Vector2 cursorPos, CursorHandle cursorOver) {
            // Only the Forward button pressed over a portrait handle counts; the sound then
            // reports whether the selection succeeded.
            if(cursorOver is SpritesetChars.CursorHandlePortrait && button == SceneCharSelectButton.Forward) {
                if(AttemptSelectCharacter(playerIndex, ((SpritesetChars.CursorHandlePortrait)cursorOver).CharID)) {
                    Scene.AudioManager.SFXChoose.Play();
                } else {
                    Scene.AudioManager.SFXCancel.Play();
                }
            }
        }
    }
}
