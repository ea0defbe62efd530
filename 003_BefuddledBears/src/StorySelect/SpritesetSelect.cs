/*
 * Draws the story selection screen: one column per story, plus a menu graphic and a subtitle line.
 * Each column has a title header and eleven act icons, each with a frame and a cursor handle.
 * SpritesetSelect loads each column's sheets from the story settings with the same index and lays
 * the columns out side by side. It shows only the stories the unlock list allows, marks their acts
 * locked or unlocked, and turns on cursor handles only in the visible, active column.
 * CursorHandleAct carries the story and act numbers of the icon it wraps. StorySpacing, StoryWidth
 * and SubtitleYOffset must be set before Position and PositionSubtitle use them.
 */
using System;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Dalvaria.Cursor;
using BefuddledBears.Common;
using SpriteSheetRuntime;
using BefuddledBearsSettings;

namespace BefuddledBears.StorySelect
{
    class SpritesetSelect : DrawGroupBase
    {
        public ComponentHighlight CompMenu;
        private ComponentString compName;

        private SpritesetSelectStory[] spriteStories;
        public float StorySpacing, StoryWidth;
        public float SubtitleYOffset;

        public SpritesetSelect(int order, GameComponentSprites gcs, int cursorOrder, CursorManager cman,
            int numStories)
            : base(order, gcs)
        {
            // Every column is built up front, and all its act cursor handles share cursorOrder.
            spriteStories = new SpritesetSelectStory[numStories];
            for (int i = 0; i < numStories; i++)
                spriteStories[i] = new SpritesetSelectStory(cursorOrder, cman);

            CompMenu = new ComponentHighlight()
            {
                NormalName = "menu",
                HighlitName = "menu-HL"
            };

            compName = new ComponentString() { Color = Color.Black };
        }

        public void LoadContent(SceneStorySelect scene)
        {
            CompMenu.Sheet = scene.Load<SpriteSheet>("Sheets\\Stories\\Menu");
            compName.Font = scene.Load<SpriteFont>("Fonts\\Komika Axis", true);
            var actFrame = scene.Load<Texture2D>("Textures\\Stories\\actFrame");

            // Column i takes StorySettings[i], so StorySettings must hold at least as many entries
            // as there are columns.
            for (int i = 0; i < spriteStories.Length; i++)
            {
                spriteStories[i].SetContent(
                    scene.Load<SpriteSheet>(scene.DataManager.StorySettings[i].TitleSheet),
                    scene.Load<SpriteSheet>(scene.DataManager.StorySettings[i].ActSheet),
                    actFrame);
                spriteStories[i].MatchSettings(scene.DataManager.StorySettings[i]);
            }
        }

        public void Position()
        {
            for (int i = 0; i < spriteStories.Length; i++)
            {
                // Columns start at x = (StorySpacing + StoryWidth) * i; with spacing 20 and width
                // 300, column 2 starts at 640.
                spriteStories[i].Position(new Vector2((StorySpacing + StoryWidth) * i, 0),
                    StoryWidth);
            }

            // The menu's bottom point sits at x = -StorySpacing, to the left of the first column,
            // and at y = 288.
            PositionableHelper.Anchor(CompMenu, PositionablePoint.Bottom,
                new Vector2(-StorySpacing, 288));
        }

        public void RefreshUnlockables(UnlockedList ulist)
        {
            for (int i = 0; i < spriteStories.Length; i++)
            {
                spriteStories[i].Visible = ulist.IsStoryUnlocked(i);
                // Cursor state is refreshed for every story, so a hidden story's handles switch
                // off at once; act locks are updated only for visible stories.
                spriteStories[i].RefreshCursorActive();

                if (spriteStories[i].Visible)
                {
                    for (int j = 0; j < spriteStories[i].NumActs; j++)
                    {
                        spriteStories[i].SetActUnlocked(j, ulist.IsActUnlocked(i, j));
                    }
                }
            }
        }

