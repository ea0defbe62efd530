/*
 * Draws an unlock notice: a background, a framed icon, the player's badge with their gamertag, an
 * unlock line, a title message and, optionally, a marketplace image. LoadContent loads the shared
 * background, badge sheet and fonts, and a LoadIcon overload supplies the frame and icon for each
 * unlock. The setters fill in text and the player, and Reposition lays everything out around the
 * centre of the given bounds. Reposition reads the badge and tag sizes, so it should run after
 * SetPlayer and the string setters to get the right layout.
 */
using System;
using Dalvaria.Utils;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace BefuddledBears.StorySelect {
    class SpritesetUnlocked : DrawGroupBase {
        /// <summary>
        /// When true, Draw also draws the marketplace image.
        /// </summary>
        public bool ShowMarketplace;
        
        private ComponentTexture compFrame;
        private ComponentTexture compBG;
        private ComponentTexture compTrial;
        private ComponentSheetManual compIcon;
        private ComponentSheetManual compPlayer;
        private ComponentString compTag;
        private ComponentString compTitle;
        private ComponentString compUnlock;

        /// <summary>
        /// Frame names in the icon sheet, indexed by PlayerIndex One to Four as 0 to 3.
        /// </summary>
        private String[] PlayerFrames = new String[] {
            "player1",
            "player2",
            "player3",
            "player4"
        };
        
        public SpritesetUnlocked(int order, GameComponentSprites gcs) : base(order, gcs) {
            compFrame = new ComponentTexture();
            compBG = new ComponentTexture();
            compIcon = new ComponentSheetManual();
            compPlayer = new ComponentSheetManual();
            compTrial = new ComponentTexture();
            compTag = new ComponentString() { Color = Color.Black };
            compTitle = new ComponentString() { Color = Color.Black };
            compUnlock = new ComponentString() { Color = Color.Black };
        }

        public void LoadContent(SceneUnlocked scene) {
            compBG.Texture =  scene.Load<Texture2D>(@"Textures\Stories\unlock");
            compTrial.Texture = scene.Load<Texture2D>(@"Textures\Stories\unlockbuy");
            compPlayer.Sheet = scene.Load<SpriteSheet>(@"Sheets\Icons\Misc", true);

            compTag.Font = scene.Load<SpriteFont>(@"Fonts\Komika Display N", true);
            compTitle.Font = scene.Load<SpriteFont>(@"Fonts\Komika Axis", true);
            compUnlock.Font = scene.Load<SpriteFont>(@"Fonts\Komika Axis", true);
        }
        
        /// <summary>
        /// The frame comes from a standalone texture, and the icon comes from a named frame in a
        /// sheet.
        /// </summary>
        public void LoadIcon(SceneUnlocked scene, String fTex, String iSheet, String iFrame) {
            compFrame.Texture = scene.Load<Texture2D>(fTex);
            compIcon.Sheet = scene.Load<SpriteSheet>(iSheet);
            compIcon.FrameName = iFrame;
        }
        
        /// <summary>
        /// The frame is cut out of a sheet by taking the sheet's texture plus the source rectangle
        /// of the named frame.
        /// </summary>
        public void LoadIcon(SceneUnlocked scene, String fSheet, String fFrame, String iSheet, String iFrame) {
            SpriteSheet temp = scene.Load<SpriteSheet>(fSheet);
            compFrame.Texture = temp.Texture;
            compFrame.SourceRect = temp.SourceRectangle(fFrame);
            compIcon.Sheet = scene.Load<SpriteSheet>(iSheet);
            compIcon.FrameName = iFrame;
        }

        public void Reposition(ResizableRect bounds43i) {
            PositionableHelper.Anchor(compBG, PositionablePoint.MiddleCenter, bounds43i, PositionablePoint.MiddleCenter);
            PositionableHelper.Anchor(compFrame, PositionablePoint.MiddleCenter, bounds43i, PositionablePoint.MiddleCenter);
            // The icon is anchored to the frame rather than to the bounds, so the frame must be
            // placed first.
            PositionableHelper.Anchor(compIcon, PositionablePoint.MiddleCenter, compFrame, PositionablePoint.MiddleCenter);
            PositionableHelper.Anchor(compUnlock, PositionablePoint.TopCenter, bounds43i, PositionablePoint.MiddleCenter, new Vector2(0, -48));
            PositionableHelper.Anchor(compTitle, PositionablePoint.BottomCenter, bounds43i, PositionablePoint.MiddleCenter, new Vector2(0, 48));
            // Anchored to the title, so it follows wherever the title was placed.
            PositionableHelper.Anchor(compTrial, PositionablePoint.BottomCenter, compTitle, PositionablePoint.TopCenter, new Vector2(0, 8));
            
            // The badge and the tag form one row with an 8-pixel gap, centred as a whole.
            float FullWidth = compPlayer.Dimensions.X + 8.0f;
            // Example: a 32-pixel badge gives a width of 40, and with a 100-pixel tag the row
            // starts at -70; the badge covers -70 to -38 and the tag starts at -30, for a total
            // span of 140.
            float FullPos = -(FullWidth + compTag.Dimensions.X) / 2.0f;
            PositionableHelper.Anchor(compPlayer, PositionablePoint.TopLeft,
                bounds43i, PositionablePoint.MiddleCenter, new Vector2(FullPos, -96));
            // The tag's vertical offset takes half the badge height away from the row offset of
            // -96.
            PositionableHelper.Anchor(compTag, PositionablePoint.MiddleLeft,
                bounds43i, PositionablePoint.MiddleCenter,
                new Vector2(FullPos + FullWidth, -96 - compPlayer.Dimensions.Y/2));
        }
        
        public void SetPlayer(PlayerIndex pindex, BefuddledBears.Common.GCBBPlayers gcp) {
            compPlayer.FrameName = PlayerFrames[(int)pindex];
            // The tag is set only for a signed-in player with a gamer object; otherwise it keeps
            // its previous string.
            if (gcp.IsPlayerSignedIn(pindex)) {
                SignedInGamer Player = gcp.GetSignedInGamer(pindex);
                if (Player != null) {
                    compTag.String = Player.Gamertag;
                }
            }
        }

        public void SetUnlockString(String str) {
            compUnlock.String = str;
        }
        
        public void SetMessage(String message) {
            compTitle.String = message;
        }

        /// <summary>
        /// Drawing runs in a fixed order: background first, then the optional marketplace image,
        /// the icon before the frame, then the badge and the texts.
        /// </summary>
        public override void Draw() {
            SpriteManager.DrawComponent(compBG);
            if (ShowMarketplace) {
                SpriteManager.DrawComponent(compTrial);
            }
            SpriteManager.DrawComponent(compIcon);
            SpriteManager.DrawComponent(compFrame);
            SpriteManager.DrawComponent(compPlayer);
            SpriteManager.DrawComponent(compUnlock);
            SpriteManager.DrawComponent(compTitle);
            SpriteManager.DrawComponent(compTag);
        }
    }
}
