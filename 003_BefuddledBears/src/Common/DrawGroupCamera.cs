/*
 * Keeps a 2D camera position for a draw group and turns it into the group's DrawTransform, either
 * at once through Position or through a timed scroll. StartScroll records the start and the target
 * and starts a 0.333-second TimeGradient. Update, called each frame, moves pos along that
 * gradient, and EndScroll snaps to the target. Every change to pos or ScreenMatrix rebuilds the
 * transform as the camera translation followed by the screen matrix.
 */
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Dalvaria.Utils;

namespace BefuddledBears.Common {
    class DrawGroupCamera : DrawGroupStrata, IUpdateEachFrame {
        public Vector2 Position { 
            get {
                return pos;
            }
            set {
                // A running scroll is first snapped to its target, and only then is the new value
                // applied.
                if (IsScrolling()) EndScroll();
                pos = value; 
                UpdateMatrix();
            }
        }
        private Vector2 pos = Vector2.Zero;
        public Matrix ScreenMatrix {
            get {
                return screenMatrix;
            }
            set {
                screenMatrix = value;
                UpdateMatrix();
            }
        }
        private Matrix screenMatrix = Matrix.Identity;

        private Vector2 target = Vector2.Zero;
        private Vector2 start = Vector2.Zero;
        private TimeGradient timer = new TimeGradient();

        public DrawGroupCamera(int order, GameComponentSprites gcs) : base(order, gcs) { }

        public void StartScroll(Vector2 target) {
            this.target = target;
            start = new Vector2(pos.X, pos.Y);
            timer.Start(0.333f);
        }
        public void EndScroll() {
            if (IsScrolling()) {
                timer.End();
                pos = target;
                UpdateMatrix();
            }
        }
        public void Update(GameTime time) {
            bool end = timer.Update(time);
            // The end flag covers the frame on which the timer finishes, so the final Value is
            // still applied on that frame.
            if (end || timer.IsInProgress()) {
                float apply = timer.Value;
                // Linear interpolation: with start (0,0), target (100,0) and Value 0.5, the camera
                // sits at (50,0).
                pos = new Vector2(start.X + ((target.X - start.X) * apply),
                    start.Y + ((target.Y - start.Y) * apply));
                UpdateMatrix();
            }
        }
        public bool IsScrolling() { return timer.IsInProgress(); }

        private void UpdateMatrix() {
            Matrix cameraMatrix = Matrix.CreateTranslation(-pos.X, -pos.Y, 0);
            Matrix final;
            // Translation comes first and the screen matrix second, so world points are shifted by
            // -pos and then mapped to the screen; a camera at (10,0) draws world (10,0) where the
            // screen matrix puts the origin.
            Matrix.Multiply(ref cameraMatrix, ref screenMatrix, out final);
            DrawTransform = final;
        }
    }
}
