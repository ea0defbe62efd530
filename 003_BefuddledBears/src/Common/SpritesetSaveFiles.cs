/*
 * Shows a short notice, an icon plus text, when a player's settings or the global settings are
 * saved, loaded or defaulted, or when saving is disabled. The event handlers only raise flags in
 * per-slot arrays, where slots 0 to MaxPlayers-1 are players and the last slot is the global
 * settings. Update later picks one pending flag at a time and shows it for DisplayTime seconds
 * before moving on. Point and Bounds43i must be set, and LoadContent must have run, before any
 * notice appears.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using Dalvaria.Savefiles;

namespace BefuddledBears.Common
{
    public class SpritesetSaveFiles : DrawGroupStrata, IPlayerEventWatcher, IGlobalSettingsWatcher
    {
        private static float DisplayTime = 2f;

        private GCBBPlayers playerManager;
        private GCGlobalSettings highScores;
        private TimeGradient timer;

        /// <summary>
        /// Pending-notice flags, one per slot; because they are booleans, repeated events of one
        /// kind collapse into a single notice.
        /// </summary>
        private bool[] saved;
        private bool[] saveDisabled;
        private bool[] useDefault;
        private bool[] updated;
        private ComponentString compString;
        private ComponentSheetManual compIcon;
        private bool visible;
        private ResizableRect centering;

        private int scoreNum;

        /// <summary>
        /// Icon frame per slot; with four players, slot 4 is the global slot and shows the score
        /// icon, and MaxPlayers above four would leave a slot without a frame.
        /// </summary>
        private static string[] PlayerFrames = new string[]
        {
            "player1", "player2", "player3", "player4",
            "score"
        };

        public PositionablePoint Point;
        public ResizableRect Bounds43i;

        public SpritesetSaveFiles(int order, GameComponentSprites sm, 
            GCBBPlayers pm, GCGlobalSettings hsm)
            : base (order, sm)
        {
            playerManager = pm;
            highScores = hsm;
            compString = new ComponentString()
            {
                Color = Color.Black
            };
            compIcon = new ComponentSheetManual();
            centering = new ResizableRect();
            timer = new TimeGradient();

            int n = pm.MaxPlayers + 1;
            scoreNum = n - 1;
            saved = new bool[n];
            saveDisabled = new bool[n];
            useDefault = new bool[n];
            updated = new bool[n];
            int i;
            for (i = 0; i < n; i++)
            {
                saved[i] = false;
                saveDisabled[i] = false;
                useDefault[i] = false;
                updated[i] = false;
            }

            // Registers with both event sources so their handlers can queue notices.
            pm.EventWatchers.Add(this);
            hsm.EventWatchers.Add(this);
        }

        public void LoadContent(ContentManager globalContent)
        {
            compString.Font = globalContent.Load<SpriteFont>("Fonts\\Komika Display N");
            compIcon.Sheet = globalContent.Load<SpriteSheetRuntime.SpriteSheet>("Sheets\\Icons\\Misc");
        }

        public void RefreshPosition()
        {
            Vector2 stringDim = compString.Dimensions;
            Vector2 iconDim = compIcon.Dimensions;
            // The group is as wide as the text plus the icon plus 8, and as tall as the icon: a
            // 120-wide text and a 32x32 icon give 160x32.
            centering.Dimensions = new Vector2(
                stringDim.X + iconDim.X + 8, 
                iconDim.Y);

            // The group is placed at Point within Bounds43i, then the icon is pinned to its
            // top-left and the text to its bottom-right, so the gap of 8 falls between them.
            PositionableHelper.Anchor(centering, Point, Bounds43i, Point);
            PositionableHelper.Anchor(compIcon, PositionablePoint.TopLeft, centering, PositionablePoint.TopLeft);
            PositionableHelper.Anchor(compString, PositionablePoint.BottomRight, centering, PositionablePoint.BottomRight);
        }

        public void HandlePlayerEvent(PlayerEvent type, PlayerIndex pindex)
        {
            switch (type)
            {
                case PlayerEvent.SettingsSave: 
                    saved[(int)pindex] = true;
                    break;
                case PlayerEvent.DisableSaves:
                    saveDisabled[(int)pindex] = true;
                    break;
                case PlayerEvent.UseDefaultSettings:
                    useDefault[(int)pindex] = true;
                    break;
                case PlayerEvent.SettingsUpdate:
                    // Updates are noted only for active players.
                    if (playerManager.IsPlayerActive(pindex))
                        updated[(int)pindex] = true;
                    break;
                default:
                    break;
            }
        }

        public void HandleGlobalSettingsEvent(GlobalSettingsEvent type)
        {
            switch (type)
            {
                case GlobalSettingsEvent.DisableSaving:
                    saveDisabled[scoreNum] = true;
                    break;
                case GlobalSettingsEvent.Save:
                    saved[scoreNum] = true;
                    break;
                case GlobalSettingsEvent.Update:
                    updated[scoreNum] = true;
                    break;
                case GlobalSettingsEvent.UsingDefault:
                    useDefault[scoreNum] = true;
                    break;
                default:
                    break;
            }
        }

        private void SetText(int pindex, string text)
        {
            compString.String = text;
            compIcon.FrameName = PlayerFrames[pindex];
            // Repositions on every notice, since the text width changes with the message.
            RefreshPosition();
            timer.Start(DisplayTime);
            visible = true;
        }
        private int ProcessFirst(bool[] arr)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                // Clears the flag it returns, so each pending notice is shown once; the lowest
                // slot wins, so players come before the global settings.
                if (arr[i])
                {
                    arr[i] = false;
                    return i;
                }
            }
            return -1;
        }
        public void Update(GameTime time)
        {
            bool finished = timer.Update(time);
            // A new notice is chosen only when the timer is no longer running, in the order
            // disabled, default, saved, loaded. For example, player 2 saved plus a global update
            // shows "Settings saved" for slot 1 first, then "Settings loaded" for the global slot.
            if (finished || !timer.IsInProgress())
            {
                int pindex;
                if ((pindex = ProcessFirst(saveDisabled)) >= 0)
                {
                    SetText(pindex, "Saving disabled");
                }
                else if ((pindex = ProcessFirst(useDefault)) >= 0)
                {
                    SetText(pindex, "Default settings created");
                }
                else if ((pindex = ProcessFirst(saved)) >= 0)
                {
                    SetText(pindex, "Settings saved");
                }
                else if ((pindex = ProcessFirst(updated)) >= 0)
                {
                    SetText(pindex, "Settings loaded");
                }
                else
                {
                    // With nothing pending, the notice is hidden.
                    visible = false;
                }
            }
        }

        public override void Draw()
        {
            if (visible)
            {
                SpriteManager.DrawComponent(compIcon);
                SpriteManager.DrawComponent(compString);
            }
        }
    }
}
