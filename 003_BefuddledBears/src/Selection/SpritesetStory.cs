/*
 * Shows a story act's selection page: a title, a fancy-text description and rows of objectives
 * that alternate between the left and right sides. The calls go in order: the constructor, then
 * LoadContent, which loads fonts and sheets and creates the text drawer, then MatchSettings, which
 * sets the description parse. MatchObjective runs once per row, then Position, which lays out the
 * title and stacks the rows below the measured description, and finally Draw. Position reads the
 * active parse, so MatchSettings must run before it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Sprites;
using Dalvaria.Cursor;
using SpriteSheetRuntime;
using BefuddledBears.Common;

namespace BefuddledBears.Selection
{
    public class SpritesetStory : DrawGroupBase
    {
        #region Fields (7)

        private static Vector2 DiffStart = new Vector2(-64, 420);
        private static Vector2 DiffIncr = new Vector2(64, 0);
        /// <summary>
        /// The description's origin relative to the bounds. Its Y value is also the base from which
        /// the objective rows are placed.
        /// </summary>
        private static Vector2 TextStart = new Vector2(64, 128);
        /// <summary>
        /// Each objective row sits 28 pixels below the previous one.
        /// </summary>
        private static Vector2 ObjIncr = new Vector2(0, 28);

        private ComponentString compTitle;
        private FancyTextDrawer textDrawer;
        private SpritesetStoryObjective[] sprtObjs;
        #endregion Fields

        #region Constructors (1)

        public SpritesetStory(int order, GameComponentSprites gcs,
            int corder, CursorManager cman,
            int numObjs)
            : base(order, gcs)
        {
            compTitle = new ComponentString()
            {
                Color = Color.Black
            };
            sprtObjs = new SpritesetStoryObjective[numObjs];
            int i;
            for (i = 0; i < numObjs; i++)
            {
                // Rows alternate sides: even indices go on the left and odd ones on the right.
                sprtObjs[i] = new SpritesetStoryObjective()
                {
                    LeftSide = (i % 2) == 0
                };

            }
        }

        #endregion Constructors

        #region Methods (11)

        // Public Methods (6) 

        public void LoadContent(SceneBBBase scene)
        {
            compTitle.Font = scene.Load<SpriteFont>(
                @"Fonts\Komika Axis", true);
            // The text drawer only exists after this call, and MatchSettings and Position both
            // dereference it.
            textDrawer = FancyTextDrawer.CreateStandardDrawer(scene);

            var objFont = scene.Load<SpriteFont>(
                @"Fonts\Komika Display N", true);
            var objFrame = scene.Load<SpriteSheet>(
                @"Sheets\Selection\StoryObjective");
            var objIcons = scene.Load<SpriteSheet>(
                @"Sheets\Icons\Misc", true);

            for (int i = 0; i < sprtObjs.Length; i++)
            {
                // All rows share the same font and sheets.
                sprtObjs[i].SetContent(objFont, objFrame, objIcons);
            }
        }


        public void SetObjPlayer(int pindex)
        {
            for (int i = 0; i < sprtObjs.Length; i++)
            {
                // Selects frame number pindex from the objective frame sheet for every row.
                sprtObjs[i].CompFrame.FrameIndex = pindex;
            }
        }

        public void MatchSettings(DataSettingsManager data,
            BefuddledBearsSettings.SettingsStoryAct set)
        {
            compTitle.String = set.SelectionTitle;
            // Builds a new parse on each call, replacing the previous description.
            textDrawer.ActiveParse = new FancyTextParse(textDrawer,
                    data.FancyDescriptions[set.FancyDescriptionID]);
        }

        public void MatchObjective(int i, string icon, string text)
        {
            sprtObjs[i].Set(icon, text);
        }

        public void Position(ResizableRect bounds43i)
        {
            PositionableHelper.Anchor(compTitle,
                PositionablePoint.Top,
                bounds43i, PositionablePoint.Top,
                new Vector2(0, 64));

            textDrawer.Origin = TextStart + bounds43i.Position;
            // Leaves 64 pixels on each side: TextStart.X is 64, and 128 is subtracted from the
            // width.
            textDrawer.JustifyWidth = bounds43i.Dimensions.X - 128;
            // Refreshed before MaxDimensions is read, so the height below reflects the new width.
            textDrawer.ActiveParse.RefreshPositions();

            // With a description 200 tall, rows start at y = 128 + 200 + 32 = 360, and row i sits
            // at 360 + 28 * i, 64 in from the edge.
            Vector2 start = new Vector2(64, TextStart.Y +
                textDrawer.ActiveParse.MaxDimensions.Y + 32);
            for (int i = 0; i < sprtObjs.Length; i++)
            {
                sprtObjs[i].Position(bounds43i,
                    start + i * ObjIncr);
            }
        }

        #endregion Methods

        #region Methods (5)

        // Public Methods (1) 

        public override void Draw()
        {
            // Draws the title and text first, then every frame, icon and string layer in turn, so
            // icons and strings sit on top of the frames.
            SpriteManager.DrawComponent(compTitle);
            textDrawer.DrawAll(SpriteManager);
            for (int i = 0; i < sprtObjs.Length; i++)
            {
                SpriteManager.DrawComponent(sprtObjs[i].CompFrame);
            }
            for (int i = 0; i < sprtObjs.Length; i++)
            {
                SpriteManager.DrawComponent(sprtObjs[i].CompIcon);
            }
            for (int i = 0; i < sprtObjs.Length; i++)
            {
                SpriteManager.DrawComponent(
                    sprtObjs[i].CompString);
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// One objective row: a frame, an icon centred on it and a caption beside it.
    /// </summary>
    class SpritesetStoryObjective
    {
        public ComponentSheetManual CompFrame;
        public ComponentSheetManual CompIcon;
        public ComponentString CompString;

        public bool LeftSide = true;

        public SpritesetStoryObjective()
        {
            CompFrame = new ComponentSheetManual();
            CompIcon = new ComponentSheetManual();
            CompString = new ComponentString()
            {
                Color = Color.Black
            };
        }

        internal void SetContent(SpriteFont objFont, SpriteSheet objFrame,
            SpriteSheet objIcons)
        {
            CompFrame.Sheet = objFrame;
            CompIcon.Sheet = objIcons;
            CompString.Font = objFont;
        }

        internal void Position(ResizableRect bounds43i, Vector2 pos)
        {
            // Left rows hang from the bounds' top-left corner, with the caption 4 pixels right of
            // the frame. Right rows mirror this from the top-right corner by negating X, with the
            // caption ending 4 pixels left of the frame.
            if (LeftSide)
            {
                PositionableHelper.Anchor(CompFrame,
                    PositionablePoint.TopLeft,
                    bounds43i, PositionablePoint.TopLeft, pos);
                PositionableHelper.Anchor(CompString,
                    PositionablePoint.Left,
                    CompFrame, PositionablePoint.Right,
                    new Vector2(4, 0));
            }

            else 
            {
                PositionableHelper.Anchor(CompFrame,
                    PositionablePoint.TopRight,
                    bounds43i, PositionablePoint.TopRight,
                    new Vector2(-pos.X, pos.Y));
                PositionableHelper.Anchor(CompString,
                    PositionablePoint.Right,
                    CompFrame, PositionablePoint.Left,
                    new Vector2(-4, 0));
            }
            // On both sides the icon is centred on the frame.
            PositionableHelper.Anchor(CompIcon,
                PositionablePoint.Center,
                CompFrame, PositionablePoint.Center);
        }

        public void Set(string icon, string text)
        {
            CompIcon.FrameName = icon;
            CompString.String = text;
        }
    }
}
