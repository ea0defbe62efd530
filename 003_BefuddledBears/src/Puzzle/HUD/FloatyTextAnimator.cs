/*
 * Shows short rising labels over the puzzle HUD, each made of a sprite-sheet icon and a number or
 * short text. FloatyTextAnimator owns a fixed pool of FloatyTextAnimatorHandler objects, and the
 * first numActive entries are the live ones. Play fills the next free handler and positions it,
 * either directly or by converting a world position through StageCoordinates. Update ages the live
 * handlers and swaps finished ones out past the live range. Draw renders all icons and then all
 * text. SetContent must run before Play or Draw, because both use the sheet and font it stores.
 */
using System.Text;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using BefuddledBears.Puzzle.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Puzzle.HUD
{
    /// <summary>
    /// One pooled label: its icon rectangle, screen position and text, plus a countdown that ends
    /// it.
    /// </summary>
    class FloatyTextAnimatorHandler
    {
        public Rectangle SourceRect;
        public bool Active;
        public Vector2 Position;
        public Vector2 IconOrigin;

        public NTStringBuilder StringBuilder;

        private float timer;

        public FloatyTextAnimatorHandler()
        {
            Active = false;
            Position = Vector2.Zero;
            IconOrigin = Vector2.Zero;
            StringBuilder = new NTStringBuilder(4);
            
        }

        /// <summary>
        /// Limits the text to four characters. Values above 999 show "++++" and values below -999
        /// show "----". Positive values get a leading plus, so 25 becomes "+25"; zero gets no sign.
        /// </summary>
        public void Set(int number, float period)
        {
            StringBuilder.Clear();

            if (number > 999)
            {
                StringBuilder.Append("++++");
            }
            else if (number < -999)
            {
                StringBuilder.Append("----");
            }
            else 
            {
                if (number > 0)
                {
                    StringBuilder.Append("+");
                }
                StringBuilder.AppendNumber(number);
            }

            timer = period;
            Active = true;

        }

        public void Set(string str, float period)
        {
            StringBuilder.Clear();
            StringBuilder.Append(str);
            timer = period;
            Active = true;
        }

        public void Update(GameTime gameTime)
        {
            float sec = (float)gameTime.ElapsedGameTime.TotalSeconds;
            timer -= sec;
            // The label drifts upward at 8 units per second. With the 2-second period that Play
            // uses, it rises about 16 units before it ends.
            Position.Y -= sec * 8f;

            if (timer <= 0)
            {
                Active = false;
            }
        }
    }


    class FloatyTextAnimator
    {
        private FloatyTextAnimatorHandler[] animations;

        private SpriteFont font;
        private SpriteSheetRuntime.SpriteSheet sheet;

        private int numActive;

        private StageCoordinates coords;
        private Vector2 textOri;

        public FloatyTextAnimator(int numAnims, StageCoordinates coords)
        {
            this.coords = coords;

            animations = new FloatyTextAnimatorHandler[numAnims];
            numActive = 0;
            for (int i = 0; i < numAnims; i++)
            {
                animations[i] = new FloatyTextAnimatorHandler();
            }
        }

        public void SetContent(SpriteFont font, SpriteSheetRuntime.SpriteSheet sheet)
        {
            this.sheet = sheet;
            this.font = font;
            // The negative x origin draws the text 8 units to the right of the label position.
            // Half the measured line height centres the text vertically on the icon.
            this.textOri = new Vector2(-8, font.MeasureString("kj").Y / 2);
        }

        public void Play(string iconFrame, int number, Vector2 pos, bool inWorldCoords)
        {
            // When every handler is busy, the request is dropped without notice.
            if (numActive < animations.Length)
            {
                animations[numActive].Set(number, 2f);
                Setup(animations[numActive], iconFrame, ref pos, inWorldCoords);
                numActive++;
            }
        }

        public void Play(string iconFrame, string str, Vector2 pos, bool inWorldCoords)
        {
            if (numActive < animations.Length)
            {
                animations[numActive].Set(str, 2f);
                Setup(animations[numActive], iconFrame, ref pos, inWorldCoords);
                numActive++;
            }
        }

        private void Setup(FloatyTextAnimatorHandler anim, string iconFrame, ref Vector2 pos, bool inWorldCoords)
        {
            Rectangle source = sheet.SourceRectangle(iconFrame);
            anim.SourceRect = source;
            anim.IconOrigin = new Vector2(source.Width / 2f, source.Height / 2f);

            if (inWorldCoords)
            {
                coords.WorldToScreen(ref pos, ref anim.Position);
            }
            else
            {
                anim.Position = pos;
            }
        }

        public void Update(GameTime gameTime)
        {
            // The loop runs backward because the handler swapped into slot i comes from a higher
            // index that has already been updated this frame. Example: with live handlers [A, B,
            // C], B finishes at i=1. C moves to slot 1, B moves to slot 2, numActive becomes 2,
            // and A is updated next. The order of live labels is not kept.
            for (int i = numActive - 1; i >= 0; i--)
            {
                animations[i].Update(gameTime);

                if (!animations[i].Active)
                {
                    if (i < numActive - 1)
                    {
                        FloatyTextAnimatorHandler victim = animations[numActive - 1];
                        animations[numActive - 1] = animations[i];
                        animations[i] = victim;
                    }
                    numActive -= 1;
                }
            }
        }

        public void Draw(GameComponentSprites spriteManager)
        {
            Color color = Color.White;
            // Icons are drawn in a first pass and text in a second, so every label's text lands on
            // top of every icon.
            for (int i = numActive - 1; i >= 0; i--)
            {
                spriteManager.DrawVectorTexture(sheet.Texture, ref animations[i].Position, ref animations[i].SourceRect,
                    ref color, 0f,
                    ref animations[i].IconOrigin,
                    1f);
            }

            for (int i = numActive - 1; i >= 0; i--)
            {
                spriteManager.DrawString(font, animations[i].StringBuilder.StringBuilder,
                    ref animations[i].Position,
                    ref color, 0f, ref textOri, 1f
                    );
            }
        }
    }
}