        public void SetCursor(int activeStory, Vector2 cursorOffset)
        {
            for (int i = 0; i < spriteStories.Length; i++)
            {
                spriteStories[i].SetCursorOffset(cursorOffset);
                // Only the chosen story's handles can become active, and RefreshCursorActive also
                // requires the column to be Visible.
                spriteStories[i].Active = (activeStory == i);
                spriteStories[i].RefreshCursorActive();
            }
        }

        public void SetSubtitle(string title)
        {
            compName.String = title;
            // The origin is moved to the top center after the text changes, so the new string
            // stays centered on its position.
            PositionableHelper.SnapOrigin(compName, PositionablePoint.TopCenter);
        }
        
        public void PositionSubtitle(int story)
        {
            // Centers the subtitle over a column: spacing 20, width 300 and story 1 give x = 320 +
            // 150 = 470.
            compName.Position = new Vector2(
                (StorySpacing + StoryWidth) * story + StoryWidth / 2,
                SubtitleYOffset);
        }

        public override void Draw()
        {
            // Drawn in three passes over the visible stories, so every header is drawn before any
            // icon and every icon before any frame; the menu and subtitle come last.
            for (int i = 0; i < spriteStories.Length; i++)
                if (spriteStories[i].Visible)
                    spriteStories[i].DrawHeader(SpriteManager);
            for (int i = 0; i < spriteStories.Length; i++)
                if (spriteStories[i].Visible)
                    spriteStories[i].DrawIcons(SpriteManager);
            for (int i = 0; i < spriteStories.Length; i++)
                if (spriteStories[i].Visible)
                    spriteStories[i].DrawFrames(SpriteManager);

            SpriteManager.DrawComponent(CompMenu);
            SpriteManager.DrawComponent(compName);
        }
    }

    class SpritesetSelectStory
    {
        private ComponentSheetManual compHeader;

        private SpriteAct[] spriteActs;

        public bool Visible;
        public bool Active;

        public SpritesetSelectStory(int cursorOrder, CursorManager cman)
        {
            compHeader = new ComponentSheetManual();

            // Every story has eleven act slots whatever its act count. MatchSettings fills as many
            // as the settings list, and the rest keep Story and Act at 0.
            spriteActs = new SpriteAct[11];
            for (int i = 0; i < spriteActs.Length; i++)
            {
                spriteActs[i] = new SpriteAct(cursorOrder, cman);
            }
        }

        /// <summary>
        /// The offsets are computed once and shared by all columns.
        /// </summary>
        private static readonly Vector2[] ActPositions = MakeActPositions();

        public void SetContent(SpriteSheet header, SpriteSheet acts, Texture2D frame)
        {
            compHeader.Sheet = header;

            foreach (var s in spriteActs)
            {
                s.SetContent(acts, frame);
            }
        }

        public void MatchSettings(SettingsStory story)
        {
            compHeader.FrameName = story.TitleFrame;

            for (int i = 0; i < story.Acts.Length; i++ )
            {
                spriteActs[i].MatchSettings(story.ID, i, story.Acts[i]);
            }
        }

        /// <summary>
        /// Offsets are measured from the column's center x at y 576. Acts 0 to 5 form a top row at
        /// y -258, with x from -180 to 180 in steps of 72. Act 6 sits alone at (0,-186). Acts 7 to
        /// 10 form a bottom row at y -114, with x at -108, -36, 36 and 108.
        /// </summary>
        private static Vector2[] MakeActPositions()
        {
            var res = new Vector2[11];

            float xoff = 212;
            float yoff = 12 - 94;

            for (int i = 0; i < 6; i++)
            {
                res[i] = new Vector2(72 * i - xoff + 32, -128 - 48 + yoff);
            }
            res[6] = new Vector2(108 + 72 - xoff + 32, -104 + yoff);
            for (int i = 0; i < 4; i++)
            {
                res[i + 7] = new Vector2(72 * (i + 1) - xoff + 32, -32 + yoff);
            }

            return res;
        }

