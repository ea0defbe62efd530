using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Dalvaria.Sprites;
using Dalvaria.Utils;

namespace BefuddledBears.Puzzle.Stage
{
    /// <summary>
    /// Animators are grouped by sheet index so each list draws from a single texture. Finished
    /// animators are pooled in cache for reuse.
    /// </summary>
    class AnimatorManager : IUpdateEachFrame
    {
        private List<Animator>[] active;
        private Stack<Animator> cache;

        private SpriteSheet[] sheets;
        private Dictionary<String, int> sheetNames;
        private StageCoordinates coords;

        public AnimatorManager(SpriteSheet[] sheets, 
            Dictionary<String, int> sheetNames, StageCoordinates coords)
        {
            this.sheets = sheets;
            this.sheetNames = sheetNames;
            this.coords = coords;
            active = new List<Animator>[sheets.Length];
            for (int i = 0; i < active.Length; i++)
            {
                active[i] = new List<Animator>();
            }
            cache = new Stack<Animator>();
        }

        private void Play(int sheetIndex, int startFrame, int numFrames, float period, 
            ref Vector2 worldPos, float worldRot)
        {
            Animator anim;
            // A pooled animator is safe to reuse because Set overwrites its frame state and
            // Position and Rotation are assigned below.
            anim = cache.Count > 0 ? cache.Pop() : new Animator();

            anim.Set(sheets[sheetIndex], startFrame, numFrames, period);

            // worldPos is passed by ref only to avoid a copy. The public overloads pass their own
            // parameter copies, so callers' vectors are not affected.
            coords.WorldToScreen(ref worldPos, ref anim.Position);
            // Rotation sign is flipped between world and screen space.
            anim.Rotation = -worldRot;

            active[sheetIndex].Add(anim);
        }

        /// <summary>
        /// Starts an animation given the name of the sheet, the index of the first frame, the number of frames,
        /// the seconds period to play all the frames over, the world position at which to center the 
        /// animation, and the rotation in radians to play the frame at.
        /// </summary>
        public void Play(String sheetName, int startFrame, int numFrames, float period, 
            Vector2 worldPos, float worldRot)
        {
            // An unknown sheet name throws KeyNotFoundException from the dictionary indexer.
            Play(sheetNames[sheetName], startFrame, numFrames, period, ref worldPos, worldRot);
        }
        /// <summary>
        /// Starts an animation given the name of the sheet, the name of the first frame, the number of frames,
        /// the seconds period to play all the frames over, the world position at which to center the 
        /// animation, and the rotation in radians to play the frame at.        
        /// </summary>
        public void Play(String sheetName, String startFrame, int numFrames, float period, 
            Vector2 worldPos, float worldRot)
        {
            int sheetIndex = sheetNames[sheetName];
            Play(sheetIndex, sheets[sheetIndex].GetIndex(startFrame), numFrames, period, ref worldPos, worldRot);
        }

        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < active.Length; i++)
            {
                // The list is walked backwards so RemoveAt does not shift entries that are not yet
                // visited.
                for (int j = active[i].Count - 1; j >= 0; j--)
                {
                    if (active[i][j].Update(elapsed))
                    {
                        Animator removing = active[i][j];
                        active[i].RemoveAt(j);
                        // The animator is cleared before pooling so no stale rectangle or position
                        // carries over.
                        removing.Empty();
                        cache.Push(removing);
                    }
                }
            }
        }

        public void Draw(GameComponentSprites SpriteManager)
        {
            Color c = Color.White;
            for (int i = 0; i < active.Length; i++)
            {
                var tex = sheets[i].Texture;
                // Sheets are drawn in index order. Within a sheet, the newest animator is drawn
                // first.
                for (int j = active[i].Count - 1; j >= 0; j--)
                {
                    Animator a = active[i][j];
                    SpriteManager.DrawVectorTexture(tex, ref a.Position, ref a.SourceRect,
                        ref c, a.Rotation, ref a.Origin, 1);
                }
            }
        }
    }
}
