/*
 * Each class adds one objective panel to the HUD, sets its icon and frame colour, and keeps the
 * panel's text in step with one game value: score, ball count, items used, crumbled count, play
 * time or a countdown. Every class except ObjDisplayDontDestroy adds itself to the driver's
 * Updatable list, so its Update runs each frame and calls RefreshDisplay. RefreshDisplay rebuilds
 * the text only when the value differs from the cached one, so most frames touch no strings. A
 * team of -1 reads scene-wide totals from RecordsKeeper instead of one team's entry.
 */
using System.Linq;

using Dalvaria;
using Dalvaria.Utils;

using Microsoft.Xna.Framework;

namespace BefuddledBears.Puzzle.Driver
{
    /// <summary>
    /// Shows the score of the whole scene (team -1) or of one team, with an optional "/limit"
    /// second string.
    /// </summary>
    class ObjDisplayScore: IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;

        private int team;

        public ObjDisplayScore(ScenePuzzle scene, bool displayLimit, int team, int color)
        {
            this.scene = scene;
            // With displayLimit set, the panel gets two strings instead of one, and the second
            // holds the limit that Limit writes.
            display = scene.HUD.ObjectiveDisplays.AddObjective(displayLimit ? 2 : 1, 7, team);
            display.CompIcon.FrameName = "score";

            scene.Driver.Updatable.Add(this);

            display.FrameColor = color;
            this.team = team;
        }
        /// <summary>
        /// Writes "/" and the value into the second string, so a limit of 20 shows "/20".
        /// </summary>
        public int Limit
        {
            set
            {
                display.CompStrings[1].NTStringBuilder.Clear();
                display.CompStrings[1].NTStringBuilder.Append("/");
                display.CompStrings[1].NTStringBuilder.AppendNumber(value);
                display.JustifyStrings();
            }
        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        /// <summary>
        /// -1 means nothing has been written yet, so the first refresh always writes the text as
        /// long as the value read is not -1.
        /// </summary>
        private int displayed = -1;
        public void RefreshDisplay()
        {
            // The float score is truncated toward zero, so 12.7 shows as 12.
            int newScore = (int)(team < 0 ? scene.RecordsKeeper.Score : scene.RecordsKeeper.Teams[team].Score);

            if (displayed != newScore)
            {
                displayed = newScore;
                display.CompStrings[0].NTStringBuilder.Clear();
                display.CompStrings[0].NTStringBuilder.AppendNumber(displayed);
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }

    /// <summary>
    /// Shows the stage's current ball count, with an optional "/limit" second string. It always
    /// uses scene-wide data.
    /// </summary>
    class ObjDisplayBallCount : IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;

        public ObjDisplayBallCount(ScenePuzzle scene, bool displayLimit, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(displayLimit ? 2 : 1, 7, -1);
            display.CompIcon.FrameName = "bcount";

            scene.Driver.Updatable.Add(this);

            display.FrameColor = color;
        }
        public int Limit
        {
            set
            {
                display.CompStrings[1].NTStringBuilder.Clear();
                display.CompStrings[1].NTStringBuilder.Append("/");
                display.CompStrings[1].NTStringBuilder.AppendNumber(value);
                display.JustifyStrings();
            }
        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        private int displayed = -1;
        public void RefreshDisplay()
        {
            // The text is rewritten only when BallCount has changed since the last write.
            if (displayed != scene.Stage.State.BallCount)
            {
                displayed = scene.Stage.State.BallCount;
                display.CompStrings[0].NTStringBuilder.Clear();
                display.CompStrings[0].NTStringBuilder.AppendNumber(displayed);
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }

    /// <summary>
    /// Shows how many item uses remain under a limit, for the whole scene (team -1) or one team.
    /// </summary>
    class ObjDisplayItemUseLimit: IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;
        private int team;
        public ObjDisplayItemUseLimit(ScenePuzzle scene, int team, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(1, 9, team);
            display.CompIcon.FrameName = "itemuse";

            scene.Driver.Updatable.Add(this);

            this.team = team;

            display.FrameColor = color;
        }
        private int limit;
        /// <summary>
        /// Stores the limit and refreshes the text.
        /// </summary>
        public int Limit
        {
            set
            {
                limit = value;
                RefreshDisplay();
            }
        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        private int displayed = -1;
        public void RefreshDisplay()
        {
            // The cache holds the used count and not the remaining count, so the text is rebuilt
            // only when ItemsUsed changes.
            int itemsUsed = team < 0 ? scene.RecordsKeeper.ItemsUsed : scene.RecordsKeeper.Teams[team].ItemsUsed;

            if (displayed != itemsUsed)
            {
                displayed = itemsUsed;
                display.CompStrings[0].NTStringBuilder.Clear();
                // The panel shows the difference, so a limit of 5 with 2 items used shows "3
                // left".
                display.CompStrings[0].NTStringBuilder.AppendNumber(limit - displayed);
                display.CompStrings[0].NTStringBuilder.Append(" left");
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }

    /// <summary>
    /// Shows the plain count of items used so far, for the whole scene or one team, with no limit.
    /// </summary>
    class ObjDisplayItemUseCounter : IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;

        private int team;

        public ObjDisplayItemUseCounter(ScenePuzzle scene, int team, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(1, 4, team);
            display.CompIcon.FrameName = "itemuse";

            scene.Driver.Updatable.Add(this);

            this.team = team;

            display.FrameColor = color;
        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        private int displayed = -1;
        public void RefreshDisplay()
        {
            int itemsUsed = team < 0 ? scene.RecordsKeeper.ItemsUsed : scene.RecordsKeeper.Teams[team].ItemsUsed;
            if (displayed != itemsUsed)
            {
                displayed = itemsUsed;
                display.CompStrings[0].NTStringBuilder.Clear();
                display.CompStrings[0].NTStringBuilder.AppendNumber(displayed);
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }

    /// <summary>
    /// Shows the current ball count followed by " left", using the same cache rule as
    /// ObjDisplayBallCount.
    /// </summary>
    class ObjDisplayTargetsLeft: IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;
        public ObjDisplayTargetsLeft(ScenePuzzle scene, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(1, 8, -1);
            display.CompIcon.FrameName = "damage";

            scene.Driver.Updatable.Add(this);
            display.FrameColor = color;
        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        private int displayed = -1;
        public void RefreshDisplay()
        {
            if (displayed != scene.Stage.State.BallCount)
            {
                displayed = scene.Stage.State.BallCount;
                display.CompStrings[0].NTStringBuilder.Clear();
                display.CompStrings[0].NTStringBuilder.AppendNumber(displayed);
                display.CompStrings[0].NTStringBuilder.Append(" left");
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }

    /// <summary>
    /// Shows how many balls are not yet crumbled.
    /// </summary>
    class ObjDisplayCrumblesLeft : IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;
        public ObjDisplayCrumblesLeft(ScenePuzzle scene, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(1, 8, -1);
            display.CompIcon.FrameName = "damage";

            scene.Driver.Updatable.Add(this);
            display.FrameColor = color;

        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        private int displayed = -1;
        public void RefreshDisplay()
        {
            // The cache holds CrumbledCount, so the text is rewritten only when that count changes
            // and not when BallCount alone changes.
            if (displayed != scene.Stage.State.CrumbledCount)
            {
                displayed = scene.Stage.State.CrumbledCount;
                display.CompStrings[0].NTStringBuilder.Clear();
                // The remainder is BallCount minus CrumbledCount, so 10 balls with 3 crumbled
                // shows "7 left".
                display.CompStrings[0].NTStringBuilder.AppendNumber(scene.Stage.State.BallCount - displayed);
                display.CompStrings[0].NTStringBuilder.Append(" left");
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }

    /// <summary>
    /// A fixed two-line "Do not / destroy!" panel. Its text is written once in the constructor, it
    /// never joins the per-frame list, and RefreshDisplay does nothing.
    /// </summary>
    class ObjDisplayDontDestroy : IObjDisplayManager
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;
        public ObjDisplayDontDestroy(ScenePuzzle scene, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(2, 8, -1);
            display.CompIcon.FrameName = "damage";

            display.FrameColor = color;

            display.CompStrings[0].NTStringBuilder.Append("Do not");
            display.CompStrings[1].NTStringBuilder.Append("destroy!");
            display.JustifyStrings();
        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        public void RefreshDisplay()
        {
        }
    }

    /// <summary>
    /// Shows elapsed play time in whole seconds, as kept by RecordsKeeper.
    /// </summary>
    class ObjDisplayPlayTime: IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;
        public ObjDisplayPlayTime(ScenePuzzle scene, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(1, 10, -1);
            display.CompIcon.FrameName = "time";

            scene.Driver.Updatable.Add(this);
            display.FrameColor = color;

            // Setting -1 and refreshing at once fills in the text during construction, without
            // waiting for the first Update.
            lastSecond = -1;
            RefreshDisplay();
        }

        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        private int lastSecond;
        public void RefreshDisplay()
        {
            if (lastSecond != scene.RecordsKeeper.PlayTimeSeconds)
            {
                lastSecond = scene.RecordsKeeper.PlayTimeSeconds;
                display.CompStrings[0].NTStringBuilder.Clear();
                // Timer.WriteSeconds formats the second count into the builder.
                Timer.WriteSeconds(display.CompStrings[0].NTStringBuilder, lastSecond);
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }

    /// <summary>
    /// Shows a countdown driven by its own Timer, which is created for this scene.
    /// </summary>
    class ObjDisplayTimer: IObjDisplayManager, IUpdateEachFrame
    {
        private ScenePuzzle scene;
        private HUD.ObjectiveDisplay display;

        private Timer timer;
        public ObjDisplayTimer(ScenePuzzle scene, int color)
        {
            this.scene = scene;
            display = scene.HUD.ObjectiveDisplays.AddObjective(1, 10, -1);
            display.CompIcon.FrameName = "marathon";

            scene.Driver.Updatable.Add(this);
            display.FrameColor = color;

            timer = new Timer(scene);
        }

        /// <summary>
        /// Setting FinishTime starts the timer with the given value and refreshes the text straight
        /// away.
        /// </summary>
        public int FinishTime { set { timer.Start(value, false); RefreshDisplay();} }
        public int DisplaySide { get { return display.Side; } set { display.Side = value; } }
        public void NotifySplashIndex(int index)
        {
            display.StartupVisibleSplash = index;
        }
        public void RefreshDisplay()
        {
            // The timer's CheckWrite decides when the text needs rewriting, in place of a cached
            // value here.
            if (timer.CheckWrite())
            {
                display.CompStrings[0].NTStringBuilder.Clear();
                timer.Write(display.CompStrings[0].NTStringBuilder);
                display.JustifyStrings();
            }
        }


        public void Update(GameTime gameTime)
        {
            RefreshDisplay();
        }
    }
}
