/*
 * Shows a timed message in the HUD description window and hides it when the time runs out. Show
 * sizes and places the window and starts the countdown, and Update counts down once per frame. The
 * constructor adds the object to the driver's per-frame list, so no caller has to drive Update.
 */
using Dalvaria;
using Dalvaria.Utils;

using Microsoft.Xna.Framework;


namespace BefuddledBears.Puzzle.Driver
{
    class MessageAlert: IUpdateEachFrame
    {
        private ScenePuzzle scene;
        public MessageAlert(ScenePuzzle scene)
        {
            this.scene = scene;

            this.scene.Driver.Updatable.Add(this);
        }

        private double timeRemaining;

        public void Show(int parseID, double time)
        {
            // Outside the Play state the call does nothing, and no timer starts.
            if (scene.State == ScenePuzzleState.Play)
            {
                Vector2 windowSize = scene.HUD.DescWindow.WindowFitDimensions(parseID);
                Vector2 screenMid = scene.ScreenDimensions.SpriteScreenDimensions / 2;
                // The window is centred horizontally and its top sits on the top edge of the
                // imageable area. For example, a 1280-wide screen and a 400-wide window give x =
                // 640 - 200 = 440.
                Vector2 pos = new Vector2(screenMid.X - windowSize.X / 2, scene.ScreenDimensions.ImageableRect.Position.Y);

                scene.HUD.DescWindow.Place(pos, windowSize);
                scene.HUD.DescWindow.SetParse(parseID);
                scene.HUD.DescWindow.Visible = true;

                scene.InteractiveMessage = false;
                active = true;
                timeRemaining = time;
            }
        }

        bool active = false;

        public void Update(GameTime gameTime)
        {
            if (active)
            {
                // ElapsedGameTime is subtracted each frame, so a time of 2.5 at 60 frames per
                // second hides the window after about 150 frames. Calling Show again restarts the
                // countdown.
                timeRemaining -= gameTime.ElapsedGameTime.TotalSeconds;
                if (timeRemaining <= 0)
                {
                    scene.HUD.DescWindow.Visible = false;
                    scene.InteractiveMessage = false;
                    active = false;
                }
            }
        }
    }
}
