using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Sprites;

namespace BefuddledBears.Common {
  /// <summary>
  /// Plain data holder with public fields and no behaviour of its own.
  /// </summary>
  class FancyTextDrawerDisplay {
    public Vector2 LocalPosition;
    public Vector2 DrawPosition;
    public Color Color;
    public string String;
    /// <summary>
    /// Can be a zero-size rectangle, denoting that the glyph should be looked up.
    /// </summary>
    public Rectangle SrcRect;
    public float Justify;
  }
}
