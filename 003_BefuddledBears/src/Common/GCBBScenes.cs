/*
 * Scene manager component that holds the game's shared managers for scenes to reach. It also owns
 * two overlays that live outside any single scene: a save-file display and a loading sprite. Both
 * are built in the constructor. In LoadContent they load from the global content manager and join
 * the sprite manager's draw groups, and the component subscribes to screen size changes. From then
 * on, each change re-lays out both overlays and the current scene. Update advances the base scene
 * logic and the save-file overlay each frame.
 */
using Dalvaria.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Dalvaria.Sprites;
using Dalvaria.Savefiles;

namespace BefuddledBears.Common
{
    public class GCBBScenes : GameComponentScenes
    {
        public GCInput InputManager { get; private set; }
        public ScreenDimensions ScreenDimensions { get; private set; }
        public GameComponentSprites SpriteManager { get; private set; }
        public GCBBPlayers PlayerManager { get; private set; }
        public GameComponentTransition TransitionManager { get; private set; }
        public DataSettingsManager DataManager { get; private set; }
        public GCBBAudio AudioManager { get; private set; }
        public GCGlobalSettings GlobalManager { get; private set; }
        public SpritesetSaveFiles SpritesetSaveFiles { get; private set; }

        private SpritesetLoading spriteLoad;

        public bool LoadVisible
        {
            get { return spriteLoad.Visible; }
            set { spriteLoad.Visible = value; }
        }

        public GCBBScenes(Game game, GCInput input, ScreenDimensions screen, GameComponentSprites sprtm,
            GCBBPlayers plym, GameComponentTransition trans, DataSettingsManager datam, GCBBAudio audm,
            GCGlobalSettings scorem, ContentManager globalContent, ContentManager sceneContent)
            : base(game, globalContent, sceneContent)
        {
            InputManager = input;
            ScreenDimensions = screen;
            SpriteManager = sprtm;
            PlayerManager = plym;
            TransitionManager = trans;
            DataManager = datam;
            AudioManager = audm;
            GlobalManager = scorem;

            // The save-file overlay starts with the current 4:3 imageable rectangle, so it has
            // bounds before any resize event arrives.
            SpritesetSaveFiles = new SpritesetSaveFiles(100, sprtm, plym, scorem)
            {
                Bounds43i = ScreenDimensions.ImageableRect4_3
            };

            spriteLoad = new SpritesetLoading(101, sprtm);
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            SpritesetSaveFiles.LoadContent(GlobalContent);
            spriteLoad.LoadContent(GlobalContent);

            SpriteManager.AddDrawGroup(SpritesetSaveFiles);
            SpriteManager.AddDrawGroup(spriteLoad);

            // The handler is attached only here, so screen changes before LoadContent runs do not
            // reach these overlays.
            ScreenDimensions.OnSpriteScreenDimensionsChange += HandleScreenDimensionsChange;
        }

        protected void HandleScreenDimensionsChange(Dalvaria.Sprites.IScreen source)
        {
            SpritesetSaveFiles.Bounds43i = ScreenDimensions.ImageableRect4_3;
            SpritesetSaveFiles.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
            SpritesetSaveFiles.RefreshPosition();

            spriteLoad.Position(ScreenDimensions.ImageableRect4_3);
            spriteLoad.DrawTransform = ScreenDimensions.SpriteTransformMatrix;

            // The current scene is re-laid out only once it is initialized and only if it derives
            // from SceneBBBase; other scene types are left as they are.
            if (Scene != null && Scene.IsInitialized && Scene is SceneBBBase)
                ((SceneBBBase)Scene).RefreshSpritePositions();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Only the save-file overlay gets a per-frame update here; the loading sprite is not
            // updated by this class.
            SpritesetSaveFiles.Update(gameTime);
        }
    }
}