        public void SetActUnlocked(int act, bool unlocked)
        {
            spriteActs[act].SetUnlocked(unlocked);
        }

        public void Position(Vector2 pos, float width)
        {
            // The header hangs from the top center of the column.
            var topMid = new Vector2(width / 2 + pos.X, pos.Y);
            PositionableHelper.Anchor(compHeader, PositionablePoint.TopCenter,
                topMid);

            for (int i = 0; i < spriteActs.Length; i++)
                spriteActs[i].PositionAround(
                    ActPositions[i] + new Vector2(width / 2 + pos.X, 448 + 128));
        }

        public void RefreshCursorActive()
        {
            // A handle is active only when its story is both Visible and Active.
            foreach (var s in spriteActs)
                s.Chandle.Active = Visible && Active;
        }

        public void SetCursorOffset(Vector2 off)
        {
            foreach (var s in spriteActs)
                s.Chandle.Offset = off;
        }

        public void DrawHeader(GameComponentSprites SpriteManager)
        {
            SpriteManager.DrawComponent(compHeader);
        }

        public void DrawFrames(GameComponentSprites SpriteManager)
        {
            for (int i = 0; i < spriteActs.Length; i++)
                SpriteManager.DrawComponent(spriteActs[i].CompFrame);
        }

        public void DrawIcons(GameComponentSprites SpriteManager)
        {
            for (int i = 0; i < spriteActs.Length; i++)
                SpriteManager.DrawComponent(spriteActs[i].CompIcon);
        }

        public int NumActs { get { return spriteActs.Length; } }
    }

    class SpriteAct
    {
        public ComponentHighlight CompIcon;
        public ComponentTexture CompFrame;
        public CursorHandleAct Chandle;

        private string iconFrame;
        private bool unlocked; 

        public SpriteAct(int cursorOrder, CursorManager cman)
        {
            CompIcon = new ComponentHighlight();
            CompFrame = new ComponentTexture();

            Chandle = new CursorHandleAct(cman)
            {
                Active = false,
                CursorOrder = cursorOrder,
                Highlightable = CompIcon
            };
        }

        public void SetContent(SpriteSheet acts, Texture2D frame)
        {
            CompIcon.Sheet = acts;
            CompFrame.Texture = frame;
        }

        public void MatchSettings(int story, int act, SettingsStoryAct set)
        {
            Chandle.Story = story;
            Chandle.Act = act;
            iconFrame = set.SelectionFrame;
            UpdateFrame();
        }

        public void SetUnlocked(bool unlocked)
        {
            this.unlocked = unlocked;
            UpdateFrame();
        }

        private void UpdateFrame()
        {
            // Locked acts show the "locked" frame instead of their own. Until SetUnlocked is
            // called, unlocked is false, so icons start out locked.
            if (unlocked)
            {
                CompIcon.NormalName = iconFrame;
            }
            else
            {
                CompIcon.NormalName = "locked";
            }
            // The highlighted frame is always the one right after the normal frame in the sheet.
            CompIcon.HighlitIndex = CompIcon.NormalIndex + 1;
        }

        public void PositionAround(Vector2 pos)
        {
            // The frame and icon share one center, and the cursor handle is fitted to the icon.
            PositionableHelper.Anchor(CompFrame, PositionablePoint.Center, pos);
            PositionableHelper.Anchor(CompIcon, PositionablePoint.Center, pos);
            Chandle.WrapToPositionable(CompIcon);
        }
    }

    class CursorHandleAct : CursorHandle
    {
        /// <summary>
        /// Set by MatchSettings to the story and act numbers of the icon this handle wraps.
        /// </summary>
        public int Act;
        public int Story;

        public CursorHandleAct(CursorManager cman)
            : base(null, cman)
        {
        }
    }
}
