namespace BefuddledBears.StorySelect {
  using Dalvaria.Sprites;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;

  //C* Displays the "join" prompt when appropriate.
  internal class SpriteJoin : DrawGroupBase {

    private ComponentTexture compTex;

    /// <summary>
    /// Defaults to false, so the prompt stays hidden until the owner turns it on.
    /// </summary>
    public bool Visible;

    //D* Ctor.
    //A* The draw order and the sprite manager.
    public SpriteJoin(int order, GameComponentSprites gcs) : base(order, gcs) {
      compTex = new ComponentTexture();
    }//ctor

    //D* Load content.
    //A* The scene containing the content.
    public void LoadContent(SceneStorySelect scene) {
      // The path is resolved by the scene's loader, so the texture belongs to that scene's
      // content.
      compTex.Texture = scene.Load<Texture2D>("Textures\\Stories\\join");
    }//LoadContent

    //D* Anchors the component to various points on a given rectangle.
    //A* The rectangle to anchor around.
    public void Position(ResizableRect bounds43i) {
      // The middle of the texture is placed on the middle of the rectangle, centring the prompt in
      // it.
      PositionableHelper.Anchor(compTex, PositionablePoint.Middle, bounds43i, PositionablePoint.Middle);
    }//Position
    
    //D* Draws the stuff.
    public override void Draw() {
      if (Visible)
        SpriteManager.DrawComponent(compTex);
    }//Draw

    
  }//SpriteJoin
}//namespace
