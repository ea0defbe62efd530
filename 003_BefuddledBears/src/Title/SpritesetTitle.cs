/*
 * Builds and draws the title screen: a background, six menu buttons stacked down the right side,
 * and a marketplace button above them. Each SpriteTitleButton pairs a highlightable sprite with a
 * cursor handle. LoadContent gives every sprite the title sheet, Reposition lays out the sprites
 * and then fits each handle to its sprite, and Draw renders them. Handles start inactive and are
 * switched on through CursorInteractive and MarketplaceVisible.
 */
using System.Linq;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Dalvaria.Cursor;

namespace BefuddledBears.Title
{
    /// <summary>
    /// Graphical object representing the title screen: background and menu buttons.
    /// </summary>
    class SpritesetTitle : DrawGroupBase
    {
        public bool MarketplaceVisible
        {
            get { return marketVis; }
            // The field starts true while the handle starts inactive, so the marketplace button is
            // drawn but not clickable until this setter runs.
            set { marketVis = value; marketButton.Chandle.Active = value; }
        }
        private bool marketVis = true;

        public bool CursorInteractive
        {
            // Switches only the six main buttons; the marketplace handle is left to
            // MarketplaceVisible.
            set { for (var i = 0; i < buttons.Length; i++) { buttons[i].Chandle.Active = value; } }
        }

        Dalvaria.Sprites.ComponentTexture compBG;
        SpriteTitleButton[] buttons;
        SpriteTitleButton marketButton;

        const int buttonGap = 8;

        public SpritesetTitle(int order, GameComponentSprites gcs, int corder, CursorManager cman)
            : base(order, gcs)
        {
            // create components
            this.compBG = new ComponentTexture();

            // Button i maps to TitleButton value i, so the first six enum values are the menu
            // entries.
            this.buttons = new SpriteTitleButton[6];
            for (var i = 0; i < this.buttons.Length; i++)
            {
                this.buttons[i] = new SpriteTitleButton(corder, cman, i);
            }

            this.marketButton = new SpriteTitleButton(corder, cman, (int)TitleButton.Marketplace);
        }

        public void LoadContent(SceneTitle scene)
        {
            // load spritesheet (from Content)
            var sheet = scene.Load<SpriteSheet>("Sheets\\Title");

            // assign sheet for each button
            for (var i = 0; i < this.buttons.Length; i++)
            {
                this.buttons[i].CompButton.Sheet = sheet;
            }
            this.marketButton.CompButton.Sheet = sheet;

            // load bg texture
            this.compBG.Texture = scene.Load<Texture2D>("Textures\\BG\\title");
        }

        static Vector2 ButtonRightOffset = new Vector2(0f, 128f);

        public void Reposition(ResizableRect bounds43i)
        {
            PositionableHelper.Anchor(this.compBG, PositionablePoint.Center, bounds43i, PositionablePoint.Center);

            // reposition each button (stacked downwards, with a gap between them)
            var buttonHeight = this.buttons[0].CompButton.Dimensions.Y + buttonGap;
            // Every button is placed using button 0's height plus the gap, starting 128 below the
            // top-right corner. A height of 64 gives steps of 72.
            for (var i = 0; i < this.buttons.Length; i++)
            {
                PositionableHelper.Anchor(this.buttons[i].CompButton, PositionablePoint.TopRight, bounds43i, PositionablePoint.TopRight,
                  ButtonRightOffset + new Vector2(0f, buttonHeight * i));
                // The handle is fitted after the sprite moves, so the cursor area matches where
                // the button is drawn.
                this.buttons[i].Chandle.WrapToPositionable(this.buttons[i].CompButton);
            }

            // above first
            PositionableHelper.Anchor(this.marketButton.CompButton, PositionablePoint.BottomCenter, this.buttons[0].CompButton, PositionablePoint.TopCenter,
              new Vector2(0f, -buttonGap));
            // The marketplace button is anchored to button 0, so it has to be placed after the
            // loop has moved that button.
            this.marketButton.Chandle.WrapToPositionable(this.marketButton.CompButton);
        }

        public override void Draw()
        {
            // background
            this.SpriteManager.DrawComponent(this.compBG);

            for (var i = 0; i < this.buttons.Length; i++)
            {
                this.SpriteManager.DrawComponent(this.buttons[i].CompButton);
            }
            if (this.marketVis)
            {
                this.SpriteManager.DrawComponent(this.marketButton.CompButton);
            }
        }

        public ResizableRect ButtonRect(int index)
        {
            // Indexes only the six main buttons and returns that button's cursor handle as its
            // rectangle.
            return this.buttons[index].Chandle;
        }
    }

    class SpriteTitleButton
    {
        public ComponentHighlight CompButton;
        public CHandleTitleButton Chandle;

        public SpriteTitleButton(int corder, CursorManager cman, int i)
        {
            // Frames come in pairs on the sheet: index 2i is the normal frame and 2i+1 the
            // highlighted one, so button 2 uses frames 4 and 5.
            this.CompButton = new ComponentHighlight
            {
                NormalIndex = i * 2,
                HighlitIndex = i * 2 + 1
            };

            this.Chandle = new CHandleTitleButton(cman)
            {
                CursorOrder = corder,
                Highlightable = this.CompButton,
                Button = (TitleButton)i,
                Active = false
            };
        }
    }

    class CHandleTitleButton : CursorHandle
    {
        public TitleButton Button;

        public CHandleTitleButton(CursorManager cman) : base(cman) { }
    }
}
