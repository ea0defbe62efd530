/*
 * Runs the countdown before play starts. Objective splashes are registered first, each returning
 * its index. Complete then appends four fixed countdown textures and arms a two-second wait. After
 * that wait Update starts the splash sequence. Each time the sequence advances, it reveals any
 * objective display tied to the current splash and plays the count sound. After the last texture
 * it plays the go sound and switches the scene to play. SplashSequence is the timer-driven texture
 * list behind this: its last NumFastSplashes textures use the quick interval and the earlier ones
 * the slow interval.
 */
using Dalvaria.Audio;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.HUD;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace BefuddledBears.Puzzle.Startup
{
    class StartupManager : DrawGroupBase, IUpdateEachFrame
    {
        /// <summary>
        /// These asset names are loaded into the scene by the constructor and later played by name
        /// through the scene's SFX bank.
        /// </summary>
        private static readonly string SFX_Count = "Audio\\cannon";
        private static readonly string SFX_Go = "Audio\\explode_bomb";

        private const float InitialWaitTimer = 2;

        private SplashSequence splashSequence;
        private ScenePuzzle scene;
        private int numObjSplashes;
        private bool splashStarted;
        private float waitTimer;

        public StartupManager(ScenePuzzle scene, int order) : base(order, scene.SpriteManager)
        {
            this.scene = scene;
            splashSequence = new SplashSequence();
            scene.LoadSFX(SFX_Count);
            scene.LoadSFX(SFX_Go);
        }

        #region Lifecycle

        public override void Dispose()
        {
            base.Dispose();
        }

        public void Reposition(ResizableRect bounds)
        {
            splashSequence.Reposition(bounds);
        }
        #endregion

        #region Splashes

        /// <summary>
        /// When called before Complete, the returned zero-based index equals the sequence's
        /// TextureIndex while that splash is on screen. ShowObjective compares against that index.
        /// </summary>
        public int RegisterSplash(string splash)
        {
            numObjSplashes++;
            splashSequence.Textures.Add(scene.Load<Texture2D>(splash));
            return numObjSplashes - 1;
        }
        #endregion

        #region Handling
        
        public void Complete()
        {
            splashSequence.Textures.Add(scene.Load<Texture2D>("Textures\\HUD\\Splash\\countdown-ready"));
            splashSequence.Textures.Add(scene.Load<Texture2D>("Textures\\HUD\\Splash\\countdown-3"));
            splashSequence.Textures.Add(scene.Load<Texture2D>("Textures\\HUD\\Splash\\countdown-2"));
            splashSequence.Textures.Add(scene.Load<Texture2D>("Textures\\HUD\\Splash\\countdown-1"));
            // Only the last three textures (3, 2, 1) use the quick timer. For example, with two
            // objective splashes the list holds six textures: indices 0 to 3, including "ready",
            // are slow, and 4 and 5 are quick.
            splashSequence.NumFastSplashes = 3;
            splashStarted = false;
            // The countdown waits this long before the first splash appears, and Update only
            // begins counting after Complete has set it.
            waitTimer = InitialWaitTimer;
        }

        public void Update(GameTime gameTime)
        {
            if (!splashStarted)
            {
                waitTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (waitTimer <= 0)
                {
                    splashStarted = true;
                    splashSequence.Start();
                    // The first splash gets the same objective reveal and sound as every later
                    // advance.
                    ShowObjective();
                    PlaySFX();
                }
            }
            else
            {
                // Update returns true only on the frame the sequence moves to the next texture or
                // finishes.
                if (splashSequence.Update(gameTime))
                {
                    if (splashSequence.Completed()) { scene.TransitionStartupToPlay(); }
                    // Show the current objective and play the sfx if we're still active.
                    // For convenience, we can do this even if we just finished, since if we're
                    // completed we just skip out.
                    else { ShowObjective(); }
                    // PlaySFX runs after every advance, including the finishing one, where it
                    // plays the go sound instead.
                    PlaySFX();
                }
            }
        }
        #endregion

        #region Utilities

        private void PlaySFX()
        {
            if (splashSequence.Completed()) { scene.SFXBank.Play(SFX_Go,1,0); }
            else
            {
                // Always queue the level music just before the green light.
                if (splashSequence.TextureIndex == this.numObjSplashes) { scene.AudioManager.PlayMusicPuzzle(); }
                // Objective splashes stay silent. The count sound plays for "ready" and for each
                // number. With two objective splashes, indices 2 to 5 play it, and index 2 also
                // starts the music.
                if (splashSequence.TextureIndex >= this.numObjSplashes) { scene.SFXBank.Play(SFX_Count,1,0); }
            } 
        }

        private void ShowObjective()
        {
            int si = splashSequence.TextureIndex;
            foreach (ObjectiveDisplay display in scene.HUD.ObjectiveDisplays.Displays)
            {
                // The OR keeps displays that were already revealed, so each display turns on when
                // its splash shows and stays on.
                display.Visible = display.Visible || display.StartupVisibleSplash == si;
            }
        }
        #endregion

        #region IDrawable

        public override void Draw()
        {
            if (splashSequence.Active)
            { SpriteManager.DrawComponent(splashSequence.CompTexture); }
        }
        #endregion

        /// <summary>
        /// The number of objective splashes registered, not counting the four countdown textures.
        /// </summary>
        public int NumDriverSplashes { get { return numObjSplashes; } }
    }

    /// <summary>
    /// Shows a list of textures one after another, centred in the bounds, each for a timed
    /// interval. It is driven by Start and then by per-frame Update calls.
    /// </summary>
    class SplashSequence
    {
        // Interface.
        public ComponentTexture CompTexture;
        public List<Texture2D> Textures;
        // Timing.
        public float QuickTimer = 0.5f;
        public float SlowTimer = 1;
        public int NumFastSplashes = 3;
        // Backend.
        private ResizableRect Bounds;
        private TimeGradient timer;
        private int texIndex;
        public bool Active {get;private set;}

        public int TextureIndex { get { return texIndex; } }

        public SplashSequence()
        {
            CompTexture = new ComponentTexture();
            this.Textures = new List<Texture2D>();
            timer = new TimeGradient(false);
            Active = false;
        }

        public void Start()
        {
            texIndex = 0;
            Active = true;
            NextTexture();
        }

        private void NextTexture()
        {
            CompTexture.Texture = Textures[texIndex];
            PositionTexture();
            // Each texture gets its own interval from its position in the list, so only the
            // trailing NumFastSplashes textures run quickly.
            timer.Start((texIndex >= Textures.Count - NumFastSplashes) ?
                QuickTimer : SlowTimer);
        }
        #region Lifecycle

        public void Reposition(ResizableRect bounds)
        {
            // The bounds are stored so that every texture shown later is re-centred, since
            // textures may differ in size.
            Bounds = bounds;
            PositionTexture();
        }

        private void PositionTexture()
        {
            CompTexture.Anchor(PositionablePoint.Center, Bounds, PositionablePoint.Center);
        }
        #endregion

        public bool Completed()
        {
            // The sequence is done once the index has moved past the last texture.
            return texIndex >= Textures.Count;
        }
        
        public bool Update(GameTime gameTime)
        {
            if (Active)
            {
                if (timer.Update(gameTime)) { 
                    texIndex++;
                    // Clearing Active stops Draw from showing the texture and makes later Update
                    // calls return false.
                    if (Completed()) { Active = false; }
                    else { NextTexture(); }
                    return true;
                }
            }
            return false;
        }
    }
}
