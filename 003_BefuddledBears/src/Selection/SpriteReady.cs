namespace BefuddledBears.Selection {
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Input;
  using BefuddledBears.Common;
  using Dalvaria.Sprites;
  
  //C* The ready and start button.
  public class SpriteReady : DrawGroupBase, IPositionable {

    //- We're going to draw it.
    private ComponentTexture compReady;
    
    //- Visibility.
    private bool visible;
    
    //P* Dimensions.
    public Vector2 Dimensions {
      // Size is taken from the texture component, so it reflects whichever texture was last
      // assigned.
      get { return compReady.Dimensions; }
    }//Dimensions

    //P* Position.
    public Vector2 Position {
      // Position, origin and scale all pass through to the single texture component, so placing
      // the button through IPositionable moves what is drawn.
      get { return compReady.Position; }
      set { compReady.Position = value; }
    }//Position

    //P* Origin.
    public Vector2 Origin {
      get { return compReady.Origin; }
      set { compReady.Origin = value; }
    }//Origin

    //P* Scale.
    public float Scale {
      get { return compReady.Scale; }
      set { compReady.Scale = value; }
    }//Scale

    //P* Visible
    public bool Visible {
      get { return visible; }
      set { visible = value; }
    }//Visible
    
    //P* Texture.
    public Texture2D Texture {
      // Write-only: the texture can be swapped but not read back.
      set { compReady.Texture = value; }
    }//Texture
    
    //D* Ctor.
    //A* The draw order. The Sprite Manager.
    public SpriteReady(int order, GameComponentSprites gcs) : base(order, gcs) {
      compReady = new ComponentTexture();
    }//ctor
    
    
    //D* Draw.
    public override void Draw() {
      // The flag starts false, so the button is not drawn until Visible is set.
      if (visible)
        SpriteManager.DrawComponent(compReady);
    }//Draw
  }//SpriteReady
}//namespace
