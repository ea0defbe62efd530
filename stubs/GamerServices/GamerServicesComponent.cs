// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent:
// a plain GameComponent that remembers which pad last pressed or released A (for Guide.ShowSignIn).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        internal static int LastPadA = -1;
        private readonly ButtonState[] lastA = new ButtonState[4];

        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                ButtonState a = GamePad.GetState((PlayerIndex)i).Buttons.A;
                if (a != lastA[i]) LastPadA = i;
                lastA[i] = a;
            }
            base.Update(gameTime);
        }
    }
}
