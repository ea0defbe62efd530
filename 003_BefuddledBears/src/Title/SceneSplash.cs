namespace BefuddledBears.Title {
  using Common;
  using Dalvaria.Sprites;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Audio;
  using Microsoft.Xna.Framework.Graphics;

  //C* Splash screen.
  public class SceneSplash : SceneBBBase {

    private SpritesetSplash sprites;

    private int step;
    private float passed;

    //D* The only constructor.
    public SceneSplash() {
    }

    //D* Setup the scene.
    public override void Initialize() {
      // The sprite set must exist before RefreshSpritePositions runs below, since that method
      // dereferences it.
      sprites = new SpritesetSplash(0, SpriteManager);
      sprites.Texture = Load<Texture2D>("Textures\\splash");
      SpriteManager.AddDrawGroup(sprites);
      RefreshSpritePositions();
      base.Initialize();
    }//Initialize
    //D* Disposes stuff.
    public override void Dispose() {
      base.Dispose();
    }//Dispose

    //D* Tells the scene to reposition its stuffs if the view changes
    public override void RefreshSpritePositions() {
      sprites.DrawTransform = this.ScreenDimensions.SpriteTransformMatrix;
      sprites.Reposition(this.ScreenDimensions.ImageableRect);
    }//Reposition

    //D* Update the scene logic.
    public override void Update(GameTime gameTime) {
      // Time accumulates from scene start, so each threshold below counts from the start of the
      // scene, not from the previous step.
      passed += (float)gameTime.ElapsedGameTime.TotalSeconds;
      switch (step) {
        case 0:
          // After 1 second, blank out and reveal the splash.
          if (passed > 1f) {
            TransitionManager.TransitionBlank(2f);
            sprites.Visible = true;
            step = 1;
          }
          break;
        case 1:
          // At 6 seconds, begin a 1 second transition and drop the splash from drawing.
          if (passed > 6f) {
            TransitionManager.TransitionScreen(1f, gameTime);
            SpriteManager.RemoveDrawGroup(sprites);
            step = 2;
          }
          break;
        case 2:
          // At 7 seconds that transition has run its full second, so the next scene takes over.
          if (passed > 7f) {
            TransitionManager.TransitionScreen(gameTime);
            this.SceneManager.Scene = new SceneLoadGlobal();
          }
          break;
      }//switch step
    }//Update    
  }//SceneSplash
}//namespace
