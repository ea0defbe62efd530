/*
 * Lays out and draws a ranked high-score table: a title, a type icon, two backgrounds, a "No
 * rankings yet!" message, and one row per rank. Each row shows a rank, date, gamer tag and score,
 * plus icons for signed-on state, bear and three items. The constructor builds every row and
 * LoadContent gives them fonts, sheets and a texture. Reposition anchors everything to the given
 * bounds, and SetTitle, SetLine and the two visibility setters fill in the data. Draw then shows
 * the first VisibleLines rows, drawing all text first and all icons after, with each row's icons
 * gated by its own flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Sprites;
using BefuddledBears.Common;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Players;
using SpriteSheetRuntime;

namespace BefuddledBears.HighScores
{
    class SpritesetScoreList : DrawGroupBase
    {
        ComponentString compTitle = new ComponentString() { Color = Color.Black };
        /// <summary>
        /// Drawn only when VisibleLines is 0, centered in the bounds by Reposition.
        /// </summary>
        ComponentString compNone = new ComponentString() { Color = Color.Black, String = "No rankings yet!" };

        /// <summary>
        /// One row per possible rank, all built up front, so any line index passed to SetLine or
        /// the visibility setters must be below HighScoreReader.MaxRanks.
        /// </summary>
        SpritesetScoreListItem[] sprtItems = new SpritesetScoreListItem[HighScoreReader.MaxRanks];

        /// <summary>
        /// Both backgrounds share one texture from LoadContent; compBGT is anchored just under the
        /// title and compBGB just below the last row.
        /// </summary>
        private ComponentTexture compBGB = new ComponentTexture();
        private ComponentTexture compBGT = new ComponentTexture();
        private ComponentSheetManual compTypeIcon = new ComponentSheetManual();


        /// <summary>
        /// The layout values are read only by Reposition, so changing them has no effect until
        /// Reposition runs again.
        /// </summary>
        public float TopInset = 128;
        public float SideInset = 48;
        public float LinePadding = 8;

        /// <summary>
        /// Horizontal offset of the signed-on icon from the row's start, which is SideInset in from
        /// the left edge.
        /// </summary>
        private const float GamerX = 162;



        /// <summary>
        /// Chooses how SetLine formats the score, so it must be set before the rows are filled.
        /// </summary>
        public BefuddledBearsSettings.SettingsHighScoreType HighScoreType;
        /// <summary>
        /// How many rows from the top Draw shows; 0 shows the no-rankings message instead, and the
        /// value must not exceed the row count.
        /// </summary>
        public int VisibleLines;






        /// <summary>
        /// Builds every row and sets its fixed rank label from its index: row 0 reads "#1" and row
        /// 4 reads "#5".
        /// </summary>
        public SpritesetScoreList(int order, GameComponentSprites gcs)
            : base(order, gcs)
        {
            for (int i = 0; i < this.sprtItems.Length; i++)
            {
                this.sprtItems[i] = new SpritesetScoreListItem();
                this.sprtItems[i].CompRank.String = "#" + (i + 1).ToString();
            }
        }



        /// <summary>
        /// Loads one font for all row text and a second font shared by the title and the
        /// no-rankings message. The same Misc icon sheet serves the type icon and every row icon.
        /// It must run before Draw.
        /// </summary>
        public void LoadContent(BefuddledBears.Common.SceneBBBase scene)
        {
            SpriteFont sf = scene.Load<SpriteFont>(@"Fonts\Komika Text N", true);
            SpriteSheet ss = scene.Load<SpriteSheet>(@"Sheets\Icons\Misc", true);
            this.compTitle.Font = scene.Load<SpriteFont>(@"Fonts\Komika Axis", true);
            this.compNone.Font = this.compTitle.Font;
            this.compTypeIcon.Sheet = ss;
            for (int i = 0; i < this.sprtItems.Length; i++)
            {
                this.sprtItems[i].CompGamer.Font = sf;
                this.sprtItems[i].CompScore.Font = sf;
                this.sprtItems[i].CompDate.Font = sf;
                this.sprtItems[i].CompRank.Font = sf;
                this.sprtItems[i].CompSignedOn.Sheet = ss;
                this.sprtItems[i].CompBear.Sheet = ss;
                for (int k = 0; k < this.sprtItems[i].CompItems.Length; k++)
                {
                    this.sprtItems[i].CompItems[k].Sheet = ss;
                }
            }
            this.compBGB.Texture = scene.Load<Texture2D>(@"Textures\Selection\score bg");
            this.compBGT.Texture = this.compBGB.Texture;
        }


        public void Reposition(ResizableRect bounds43i)
        {
            PositionableHelper.Anchor(compTitle, PositionablePoint.MiddleBottom, bounds43i, PositionablePoint.MiddleTop, new Vector2(0, TopInset));
            
            // Puts the type icon's right edge SideInset + 8 in from the right edge, with its
            // bottom on the title's baseline at TopInset.
            PositionableHelper.Anchor(compTypeIcon, PositionablePoint.RightBottom, bounds43i, PositionablePoint.TopRight, new Vector2(-(SideInset + 8), TopInset));

            // The row cursor starts LinePadding + 8 below the title: with the defaults, the first
            // row's top is at 128 + 8 + 8 = 144.
            Vector2 vCur = new Vector2(SideInset, TopInset + LinePadding + 8);

            PositionableHelper.Anchor(compBGT, PositionablePoint.MiddleBottom, bounds43i, PositionablePoint.MiddleTop, new Vector2(0, TopInset + 8));
            
            // contentWidth makes the score's right edge land SideInset in from the right: with a
            // width of 640 it is 544, so the edge sits at 48 + 544 = 592.
            float contentWidth = bounds43i.Dimensions.X - SideInset * 2;


            foreach (SpritesetScoreListItem ssli in sprtItems)
            {
                // Rank text is right-aligned and date text left-aligned around x offsets 20 and
                // 38; a y of 12 centers them in the 24-high row.
                PositionableHelper.Anchor(ssli.CompRank, PositionablePoint.RightMiddle, bounds43i, PositionablePoint.TopLeft, vCur + new Vector2(20, 12));
                PositionableHelper.Anchor(ssli.CompDate, PositionablePoint.LeftMiddle, bounds43i, PositionablePoint.TopLeft, vCur + new Vector2(38, 12));

                PositionableHelper.Anchor(ssli.CompSignedOn, PositionablePoint.TopLeft, bounds43i, PositionablePoint.TopLeft, vCur + new Vector2(GamerX, 0));

                // From the row start, the icons run in this order: signed-on at 162, bear at 210,
                // then the items at 242, 274 and 306, each 32 apart.
                PositionableHelper.Anchor(ssli.CompBear, PositionablePoint.TopLeft, bounds43i, PositionablePoint.TopLeft, vCur + new Vector2(210, 0));
                for (int k = 0; k < ssli.CompItems.Length; k++)
                {
                    PositionableHelper.Anchor(ssli.CompItems[k], PositionablePoint.TopLeft, bounds43i, PositionablePoint.TopLeft, vCur + new Vector2(178 + (32 * (k + 2)), 0));
                }
                
                PositionableHelper.Anchor(ssli.CompGamer, PositionablePoint.LeftMiddle, bounds43i, PositionablePoint.TopLeft, vCur + new Vector2(354, 12));
                PositionableHelper.Anchor(ssli.CompScore, PositionablePoint.RightMiddle, bounds43i, PositionablePoint.TopLeft, vCur + new Vector2(contentWidth, 12));


                // Each row takes 24 plus LinePadding, so with the defaults the rows are 32 apart:
                // 144, 176, 208 and so on.
                vCur.Y += (/*height*/24 + LinePadding);
            }

            // Placed below every row, not only the visible ones, so the background's position does
            // not depend on VisibleLines.
            PositionableHelper.Anchor(compBGB, PositionablePoint.MiddleTop, bounds43i, PositionablePoint.MiddleTop, new Vector2(0, vCur.Y));


            PositionableHelper.Anchor(compNone, PositionablePoint.Middle, bounds43i, PositionablePoint.Middle);
        }

        /// <summary>
        /// Re-snaps the title's origin after the text changes, so the new string stays centered on
        /// its anchor. typeFrame picks the icon frame from the Misc sheet.
        /// </summary>
        public void SetTitle(String title, String typeFrame)
        {
            compTitle.String = title;
            PositionableHelper.SnapOrigin(compTitle, PositionablePoint.MiddleBottom);

            this.compTypeIcon.FrameName = typeFrame;
        }
        
        /// <summary>
        /// Fills one row's text and icon frames. The date is built as day, a three-letter month,
        /// then an apostrophe and a two-digit year. How the score is formatted depends on
        /// HighScoreType.
        /// </summary>
        public void SetLine(int line, String tag, int score, String cFrame, String iFrame1, String iFrame2, String iFrame3, String pFrame, ref DateTime date)
        {
            // to the line we go!

            SpritesetScoreListItem ssli = this.sprtItems[line];

            ssli.CompGamer.String = tag;
            PositionableHelper.SnapOrigin(ssli.CompGamer, PositionablePoint.LeftMiddle);
            ssli.CompDate.NTStringBuilder.Clear();
            ssli.CompDate.NTStringBuilder.AppendNumber(date.Day);
            ssli.CompDate.NTStringBuilder.Append(" ");
            // DateTime.Month runs from 1 to 12 and the array from 0 to 11, so 1 is subtracted.
            ssli.CompDate.NTStringBuilder.Append(MonthNames[date.Month - 1]);
            ssli.CompDate.NTStringBuilder.Append(" '");
            // Year % 100 keeps only the last two digits.
            ssli.CompDate.NTStringBuilder.AppendNumber(date.Year % 100);
            PositionableHelper.SnapOrigin(ssli.CompDate, PositionablePoint.LeftMiddle);
            switch (this.HighScoreType)
            {
                case BefuddledBearsSettings.SettingsHighScoreType.Score:
                case BefuddledBearsSettings.SettingsHighScoreType.ItemUse:
                    ssli.CompScore.NTStringBuilder.Clear();
                    ssli.CompScore.NTStringBuilder.AppendNumber(score);
                    break;

                // For Time and Survival, score is read as seconds: 125 gives minutes 2 and seconds
                // 5. Any other HighScoreType leaves the previous score text in place.
                case BefuddledBearsSettings.SettingsHighScoreType.Time:
                case BefuddledBearsSettings.SettingsHighScoreType.Survival:
                    int seconds = score % 60;
                    int minutes = score / 60;
                    ssli.CompScore.NTStringBuilder.Clear();
                    ssli.CompScore.NTStringBuilder.AppendNumber(minutes);
                    ssli.CompScore.NTStringBuilder.Append(" : ");
                    ssli.CompScore.NTStringBuilder.AppendNumber(seconds, 2);
                    break;
            }

            // Re-snapping after the text changes keeps the score's right edge on its anchor
            // whatever the width of the number.
            PositionableHelper.SnapOrigin(ssli.CompScore, PositionablePoint.RightMiddle);


            ssli.CompBear.FrameName = cFrame;
            ssli.CompItems[0].FrameName = iFrame1;
            ssli.CompItems[1].FrameName = iFrame2;
            ssli.CompItems[2].FrameName = iFrame3;
            ssli.CompSignedOn.FrameName = pFrame;
        }

        /// <summary>
        /// These flags are read only in Draw's second pass: PlayerVisible gates the signed-on icon,
        /// and SelectionVisible gates the bear and item icons.
        /// </summary>
        public void SetLineVisiblePlayer(int line, bool vis)
        {
            this.sprtItems[line].PlayerVisible = vis;
        }
        public void SetLineVisibleSelection(int line, bool vis)
        {
            this.sprtItems[line].SelectionVisible = vis;
        }


        /// <summary>
        /// Indexed 0 to 11 by SetLine.
        /// </summary>
        private static String[] MonthNames = new String[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };





        /// <summary>
        /// Draws the backgrounds and title first, then the text of the visible rows, then the type
        /// icon, then the gated icons of those same rows.
        /// </summary>
        public override void Draw()
        {
            SpriteManager.DrawComponent(compBGB);
            SpriteManager.DrawComponent(compBGT);
            SpriteManager.DrawComponent(compTitle);

            if (this.VisibleLines == 0)
            {
                SpriteManager.DrawComponent(compNone);
            }

            for (int i = 0; i < this.VisibleLines; i++)
            {
                SpritesetScoreListItem ssli = this.sprtItems[i];
                SpriteManager.DrawComponent(ssli.CompGamer);
                SpriteManager.DrawComponent(ssli.CompScore);
                SpriteManager.DrawComponent(ssli.CompRank);
                SpriteManager.DrawComponent(ssli.CompDate);
            }

            SpriteManager.DrawComponent(compTypeIcon);

            for (int i = 0; i < this.VisibleLines; i++)
            {
                SpritesetScoreListItem ssli = this.sprtItems[i];

                if (ssli.PlayerVisible)
                {
                    SpriteManager.DrawComponent(ssli.CompSignedOn);
                }

                if (ssli.SelectionVisible)
                {
                    SpriteManager.DrawComponent(ssli.CompBear);

                    for (int k = 0; k < ssli.CompItems.Length; k++)
                    {
                        SpriteManager.DrawComponent(ssli.CompItems[k]);
                    }
                }
            }
        }
       
    }
}
