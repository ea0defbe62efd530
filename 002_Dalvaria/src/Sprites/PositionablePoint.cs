namespace Dalvaria.Sprites
{
    /// <summary>
    /// The nine anchor points of a positionable, in reading order (PositionableHelper does
    /// arithmetic on the values). Names in one row share a point.
    /// </summary>
    public enum PositionablePoint
    {
        /// <summary>
        /// Each value is row*3 + column, with rows top to bottom and columns left to right. E.g.
        /// Right = 1*3 + 2 = 5.
        /// </summary>
        TopLeft = 0,
        Top = 1, TopCenter = 1, TopMid = 1, TopMiddle = 1, MiddleTop = 1,
        TopRight = 2,
        Left = 3, CenterLeft = 3, LeftMiddle = 3, MidLeft = 3, MiddleLeft = 3,
        Center = 4, Middle = 4, MiddleCenter = 4, CenterCenter = 4, MidMid = 4,
        Right = 5, CenterRight = 5, RightMiddle = 5, MidRight = 5,
        BottomLeft = 6, BotLeft = 6, DownLeft = 6,
        Bottom = 7, BottomCenter = 7, BottomMiddle = 7, MiddleBottom = 7, DownCenter = 7,
        BottomRight = 8, RightBottom = 8
    }
}
