using System;
using System.Collections.Generic;
using BefuddledBearsSettings;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Common
{
	/// <summary>
	/// Turns a SettingsFancyText item list into positioned displays. It records which display
	/// indices use each font and each sheet, so drawing can go one font or sheet at a time.
	/// </summary>
	public class FancyTextParse
	{
		//The parent drawer
		private FancyTextDrawer parent;

		//The parsed components
		public Vector2 MaxDimensions = Vector2.Zero;
		/// <summary>
		/// FontSets and SheetSets hold indices into this list, so displays are only ever appended.
		/// </summary>
		internal List<FancyTextDrawerDisplay> Displays;

		//The component parts
		internal Set<int>[] FontSets;
		internal Set<int>[] SheetSets;

		//Constructor
		public FancyTextParse(FancyTextDrawer parent, SettingsFancyText settings)
		{
			//Set the parent of the FancyTextDrawer (to retrieve the Fonts and SpriteSheets)
			this.parent = parent;

			//Create the FancyTextDisplay list
			Displays = new List<FancyTextDrawerDisplay>();

			//Create a set for each font
			FontSets = new Set<int>[parent.Fonts.Length];

			//Loop through the font array, creating and clearing the sets
			for (int i = 0; i < FontSets.Length; i++)
			{
				//Create the sets
				FontSets[i] = new Set<int>();
			}

			//Create a set for each spritesheet
			SheetSets = new Set<int>[parent.Sheets.Length];
			//Loop through the sprite sheets, creating and clearing the sets
			for (int i = 0; i < SheetSets.Length; i++)
			{
				//Create the sets
				SheetSets[i] = new Set<int>();
			}

			//Parse the settings into components
			Parse(settings);
		}
		
		/// <summary>
		/// Items are split into lines. A NewLine always closes the pending line. LineHeightFont,
		/// LineHeightVar and Justify close it only if Text or Sprite items are waiting. The closing
		/// item's index becomes the next lineStart, so that control item is applied at the start of
		/// the next line. Font, Sheet and TextColor never close a line; they take effect in order
		/// inside ParseProcess. Fonts[0] must be loaded before parsing.
		/// </summary>
		private void Parse(SettingsFancyText settings)
		{
			//Clear the old parse
			MaxDimensions = Vector2.Zero;

			//Clear the font sets
			for (int i = 0; i < FontSets.Length; i++)
			{
				//Clear the sets
				FontSets[i].Clear();
			}

			//Clear the sheet sets
			for (int i = 0; i < SheetSets.Length; i++)
			{
				//Clear the sets
				SheetSets[i].Clear();
			}

			//Parse memory
			ParseMemory memory = new ParseMemory
			{
				Font = 0,
				Sheet = 0,
				Color = Color.Black,
				Justify = 0.0f,
				LineHeight = parent.Fonts[0].LineSpacing
			};

			//Line tracker
			bool waitingForParse = false;
			// A control item met while nothing is waiting leaves lineStart where it is, so it is
			// still replayed when that line is processed.
			int lineStart = 0;
			// cumLineHeight is the top Y of the next line. Each NewLine adds the current line
			// height, even for an empty line.
			float cumLineHeight = 0.0f;

			//Loop through each string, create it and add it to the list
			for (int i = 0; i < settings.Items.Length; i++)
			{
				//Current item
				SettingsFancyTextItem item = settings.Items[i];

				//Check the item type
				switch (item.Type)
				{
					//case parse
					case SettingsFancyTextItemType.NewLine:
					//Case fontsize
					case SettingsFancyTextItemType.LineHeightFont:
					//Case reset
					case SettingsFancyTextItemType.LineHeightVar:
					//Case justify
					case SettingsFancyTextItemType.Justify:

						//Check if there is a line waiting to be parsed
						if (item.Type == SettingsFancyTextItemType.NewLine)
						{
							//Parse is next in line
							waitingForParse = true;
						}

						//Check if this line was waiting to be parsed
						if (waitingForParse)
						{
							//Parse the line
							ParseProcess(settings, ref memory, lineStart, i, cumLineHeight);

							//Update the parse start to the current index
							lineStart = i;

							//Parse has been consummated
							waitingForParse = false;
						}

						//Check if this is a parse
						if (item.Type == SettingsFancyTextItemType.NewLine)
						{
							//Update the cumulative line height with the current item's line height
							cumLineHeight += memory.LineHeight;

							//Update the max dimensions to account for the new cumulative line height
							MaxDimensions.Y += memory.LineHeight;
						}

						//Done
						break;
					//Case string
					case SettingsFancyTextItemType.Text:
						//Parse is waiting to after this item is read in
						waitingForParse = true;
						break;
					//Case icon
					case SettingsFancyTextItemType.Sprite:
						//Parse is waiting to after this item is read in
						waitingForParse = true;
						break;
					//Case font
					case SettingsFancyTextItemType.Font:
						//Parse is not waiting to after this item is read in
						break;
					//Case spritesheet
					case SettingsFancyTextItemType.Sheet:
						//Parse is not waiting to after this item is read in
						break;
					//Case color
					case SettingsFancyTextItemType.TextColor:
						//Parse is not waiting to after this item is read in
						break;
					//Default
					default:
						//Do nothing
					break;
				}
			}

			//Check for a line waiting deploy
			if (waitingForParse)
			{
				//Parse the line
				ParseProcess(settings, ref memory, lineStart, settings.Items.Length, cumLineHeight);

				//Update the max dimensions to account for the new cumulative line height
				MaxDimensions.Y += memory.LineHeight;
			}

			//Trim any excess ram
			Displays.TrimExcess();

			//Position the parse
			RefreshPositions();
		}

		/// <summary>
		/// Processes items lineStart to lineEnd (exclusive) as one line with its top at posY.
		/// memory is passed by ref, so font, sheet, color, justify and line height carry over to
		/// later lines.
		/// </summary>
		private void ParseProcess(SettingsFancyText settings, ref ParseMemory memory, int lineStart, int lineEnd, float posY)
		{
			//Working values
			float lineWidth = 0.0f;
			float lineHeight = 0.0f;
			bool useLineHeight = false;
			// Only the displays added by this call are shifted by the justify loop below.
			int lineParseStart = Displays.Count;

			//Loop through the items
			for (int i = lineStart; i < lineEnd; i++)
			{
				//Cache
				SettingsFancyTextItem item = settings.Items[i];

				//Check the items we want
				switch(item.Type)
				{
					//The item is a string
					case SettingsFancyTextItemType.Text:
						//cast to a string
						string str = (item as SettingsFancyTextItemString).String;

						//Measure the string
						Vector2 strDims = parent.Fonts[memory.Font].MeasureString(str);

						//Add the string to the font set
						FontSets[memory.Font].Add(Displays.Count);

						//Create a display for it
						Displays.Add(new FancyTextDrawerDisplay
						{
							String = str,
							LocalPosition = new Vector2(lineWidth, parent.Fonts[memory.Font].LineSpacing / 2),
							Color = memory.Color,
							Justify = memory.Justify
						});

						//Update the line width
						lineWidth += strDims.X;

						//Update the line height
						lineHeight = MathHelper.Max(lineHeight, strDims.Y);

						//Exit
						break;

					//The item is an icon
					case SettingsFancyTextItemType.Sprite:
						//String is the icon name
						Rectangle iconSrcRect = parent.Sheets[memory.Sheet].SourceRectangle((item as SettingsFancyTextItemString).String);

						//Add the icon to the sprite sheet set
						SheetSets[memory.Sheet].Add(Displays.Count);

						//Create a display for it
						Displays.Add(new FancyTextDrawerDisplay
						{
							SrcRect = iconSrcRect,
							LocalPosition = new Vector2(lineWidth, iconSrcRect.Height / 2.0f),
							Color = Color.White,
							Justify = memory.Justify
						});

						//Update the line width
						lineWidth += iconSrcRect.Width;

						//Update the line height
						lineHeight = MathHelper.Max(lineHeight, iconSrcRect.Height);

						//Exit
						break;

					//Font
					case SettingsFancyTextItemType.Font:
						//Cast the item to the font type and read it in, this is the active font
						memory.Font = (item as SettingsFancyTextItemInt).Number;
						
						//Exit
						break;
					
					//SpriteSheet
					case SettingsFancyTextItemType.Sheet:
						//Cast the item to the int type and read it in, this is the active sheet
						memory.Sheet = (item as SettingsFancyTextItemInt).Number;

						//Exit
						break;

					//Color
					case SettingsFancyTextItemType.TextColor:
						//Cast the item to the color type and read it in, this is the active color
						memory.Color = (item as SettingsFancyTextItemColor).Color;

						//Exit
						break;

					//Justify
					case SettingsFancyTextItemType.Justify:
						//Cast the item to the int type and read it in, this is the active justify
						memory.Justify = (item as SettingsFancyTextItemInt).Number * 0.5f;

						//Exit
						break;

					//FontSize
					case SettingsFancyTextItemType.LineHeightFont:
						//Cast the item to the int type and read in the line spacing of that font
						memory.LineHeight = parent.Fonts[(item as SettingsFancyTextItemInt).Number].LineSpacing;
						// LineHeightFont returns to a fixed height taken from that font.
						// LineHeightVar instead makes this line's tallest item the height for this
						// and later lines.
						useLineHeight = false;

						//Exit
						break;

					//Case reset
					case SettingsFancyTextItemType.LineHeightVar:
						//Line height is to be overriden
						useLineHeight = true;
						//Exit
						break;

					//Default
					default:
						break;
				}
			}

			//Check if this line height is the standard for the rest of the parse
			if (useLineHeight)
			{
				//Update the parse memory for the proper line height
				memory.LineHeight = lineHeight;
			}

			//Justify the line
			for (int i = lineParseStart; i < Displays.Count; i++)
			{
				//Justify the string
				Displays[i].LocalPosition.X -= lineWidth * memory.Justify;

				//Line everything up, why not
				Displays[i].LocalPosition.Y += posY - memory.LineHeight / 2.0f;
			}

			//Update the max dimensions
			MaxDimensions.X = MathHelper.Max(MaxDimensions.X, lineWidth);
		}

		//Call this to set the draw position
		public void RefreshPositions()
		{
			//Loop through the displays and update the draw position
			for(int i = 0; i < Displays.Count; i++)
			{
				//Update the draw position, to be read by the sprite drawer
				Displays[i].DrawPosition.X = Displays[i].LocalPosition.X + parent.Origin.X + parent.JustifyWidth * Displays[i].Justify;
				// Call again after changing Origin or JustifyWidth. A centred display (Justify
				// 0.5) in a JustifyWidth of 400 moves right by 200, so the line is centred in that
				// width.
				Displays[i].DrawPosition.Y = Displays[i].LocalPosition.Y + parent.Origin.Y;
			}
		}

		//Memory for a parse
		struct ParseMemory
		{
			/// <summary>
			/// Font and Sheet are indices into the parent's Fonts and Sheets arrays.
			/// </summary>
			public int Font;
			public int Sheet;
			public Color Color;
			public float Justify;
			public float LineHeight;
		}
	}

	//Class for drawing the hot fancy text
	public class FancyTextDrawer
	{
		//Drawing stuffs
		public SpriteFont[] Fonts;
		public SpriteSheet[] Sheets;

		//Drawing settings
		public Vector2 Origin = Vector2.Zero;
		public float JustifyWidth;

		//The parse to draw
		public FancyTextParse ActiveParse;

		//Constructor
		public FancyTextDrawer(int fonts, int sheets)
		{
			// A FancyTextParse sizes its sets from these lengths, so create it only after the
			// arrays are filled.
			Fonts = new SpriteFont[fonts];
			Sheets = new SpriteSheet[sheets];
		}

		//Static constructor for the most standard fancy text drawer
		public static FancyTextDrawer CreateStandardDrawer(SceneBBBase scene)
		{
			// The font and sheet numbers in settings refer to these slots: 0 and 1 for each.
			FancyTextDrawer returnValue = new FancyTextDrawer(2, 2);

			//Load the fonts
			returnValue.Fonts[0] = scene.Load<SpriteFont>(@"Fonts\Komika Text N", true);
			returnValue.Fonts[1] = scene.Load<SpriteFont>(@"Fonts\Komika Text B", true);

			//Load the sheets
			returnValue.Sheets[0] = scene.Load<SpriteSheet>(@"Sheets\Icons\Misc", true);
			returnValue.Sheets[1] = scene.Load<SpriteSheet>(@"Sheets\Icons\Buttons", true);

			//Give it back
			return returnValue;
		}

		//Call these functions to draw everything you need
		public void DrawFont(GameComponentSprites SpriteManager, int font)
		{
			//Dummy tracker
			Vector2 origin = Vector2.Zero;

			//Loop through all of the displays of with the font
			foreach (int i in ActiveParse.FontSets[font])
			{
				//Draw the string
				SpriteManager.DrawString(Fonts[font], ActiveParse.Displays[i].String, ref ActiveParse.Displays[i].DrawPosition, ref ActiveParse.Displays[i].Color, 0, ref origin, 1);
			}
		}
		/// <summary>
		/// Draws every icon that uses this sheet's texture, one sheet at a time.
		/// </summary>
		public void DrawSpriteSheet(GameComponentSprites SpriteManager, int sheet)
		{
			//Check if there are any displays
			if (ActiveParse.SheetSets[sheet].Count > 0)
			{
				Vector2 origin = Vector2.Zero;

				//Loop through all of the displays of with the sheet
				foreach (int i in ActiveParse.SheetSets[sheet])
				{
					SpriteManager.DrawVectorTexture(Sheets[sheet].Texture, ref ActiveParse.Displays[i].DrawPosition, ref ActiveParse.Displays[i].SrcRect, ref ActiveParse.Displays[i].Color, 0.0f, ref origin, 1);
				}
			}
		}

		//Draw everything
		public void DrawAll(GameComponentSprites SpriteManager)
		{
			//Loop through the fonts
			for (int i = 0; i < Fonts.Length; i++)
			{
				//Draw the font
				DrawFont(SpriteManager, i);
			}

			//Loop through the sheets
			for (int i = 0; i < Sheets.Length; i++)
			{
				//Draw the sheet
				DrawSpriteSheet(SpriteManager, i);
			}
		}
	}

	/// <summary>
	/// Visible starts false. The two-argument constructor leaves Drawer null, so assign Drawer
	/// before making the group visible.
	/// </summary>
	public class FancyTextDrawerGroup : DrawGroupBase
	{
		public FancyTextDrawer Drawer;
		public bool Visible;

		public FancyTextDrawerGroup(int order, GameComponentSprites gcs, int fonts, int sheets)
			: this(order, gcs)
		{
			Drawer = new FancyTextDrawer(fonts, sheets);
		}
		public FancyTextDrawerGroup(int order, GameComponentSprites gcs) : base(order, gcs)
		{

		}
		public override void Draw()
		{
			if (Visible)
			{
				Drawer.DrawAll(SpriteManager);
			}
		}
	}
}
