/*
 * Owns the puzzle's physics world and draws its contents. The constructor creates a zero-gravity
 * Farseer world with bounds, two attractor controllers (one for balls, one for loot) and a force
 * controller. It also loads the ball, player and animation sheets and registers the animator for
 * per-frame updates. Update runs the per-frame updaters, then, unless Frozen, the lasers and one
 * physics step capped at 1/30 s, then recounts balls when flagged. Draw maps world positions to
 * screen positions through Coordinates and draws the lasers, the balls by sheet, the players and
 * then the animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using FarseerPhysics.Collision;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Dalvaria.Sprites;
using Dalvaria.Utils;

using SpriteSheetRuntime;

using BefuddledBearsSettings;

using BefuddledBears.Common;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Puzzle.Input;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Stage {
    /// <summary>
    /// Takes care of the game area in the main game window.
    /// </summary>
    public class PuzzleStage : DrawGroupBase, IDrawGroupTop {
        /// <summary>
        /// World size in physics units: 40/1.5 by 30/1.5, about 26.67 by 20, a 4:3 area.
        /// </summary>
        public static readonly Vector2 WorldDimensions = new Vector2(10 * 4 / 1.5f, 10 * 3 / 1.5f);
        public static readonly Vector2 WorldCenter = WorldDimensions / 2f;
        public const float WorldBoundsRadius = 9.027777f;
        /// <summary>
        /// Diagonal of the world, sqrt(26.67² + 20²), about 33.33.
        /// </summary>
        public static readonly float WorldLength = WorldDimensions.Length();

        private World physicsWorld;
        internal readonly PuzzleBounds Bounds;

        internal readonly PhysicsObjects.PlayerBody[] PlayerBodies;

        ScenePuzzle scene;

        /// <summary>
        /// Loot controller: bodies follow players with the loot-magnet special at power 80, and the
        /// constructor gives it a LootRepulsor as an attractor.
        /// </summary>
        internal readonly Controllers.ControllerAttractor ControllerLoot;
        internal Controllers.ControllerAttractor ControllerAttractor { get; private set; }
        internal Controllers.ControllerForce ControllerForce { get; private set; }

        internal AnimatorManager Animator;
        internal StageState State { get; private set; }

        internal Lasers Lasers;

        /// <summary>
        /// 0: BallScoring.
        /// 1: Specials.
        /// 2: Projectiles.
        /// </summary>
        private SpriteSheet[] BallSpriteSheets;
        /// <summary>
        /// One set per entry of BallSpriteSheets at the same index; Draw uses that sheet for the
        /// set, so each drawable's FrameIndex must refer to it.
        /// </summary>
        internal Set<IBallDrawable>[] BallSpriteSets;

        private SpriteSheet PlayerSpriteSheet;

        /// <summary>
        /// Updated every frame before physics, even while Frozen.
        /// </summary>
        public readonly Set<IUpdateEachFrame> UpdateEachFrame = new Set<IUpdateEachFrame>();

        public Matrix DrawTransform { get { return drawTransform; } }
        private Matrix drawTransform = Matrix.Identity;

        public Effect DrawEffect { get { return null; } }

        public StageCoordinates Coordinates { get; private set; }

        public World Physics { get { return physicsWorld; } }

        public bool Frozen { get; set; }

        public static readonly string SFX_Spawn = "Audio\\spawn";
        public static readonly string SFX_GetLoot = "Audio\\loot";

        internal Set<BallScoring> BallScoringCollection = new Set<BallScoring>();

        /// <summary>
        /// Upper limit on the step passed to the physics world.
        /// </summary>
        private static readonly float MinStep = 1f / 30f;

        public PuzzleStage(int order, GameComponentSprites gcs, ScenePuzzle scene)
            : base(order, gcs) {
                FarseerPhysics.Settings.EnableDiagnostics = true;
                Frozen = false;
            this.scene = scene;
            // Zero gravity, so motion comes only from the controllers and from forces applied
            // directly.
            physicsWorld = new World(new Vector2(0, 0));
            Coordinates = new StageCoordinates(WorldDimensions);
            Bounds = new PuzzleBounds(physicsWorld);

            PlayerBodies = new PhysicsObjects.PlayerBody[scene.PlayerManager.MaxPlayers];
            State = new StageState(scene);

            // Ball controller: the reverse and zero specials change its attractor forces, and the
            // target magnet makes balls follow players at power 40.
            ControllerAttractor = new Controllers.ControllerAttractor(scene) {
                FollowTag = SettingsAuraSpecial.TargetMagnet,
                ReverseForceTag = SettingsAuraSpecial.RevForce,
                ZeroForceTag = SettingsAuraSpecial.ZeroForce,
                FollowPower = 40f
            };
            physicsWorld.AddController(ControllerAttractor);

            ControllerLoot = new Controllers.ControllerAttractor(scene) {
                FollowTag = SettingsAuraSpecial.LootMagnet,
                ReverseForceTag = SettingsAuraSpecial.None,
                ZeroForceTag = SettingsAuraSpecial.None,
                FollowPower = 80f
            };
            physicsWorld.AddController(ControllerLoot);
            ControllerLoot.AttractorSet.Add(new LootRepulsor());

            ControllerForce = new Controllers.ControllerForce(scene);
            physicsWorld.AddController(ControllerForce);

            BallSpriteSheets = new SpriteSheet[3];
            BallSpriteSheets[0] = scene.Load<SpriteSheet>(scene.DataManager.MapSettings[scene.MapID].BallScoringSpriteSheet);
            BallSpriteSheets[1] = scene.Load<SpriteSheet>("Sheets\\Balls\\SpecialHex");
            BallSpriteSheets[2] = scene.Load<SpriteSheet>("Sheets\\Balls\\Projectiles");
            
            // Sized from the sheet array so that set indices and sheet indices stay paired.
            BallSpriteSets = new Set<IBallDrawable>[BallSpriteSheets.Length];
            for (int d = 0; d < BallSpriteSets.Length; d++) {
                BallSpriteSets[d] = new Set<IBallDrawable>();
            }

            // body
            PlayerSpriteSheet = scene.Load<SpriteSheet>("Sheets\\Balls\\Player");

            {
                SpriteSheet[] set = new SpriteSheet[] {
                    scene.Load<SpriteSheet>("Sheets\\Balls\\TargetAnims"),
                    scene.Load<SpriteSheet>("Sheets\\Balls\\ProjBlasts1"),
                    scene.Load<SpriteSheet>("Sheets\\Balls\\PlayerAnims"),
                    scene.Load<SpriteSheet>("Sheets\\Balls\\ScreenAnims"),
                    scene.Load<SpriteSheet>("Sheets\\HUD\\CritBubbles"),
                };
                // Maps sheet names to their positions in the set array; each value must match the
                // array order above.
                Dictionary<string, int> dict = new Dictionary<string, int>();
                dict.Add("TargetAnims", 0);
                dict.Add("ProjBlasts1", 1);
                dict.Add("PlayerAnims", 2);
                dict.Add("ScreenAnims", 3);
                dict.Add("CritBubbles", 4);
                Animator = new AnimatorManager(set, dict, Coordinates);
                UpdateEachFrame.Add(Animator);
            }

            scene.LoadSFX(SFX_Spawn);
            scene.LoadSFX(SFX_GetLoot);
        }

        public override void Dispose() {
            base.Dispose();
            // These caches are static, so they are cleared here when the stage is disposed.
            BallAbstract.ClearBodyCache();
            BallScoring.ClearBallScoringCache();
            BallLoot.ClearBallLootCache();
            Projectile.ClearProjectileSimpleCache();
            BallMagnet.ClearBallMagnetCache();
            BallSpikey.ClearBallSpikeyCache();
            BallPulsar.ClearBallPulsarCache();
            SpawnIncoming.ClearCache();
        }

        public void UpdateScreen(ScreenDimensions screen) {
            Coordinates.Recalibrate(screen);
        }

        public override void Draw() {
            if (Lasers != null) Lasers.Draw(SpriteManager);
            Vector2 pos;
            Vector2 screenPos = Vector2.Zero;
            Vector2 origin = Vector2.Zero;
            Color color = Color.White;
            Vector2 offset = Vector2.Zero;

            for (int i = 0; i < BallSpriteSheets.Length; i++) {
                var sheet = BallSpriteSheets[i];
                foreach (var drawable in BallSpriteSets[i]) {
                    pos = drawable.WorldPosition;
                    Coordinates.WorldToScreen(ref pos, ref screenPos);
                    Rectangle source = sheet.SourceRectangle(drawable.FrameIndex);
                    offset = drawable.SpriteOffset;
                    // The origin is the frame's centre plus the drawable's offset; integer
                    // division drops the half, so a 33-wide frame gives 16.
                    origin.X = (source.Width / 2) + offset.X;
                    origin.Y = (source.Height / 2) + offset.Y;
                    SpriteManager.DrawVectorTexture(sheet.Texture, ref screenPos, ref source, ref color, -drawable.Rotation, ref origin, 1);
                }
            }

            foreach (var body in PlayerBodies) {
                if (body != null) {
                    pos = body.WorldPosition;
                    Coordinates.WorldToScreen(ref pos, ref screenPos);
                    if (body.AimVisible) {
                        Rectangle source;
                        // Player sheet frames sit at offsets from PlayerIndex: +8 aim, +0 body, +4
                        // arm, +12 marker. They are drawn aim, body, arm, then marker, so the arm
                        // covers the body.
                        source = PlayerSpriteSheet.SourceRectangle(body.PlayerIndex + 8);
                        SpriteManager.DrawVectorTexture(PlayerSpriteSheet.Texture, ref screenPos, ref source, ref color, -body.ArmRotation, ref PhysicsObjects.PlayerBody.AimOrigin, 1);
                    }
                    {
                        Rectangle source;
                        source = PlayerSpriteSheet.SourceRectangle(body.PlayerIndex); 
                        SpriteManager.DrawVectorTexture(PlayerSpriteSheet.Texture, ref screenPos, ref source, ref color, -body.BodyRotation, ref PhysicsObjects.PlayerBody.BodyOrigin, 1);
                    }
                    {
                        Rectangle source;
                        source = PlayerSpriteSheet.SourceRectangle(body.PlayerIndex + 4);
                        SpriteManager.DrawVectorTexture(PlayerSpriteSheet.Texture, ref screenPos, ref source, ref color, -body.ArmRotation, ref PhysicsObjects.PlayerBody.ArmOrigin, 1); 
                    }
                    if (body.MarkerVisible) {
                        Rectangle source;
                        source = PlayerSpriteSheet.SourceRectangle(body.PlayerIndex + 12);
                        // The marker is drawn at the aiming marker's own position, so screenPos is
                        // recomputed, and it is drawn unrotated.
                        pos = body.MarkerAiming.WorldPosition;
                        Coordinates.WorldToScreen(ref pos, ref screenPos);
                        SpriteManager.DrawVectorTexture(PlayerSpriteSheet.Texture, ref screenPos, ref source, ref color, 0, ref PhysicsObjects.PlayerBody.MarkerOrigin, 1);
                    }
                }
            }

            // Animations are drawn last, on top of balls and players.
            Animator.Draw(SpriteManager);
        }
        
        #region Physics

        public static float PhysicsTimeDelta(GameTime gameTime) {
            // Converts elapsed milliseconds to seconds and caps the result at MinStep: a 50 ms
            // frame steps 1/30 s (about 33 ms), while a 16 ms frame steps 0.016 s.
            return Math.Min((float)(gameTime.ElapsedGameTime.TotalMilliseconds * 1E-3), MinStep);
        }

        public void Update(GameTime gameTime) {
            // The per-frame updaters run even when Frozen, so animations keep playing.
            foreach (IUpdateEachFrame a in UpdateEachFrame) a.Update(gameTime);
            if (!Frozen) {
                if (Lasers != null) Lasers.Update(gameTime);
                physicsWorld.Step(PhysicsTimeDelta(gameTime));
            }
            // Balls are recounted only when State flags a change, after the physics step.
            if (State.BallChange) State.CountBalls();
        }

        #endregion
    }
}
