// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent:
// a plain GameComponent that remembers which pad last pressed or released A (for Guide.ShowSignIn),
// and stands for the Guide's sign-in pane on the Guide button (BigButton): a press signs the pad's
// profile out, or, on a pad with none, signs a guest in.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        internal static int LastPadA = -1;
        private readonly ButtonState[] lastA = new ButtonState[4];
        private readonly ButtonState[] lastGuide = new ButtonState[4];

        public GamerServicesComponent(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < 4; i++)
            {
                PlayerIndex pindex = (PlayerIndex)i;
                GamePadState state = GamePad.GetState(pindex);
                ButtonState a = state.Buttons.A;
                if (a != lastA[i]) LastPadA = i;
                lastA[i] = a;
                ButtonState guide = state.Buttons.BigButton;
                if (guide == ButtonState.Pressed && lastGuide[i] == ButtonState.Released)
                {
                    if (Gamer.SignedInGamers[pindex] != null) LocalProfiles.SignOut(pindex);
                    else LocalProfiles.SignIn(pindex, "Guest" + (i + 1), true);
                }
                lastGuide[i] = guide;
            }
            base.Update(gameTime);
        }
    }
}
