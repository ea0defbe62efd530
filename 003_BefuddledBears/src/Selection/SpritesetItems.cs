/*
 * Grid of item slots for selection screens, each pairing a highlightable icon, a frame texture and
 * a cursor handle that carries the item's ID and info number. MatchSettings copies an item's frame
 * name, info number and ID into a slot, and SetUnlocked toggles its lock; both finish in
 * UpdateLock, which picks the image shown. The frame texture and icon sheet are shared by all
 * slots through write-only properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using SpriteSheetRuntime;
using BefuddledBearsSettings;

namespace BefuddledBears.Selection
{
	public class SpritesetItems : DrawGroupBase
	{
		public static string LockedName = "locked";

		/// <summary>
		/// Offsets for 30 slots in four staggered rows of 8, 7, 8 and 7, spaced 80 apart across and
		/// 90 apart down, with odd rows starting 40 further right. Slot 8 opens row 1 at (112,
		/// 176), and slot 29 closes the grid at (592, 356).
		/// </summary>
		public static Vector2[] PositionOffsets = MakePositionOffsets();

		private static Vector2[] MakePositionOffsets()
		{
			Vector2[] offsets = new Vector2[30];

			Vector2[] startingOffsets = new Vector2[]
			{
				new Vector2(72, 86),
				new Vector2(112, 86)
			};

			Vector2 increment = new Vector2(80, 90);

			int index = 0;
			for (int row = 0; row < 4; row++)
			{
				bool rowWide = row % 2 == 1;
				int numSpace = rowWide ? 7 : 8;
				Vector2 start = startingOffsets[rowWide ? 1 : 0];
				for (int column = 0; column < numSpace; column++)
				{
					offsets[index++] = start + new Vector2(increment.X * column, increment.Y * row);
				}
			}

			return offsets;
		}

		private class Sprite
		{
			public ComponentHighlight CompIcon;
			public ComponentTexture CompFrame;
			public bool Unlocked;
			public CursorHandleIcon Chandle;
			public string FrameName;
			public int InfoParse;
		}

		public class CursorHandleIcon : CursorHandleInfoPanel
		{
			public int ItemID
			{
				get;
				set;
			}

			public CursorHandleIcon(IHighlightable parent, CursorManager cman)
				: base(parent, cman)
			{

			}

			public override string ToString()
			{
				return "CH-Item" + ItemID;
			}
		}

		private Sprite[] sprites;

		public Texture2D FrameTexture
		{
			set
			{
				for (int i = 0; i < sprites.Length; i++)
				{
					sprites[i].CompFrame.Texture = value;
				}
			}
		}

		public SpriteSheet IconTextureSheet
		{
			set
			{
				for (int i = 0; i < sprites.Length; i++)
				{
					sprites[i].CompIcon.Sheet = value;
				}
			}
		}

		/// <summary>
		/// Every slot starts locked; PositionSprites reads PositionOffsets by slot index, so
		/// numItems must not exceed that table's 30 entries.
		/// </summary>
		public SpritesetItems(int order, GameComponentSprites sm, CursorManager cman, int cursorOrder, int numItems)
			: base(order, sm)
		{
			sprites = new Sprite[numItems];
			for (int i = 0; i < numItems; i++)
			{
				Sprite newSprite = new Sprite();
				newSprite.CompIcon = new ComponentHighlight();
				newSprite.CompFrame = new ComponentTexture();
				newSprite.Unlocked = false;
				newSprite.Chandle = new CursorHandleIcon(newSprite.CompIcon, cman);
				newSprite.Chandle.CursorOrder = cursorOrder;

				sprites[i] = newSprite;
			}
		}

		public void PositionSprites(ResizableRect bounds)
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				Sprite sprite = sprites[i];

				PositionableHelper.Anchor(sprite.CompFrame, PositionablePoint.TopLeft, bounds, PositionablePoint.TopLeft, PositionOffsets[i]);
				// Each icon sits 4 units in from its frame's top-left corner, and the cursor
				// handle then takes the icon's bounds.
				PositionableHelper.Anchor(sprite.CompIcon, PositionablePoint.TopLeft, sprite.CompFrame, PositionablePoint.TopLeft, new Vector2(4, 4));
				sprite.Chandle.WrapToPositionable(sprite.CompIcon);
			}
		}

		public void SetCursorOffset(Vector2 off)
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].Chandle.Offset = off;
			}
		}

		public void MatchSettings(int index, SettingsItem settings)
		{
			Sprite sprite = sprites[index];
			sprite.FrameName = settings.IconFrame;
			sprite.InfoParse = settings.InfoDesc;
			sprite.Chandle.ItemID = settings.ID;
			UpdateLock(index);
		}

		public void SetUnlocked(int index, bool unlocked)
		{
			sprites[index].Unlocked = unlocked;
			UpdateLock(index);
		}

		/// <summary>
		/// A locked slot shows LockedName and sets its info number to -1, while an unlocked slot
		/// shows its own frame name and info number. In both cases the highlighted frame is the one
		/// right after the normal frame, so normal index 5 gives highlighted index 6.
		/// </summary>
		private void UpdateLock(int index)
		{
			Sprite sprite = sprites[index];
			if (!sprite.Unlocked)
			{
				sprite.CompIcon.NormalName = LockedName;
				sprite.Chandle.InfoPanelParse = -1;
			}
			else
			{
				sprite.CompIcon.NormalName = sprite.FrameName;
				sprite.Chandle.InfoPanelParse = sprite.InfoParse;
			}
			sprite.CompIcon.HighlitIndex = sprite.CompIcon.NormalIndex + 1;
		}

		public void SetCursorActive(bool active)
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].Chandle.Active = active;
			}
		}

		/// <summary>
		/// All icons are submitted before any frame.
		/// </summary>
		public override void Draw()
		{
			int numSprites = sprites.Length;
			for (int i = 0; i < numSprites; i++)
			{
				SpriteManager.DrawComponent(sprites[i].CompIcon);
			}
			for (int i = 0; i < numSprites; i++)
			{
				SpriteManager.DrawComponent(sprites[i].CompFrame);
			}
		}
	}
}
