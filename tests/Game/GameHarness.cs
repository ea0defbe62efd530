using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BefuddledBears;
using BefuddledBears.Common;
using Dalvaria.Cursor;
using Dalvaria.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace BefuddledBears.Tests
{
    /// <summary>
    /// The real game as Program starts it, stepped frame by frame at 30 frames a second of game time,
    /// with the pad stand-in pressed as a player would. Saves go to a fresh folder unless one is given.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Game time moves exactly 1/30 s per step, whatever the wall clock does. StepUntil's
        /// seconds * 30 relies on 30 frames making one second.
        /// </summary>
        static readonly TimeSpan Frame = TimeSpan.FromSeconds(1.0 / 30);

        public readonly BefuddledBearsGame Game;
        public readonly string SaveDirectory;
        TimeSpan total;
        int drawn;

        public GameHarness(int pads = 1, string saveDirectory = null)
        {
            // The "N" format gives 32 hex digits and no dashes. A second harness given the same
            // folder reads the saves the first one wrote.
            SaveDirectory = saveDirectory ?? Path.Combine(Path.GetTempPath(), "bbtest-" + Guid.NewGuid().ToString("N"));
            // StorageDevice and LocalProfiles are static, so they are set before the game is
            // built, or one test would inherit another's state.
            StorageDevice.RootDirectory = SaveDirectory;
            StorageDevice.SimulateDisconnected = false;
            LocalProfiles.Reset();
            Game = new BefuddledBearsGame();
            VirtualPads.Attach(pads);
            Game.RunOneFrame();
            object platform = typeof(Game).GetField("Platform", Any).GetValue(Game);
            platform.GetType().GetProperty("IsActive", Any).SetValue(platform, true);
        }

        /// <summary>
        /// GetField returns null for a private field declared on a base class, and GetValue then
        /// throws NullReferenceException.
        /// </summary>
        public T Field<T>(object owner, string name) { return (T)owner.GetType().GetField(name, Any).GetValue(owner); }
        public GCBBScenes Scenes { get { return Field<GCBBScenes>(Game, "sceneManager"); } }
        public GCBBPlayers Players { get { return Field<GCBBPlayers>(Game, "playerManager"); } }
        public GCGlobalSettings Global { get { return Field<GCGlobalSettings>(Game, "globalSettings"); } }
        public SceneBase Scene { get { return Scenes.Scene; } }

        /// <summary>Runs frames: the game's Update each frame, then its Draw (every sixth frame and the last:
        /// software drawing under Xvfb takes most of a test's time).</summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                total += Frame;
                GameTime time = new GameTime(total, Frame);
                Invoke("Update", time);
                // drawn keeps counting across Step calls, so the one-in-six cadence spans calls.
                // The last frame of each call is always drawn. When BeginDraw returns false, both
                // Draw and EndDraw are skipped.
                if ((++drawn % 6 == 0 || i == frames - 1) && (bool)Invoke("BeginDraw"))
                {
                    Invoke("Draw", time);
                    Invoke("EndDraw");
                }
            }
        }

        object Invoke(string method, params object[] args)
        {
            // The overload is picked by the runtime types of the arguments: a GameTime picks
            // Update(GameTime), and no arguments pick the parameterless method.
            return typeof(BefuddledBearsGame).GetMethod(method, Any, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(Game, args);
        }

        /// <summary>Steps until the condition holds (or fails the test after the given seconds of game time).</summary>
        public void StepUntil(Func<bool> condition, double seconds = 20)
        {
            // The condition is checked before each frame, so one that already holds costs no
            // frame.
            for (int i = 0; i < seconds * 30; i++)
            {
                if (condition())
                    return;
                Step();
            }
            throw new TimeoutException("still in " + (Scene == null ? "no scene" : Scene.GetType().Name));
        }

        public T WaitFor<T>(double seconds = 20) where T : SceneBase
        {
            StepUntil(() => Scene is T, seconds);
            // 40 frames is about 1.3 s of game time.
            Step(40); // the scene initializes and its fade-in ends
            return (T)Scene;
        }

        /// <summary>Presses and lets go of buttons (the game acts on release).</summary>
        public void Tap(Buttons buttons, int pad = 0)
        {
            VirtualPads.Press(pad, buttons);
            // Two frames down and two up, so at least one Update sees each state.
            Step(2);
            VirtualPads.Release(pad, buttons);
            Step(2);
        }

        /// <summary>The scene's cursor manager (held by its Cursors draw group).</summary>
        public CursorManager CursorManager
        {
            get
            {
                foreach (FieldInfo f in Scene.GetType().GetFields(Any))
                    if (f.FieldType == typeof(Cursors))
                        return ((Cursors)f.GetValue(Scene)).CursorManager;
                throw new InvalidOperationException("no cursors in " + Scene.GetType().Name);
            }
        }

        /// <summary>Moves the pad's cursor with the left stick until it is over a handle that matches.</summary>
        public ICursorInteractive PointAt(Func<ICursorInteractive, bool> match, int pad = 0)
        {
            // 600 frames gives the cursor 20 s of game time.
            for (int i = 0; i < 600; i++)
            {
                CursorManager manager = CursorManager;
                ICursorInteractive over = manager.GetCursorOverTop(pad);
                if (over != null && match(over))
                {
                    VirtualPads.SetStick(pad, Buttons.LeftStick, Vector2.Zero);
                    Step(2);
                    return over;
                }
                ICursorInteractive target = FindHandle(manager, match);
                Vector2 to = (target.CursorRect.Center - manager.GetCursorRectangle(pad).Center).ToVector2();
                // Full tilt beyond 40 px, then proportional, so the cursor slows near the target.
                // A target 20 px away gets a stick of 0.5.
                Vector2 stick = to.Length() > 40 ? Vector2.Normalize(to) : to / 40f;
                // Y is flipped because stick up is positive while screen Y grows downward.
                VirtualPads.SetStick(pad, Buttons.LeftStick, new Vector2(stick.X, -stick.Y));
                Step();
            }
            throw new TimeoutException("the cursor never reached the handle");
        }

        static ICursorInteractive FindHandle(CursorManager manager, Func<ICursorInteractive, bool> match)
        {
            // Every enumerable field of the manager is searched, and the first matching handle
            // wins.
            foreach (FieldInfo f in typeof(CursorManager).GetFields(Any))
                if (f.GetValue(manager) is System.Collections.IEnumerable list)
                    foreach (object o in list)
                        if (o is ICursorInteractive handle && match(handle))
                            return handle;
            throw new InvalidOperationException("no such handle");
        }

        public void Dispose()
        {
            if (Scene != null && Scene.IsInitialized)
                Scenes.Scene = null; // as leaving a scene does: a stage empties the puzzle's static pools, which the next game would reuse
            Game.Dispose();
            // Reset after disposal too, so the next harness starts with nobody signed in.
            LocalProfiles.Reset();
        }
    }
}
