/*
 * A results page gives an icon name and takes a font, an icon sheet, records and bounds. It draws
 * text and icons separately.
 */
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using BefuddledBears.Puzzle.Players;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace BefuddledBears.Puzzle.Results
{
    interface IResultsPage
    {
        string Icon { get; }

        void SetResources(SpriteFont font, SpriteSheet iconSheet);

        void SetRecords(RecordsKeeper records);

        void Position(ResizableRect bounds);

        void DrawText(GameComponentSprites gcs);

        void DrawIcons(GameComponentSprites gcs);
    }
}
