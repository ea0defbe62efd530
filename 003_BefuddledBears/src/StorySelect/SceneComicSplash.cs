/*
 * Shows a scene with a comic image on the left half of the 4:3 area and description text on the
 * right, over a light blank background. When any input handler triggers menu-forward, it moves to
 * the given next scene. Initialize loads the content and registers the scene as its own top draw
 * group at order 1 with no effect. Dispose removes that group. RefreshSpritePositions re-lays out
 * everything from the current screen dimensions. The two constructors differ only in argument
 * order.
 */
using Dalvaria.Sprites;
using BefuddledBears.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace BefuddledBears.StorySelect
{
    class SceneComicSplash : SceneBBBase, IDrawGroupTop
    {
        const float Spacing = 16;

        SceneBBBase nextScene;

        public Matrix DrawTransform { get; private set; }
        public Effect DrawEffect { get { return null; } }
        public int DrawOrder { get { return 1; } }
        string splashPath;
        int descID;

        ComponentTexture compSplash;
        ComponentScreen compScreen;
        FancyTextDrawer descDrawer;

        ResizableRect bounds43i;

        public SceneComicSplash(SceneBBBase nextScene, string splash, int desc)
        {
            this.nextScene = nextScene;
            splashPath = splash;
            descID = desc;
        }

        public SceneComicSplash(string splash, int desc, SceneBBBase nextScene)
            : this(nextScene, splash, desc)
        {
        }

        public override void Initialize()
        {
            compSplash = new ComponentTexture();
            compSplash.Texture = Load<Texture2D>(splashPath);

            descDrawer = FancyTextDrawer.CreateStandardDrawer(this);
            descDrawer.ActiveParse = new FancyTextParse(descDrawer, DataManager.FancyDescriptions[descID]);

            compScreen = new ComponentScreen(ScreenDimensions);
            compScreen.Texture = Load<Texture2D>("Textures\\blank", true);
            compScreen.Color = new Color(236, 237, 245);

            // Registering here makes Draw run through the sprite manager. Dispose removes the
            // group again.
            SpriteManager.AddDrawGroup(this);

            // Layout needs compSplash and descDrawer to exist, so it must come after they are
            // created above.
            RefreshSpritePositions();
            base.Initialize();
        }

        public override void Dispose()
        {
            base.Dispose();
            SpriteManager.RemoveDrawGroup(this);
        }

        public override void RefreshSpritePositions()
        {
            DrawTransform = ScreenDimensions.SpriteTransformMatrix;
            bounds43i = ScreenDimensions.ImageableRect4_3;
            CenterSplash();
        }

        void CenterSplash()
        {
            // The splash's right edge sits Spacing pixels left of the rect's center, which keeps
            // it on the left half.
            compSplash.Anchor(PositionablePoint.Right, bounds43i, PositionablePoint.Middle, new Vector2(-Spacing, 0));
            // The text starts Spacing pixels right of the top-center point.
            descDrawer.Origin = bounds43i.ScreenPoint(PositionablePoint.Top) + new Vector2(Spacing, 0);
            // The text fills the right half less 32 pixels. For example, a rect 1024 wide gives
            // 512 - 32 = 480.
            descDrawer.JustifyWidth = bounds43i.ScreenDimensions().X / 2 - 32;
            // The parse is re-laid out so its line breaks follow the new origin and width.
            descDrawer.ActiveParse.RefreshPositions();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Input is ignored while the system guide is open or the game is inactive.
            if (!Guide.IsVisible && IsGameActive)
                foreach (InputHandler ih in InputManager.Handlers)
                    if (ih.IsMenuForwardTriggered())
                    {
                        TransitionManager.TransitionScreen(gameTime);
                        SceneManager.Scene = nextScene;
                        // Returning after the first trigger means several handlers pressing in one
                        // frame start only one transition.
                        return;
                    }
        }

        public void Draw()
        {
            // The blank screen is drawn first so the splash and the text appear on top of it.
            SpriteManager.DrawComponent(compScreen);
            SpriteManager.DrawComponent(compSplash);
            descDrawer.DrawAll(SpriteManager);
        }
    }
}
