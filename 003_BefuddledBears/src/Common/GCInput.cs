/*
 * Game component that, on Initialize, creates one Xbox input handler per player slot up to
 * maxPlayers and then updates each of them every frame; Initialize must run before Update, because
 * handlers stays null until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace BefuddledBears.Common
{
	public class GCInput : GameComponent
	{
		private InputHandler[] handlers;
		public InputHandler[] Handlers { get { return handlers; } }

		private int maxPlayers;

		public GCInput(Game game, int maxPlayers)
			: base(game)
		{
			this.maxPlayers = maxPlayers;
		}

		public override void Initialize()
		{
			handlers = new InputHandler[maxPlayers];
			for (PlayerIndex i = (PlayerIndex)0; i < (PlayerIndex)maxPlayers; i++)
			{
				handlers[(int)i] = new InputHandlerXBox(i);
			}
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			foreach (InputHandler handler in handlers)
			{
				handler.Update(gameTime);
			}
			base.Update(gameTime);
		}
	}
}
