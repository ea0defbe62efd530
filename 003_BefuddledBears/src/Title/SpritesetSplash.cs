using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Title
{
	//Logo screen for befuddled bears
	class SpritesetSplash : DrawGroupBase, IDrawGroupTop
	{
		//Background
		ComponentTexture compBG;
		public Texture2D Texture { get { return compBG.Texture; } set { compBG.Texture = value; } }
		/// <summary>
		/// Write-only: the tint stays white so the texture's own colours show, and only the alpha
		/// changes (float channels run 0 to 1).
		/// </summary>
		public float Alpha { set { compBG.Color = new Color(1, 1, 1, value); } }

		/// <summary>
		/// Defaults to false, so nothing is drawn until this is set.
		/// </summary>
		public bool Visible;

		//Constructor
		public SpritesetSplash(int order, GameComponentSprites gcs) : base(order, gcs)
		{
			//Create the components
			compBG = new ComponentTexture();
		}

		//Call to arrange the sprites
		public void Reposition(ResizableRect centeringBounds)
		{
			//Tell the splash to position itself relative to the game window
			PositionableHelper.Anchor(compBG, PositionablePoint.Center, centeringBounds, PositionablePoint.Center);
		}

		//Drawing
		public override void Draw()
		{
			//Check visible
			if(Visible)
			{
				//Draw the different components
				SpriteManager.DrawComponent(compBG);
			}
		}

		//This is to make the drawgrouptop interface work
		public Matrix DrawTransform { get; set; }
		/// <summary>
		/// Always null; this group never supplies an effect.
		/// </summary>
		public Effect DrawEffect { get { return null; } }
	}
}
