/*
 * Sets up and runs the game. The constructor creates the shared managers and registers most of
 * them as game components with explicit update and draw orders. LoadContent gives them their
 * content and a shared SpriteBatch. BeginRun sizes the screen to the live back buffer and starts
 * the splash scene. From then on the scene manager drives play, and Update ends the game once it
 * holds no scene. A device-settings handler keeps the screen size and transition texture in step
 * with the back buffer, and on shutdown in trial mode the marketplace is offered to the first
 * eligible signed-in player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Title;
using BefuddledBears.Common;
using Dalvaria.States;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using BefuddledBearsSettings;

namespace BefuddledBears
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class BefuddledBearsGame : Game
    {
        /// <summary>
        /// Design size handed to ScreenDimensions, while the back buffer itself is requested at the
        /// display's current resolution in the constructor.
        /// </summary>
        private const int preferredWindowWidth = 1280;
        private const int preferredWindowHeight = 720;

        private ScreenDimensions screen;

        private GraphicsDeviceManager graphicsManager;

        private GCBBScenes sceneManager;
        private GCInput inputManager;
        private GameComponentTransition transitionManager;
        private GameComponentSprites spriteManager;
        private GCBBPlayers playerManager;

        private ContentManager sceneContent;

        private DataSettingsManager dataManager;

        private GCBBAudio audioManager;

        private GCGlobalSettings globalSettings;

        /// <summary>
        /// Player count shared by input, players and the trial-mode loop in EndRun, where the
        /// values 0 to 3 are cast to PlayerIndex.
        /// </summary>
        private int maxPlayers = 4;

        public BefuddledBearsGame()
            : base()
        {
            this.screen = new ScreenDimensions(new Vector2(preferredWindowWidth, preferredWindowHeight));
            this.graphicsManager = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width,
                PreferredBackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height
            };


            // With a variable time step, Update and Draw run once per frame, so components must
            // scale their work by the elapsed time in GameTime.
            this.IsFixedTimeStep = false;

            this.Content.RootDirectory = "Content";

            // A second ContentManager over the same services is handed to the scene manager
            // alongside this.Content and disposed in UnloadContent, so its assets can be released
            // apart from the main manager.
            sceneContent = new ContentManager(this.Services);
            sceneContent.RootDirectory = "Content";

            this.inputManager = new GCInput(this, maxPlayers);
            // Components update in ascending UpdateOrder: input, players and global settings at 0,
            // transitions at 1, sprites at 2, scenes at 10 and audio at 11. Scenes therefore read
            // input already updated this frame.
            this.inputManager.UpdateOrder = 0;
            Components.Add(inputManager);

            this.spriteManager = new GameComponentSprites(this);
            this.spriteManager.UpdateOrder = 2;
            this.spriteManager.DrawOrder = 0;
            Components.Add(spriteManager);

            PositionableHelper.PositiveYIsUp = false;

            this.transitionManager = new GameComponentTransition(this);
            this.transitionManager.UpdateOrder = 1;
            // Drawn after the sprite manager (DrawOrder 0), so the transition overlay lies on top
            // of the scene's sprites.
            this.transitionManager.DrawOrder = 1;
            Components.Add(transitionManager);

            // Not a component. The same instance is shared by players, settings, audio and scenes,
            // and its data is only loaded later, in LoadContent.
            this.dataManager = new DataSettingsManager();

            this.playerManager = new GCBBPlayers(this, maxPlayers, dataManager);
            this.playerManager.UpdateOrder = 0;
            Components.Add(playerManager);

            this.globalSettings = new GCGlobalSettings(this, dataManager);
            this.globalSettings.UpdateOrder = 0;
            Components.Add(globalSettings);

            this.audioManager = new GCBBAudio(this, dataManager, globalSettings);
            this.audioManager.UpdateOrder = 11;
            Components.Add(audioManager);

            this.sceneManager = new GCBBScenes(this, inputManager, screen, spriteManager, playerManager, transitionManager, dataManager, audioManager, globalSettings, this.Content, sceneContent);
            sceneManager.UpdateOrder = 10;
            Components.Add(sceneManager);

            // Provides the Guide and Gamer.SignedInGamers services that EndRun and ShowMarketPlace
            // rely on.
            Components.Add(new GamerServicesComponent(this));

            IsMouseVisible = false;

            Mouse.WindowHandle = this.Window.Handle;
        }

        /// <summary>
        /// Matches the screen size and transition texture to the back buffer. BeginRun calls it
        /// once by hand with a null sender, and it then runs on each later device-settings change.
        /// </summary>
        public void OnPreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            PresentationParameters pp = e.GraphicsDeviceInformation.PresentationParameters;
            screen.Resize(pp.BackBufferWidth, pp.BackBufferHeight);
            transitionManager.CreateTexture(pp, GraphicsDevice);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Settings data loads before audio. One SpriteBatch is shared by the sprite and
            // transition managers, and the blank texture is assigned before the transition
            // manager's Setup.
            dataManager.LoadContent(this.Content);
            audioManager.Load(this.Content);
            SpriteBatch sb = new SpriteBatch(this.GraphicsDevice);
            this.spriteManager.Setup(sb);
            transitionManager.BlankTexture = this.Content.Load<Texture2D>("Textures\\blank");
            transitionManager.Setup(spriteManager, sb);

            base.LoadContent();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            audioManager.MusicPlayer.Stop();
            sceneContent.Dispose();
            base.UnloadContent();
        }

        protected override void BeginRun()
        {
            base.BeginRun();

            // By this point the graphics device exists, so the first resize uses its live
            // PresentationParameters, wrapped in a new GraphicsDeviceInformation. The handler is
            // subscribed afterwards for later changes.
            GraphicsDeviceInformation gdi = new GraphicsDeviceInformation();
            gdi.PresentationParameters = GraphicsDevice.PresentationParameters;
            OnPreparingDeviceSettings(null, new PreparingDeviceSettingsEventArgs(gdi));
            graphicsManager.PreparingDeviceSettings += OnPreparingDeviceSettings;

            sceneManager.Scene = new SceneSplash();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // A null scene is the signal to quit, so a scene ends the game by leaving the scene
            // manager empty.
            if (sceneManager.Scene == null)
            {
                Exit();
            }
        }

        protected override void EndRun()
        {
            base.EndRun();
            // Tries players 0 to 3 in order and stops at the first one for whom the marketplace
            // actually opened.
            if (Guide.IsTrialMode)
            {
                for (int i = 0; i < maxPlayers; i++)
                {
                    if (ShowMarketPlace((PlayerIndex)i))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the marketplace was shown. That needs trial mode, a hidden Guide,
        /// and a signed-in, non-guest Live gamer allowed to purchase. If the Guide opens between
        /// the check and the call, the caught exception yields false.
        /// </summary>
        public static bool ShowMarketPlace(PlayerIndex pindex)
        {
            SignedInGamer g = Gamer.SignedInGamers[pindex];
            bool rval = Guide.IsTrialMode && !Guide.IsVisible && g != null && g.IsSignedInToLive && !g.IsGuest && g.Privileges.AllowPurchaseContent;
            if (rval)
            {
                try
                {
                    Guide.ShowMarketplace(pindex);
                    return true;
                }
                catch (GuideAlreadyVisibleException)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Set before base.Draw so the components draw within the screen's viewport this frame.
            this.GraphicsDevice.Viewport = screen.ScreenViewport;
            
            base.Draw(gameTime);
        }
    }
}
