/*
 * Builds one results page as a table of statistics for the active players, with rows chosen by
 * PageTableType. The constructor sets the title and the rows through Setup. SetResources then
 * assigns fonts and the icon sheet, SetRecords fills the cells from a RecordsKeeper, Position lays
 * them out inside the given bounds, and DrawText and DrawIcons draw them. Shared rows have one
 * cell, and per-player rows have one cell per active player. The row of player icons appears only
 * with several players and at least one per-player row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.Results
{
	class PageTable : IResultsPage
	{
		PageTableType type;
		/// <summary>
		/// Created only when more than one player is active and null otherwise, which is why every
		/// use is guarded by playersBeforeLine.
		/// </summary>
		ComponentSheetManual[] compPlayers;
		ComponentString compTitle;
		/// <summary>
		/// Shared rows come first, then per-player rows, and SetRecords addresses them by this
		/// index order.
		/// </summary>
		PageTableLine[] lines;
		/// <summary>
		/// Indices into RecordsKeeper.Players; cell i of a per-player row belongs to
		/// activePlayers[i].
		/// </summary>
		List<int> activePlayers;

		public string Icon
		{
			get
			{
				switch (type)
				{
					case PageTableType.Score:
						return "score";
					case PageTableType.Time:
						return "time";
					case PageTableType.ItemScore:
						return "bonus";
					case PageTableType.ItemUse:
						return "bomb";
					case PageTableType.Resources:
						return "chroma";
					case PageTableType.Targets:
						return "damage";
					case PageTableType.Misc:
						return "critical";
					default:
						return "empty";
				}
			}
		}

		/// <summary>
		/// Row index before which the player icons go, or -1 when no icon row is shown.
		/// </summary>
		int playersBeforeLine = -1;

		public PageTable( List<int> activePlayers, PageTableType type )
		{
			this.type = type;
			this.activePlayers = activePlayers;
			int n = activePlayers.Count;
			playersBeforeLine = -1;

			// Setup the player indicators
			if ( n > 1 )
			{
				compPlayers = new ComponentSheetManual[n];
				for ( int i = 0 ; i < n ; i++ )
				{
					compPlayers[i] = new ComponentSheetManual()
					{
						FrameName = SpritesetResults.PlayerIconFrames[activePlayers[i]],
					};
				}
			}

			// Set up the title
			compTitle = new ComponentString()
			{
				Color = Color.Black,
			};
			switch ( type )
			{
				default:
					break;

				case PageTableType.Score:
					Setup( "Score breakdown", new string[] { },
						new string[] {
							"Total",
							"Average gain",
							"Highest gain",
							"Per second",
							"Total lost",
						} );
					break;

				case PageTableType.Time:
					Setup( "Playtime", new string[] { "Total" }, new string[] { } );
					break;

				case PageTableType.ItemUse:
					Setup( "Item uses", new string[] { }, new string[] {
						"Total",
						"Default bomb",
						"Item #1",
						"Item #2",
						"Item #3",
					} );
					break;

				case PageTableType.ItemScore:
					Setup( "Item score gains", new string[] { },
						new string[] {
							"Default bomb",
							"Item #1",
							"Item #2",
							"Item #3",
						} );
					break;

				case PageTableType.Targets:
					Setup( "Targets",
						new string[] { "Largest count", },
						new string[] {
						"Destroys", "Largest chain"
					} );
					break;

				case PageTableType.Resources:
					Setup( 
						"Loot and Resources",
						new string[] { },
						new string[] {
						"Loot pickups",
						"Munitions used",
						"Power used",
						"Chroma used"
					} );
					break;

				case PageTableType.Misc:
					Setup( 
						"Miscellaneous",
						new string[] { },
						new string[] {
						"Powerups gained",
						"Total mileage",
						"Total criticals"
					} );
					break;
			}
		}

		private void Setup( string title, string[] noPlayerLines, string[] playerLines )
		{
			compTitle.String = title;
			lines = new PageTableLine[noPlayerLines.Length + playerLines.Length];
			for ( int i = 0 ; i < noPlayerLines.Length ; i++ )
			{
				// Shared rows hold one cell whatever the player count.
				lines[i] = new PageTableLine( noPlayerLines[i], 1 );
			}
			for ( int i = 0 ; i < playerLines.Length ; i++ )
			{
				lines[noPlayerLines.Length + i] = new PageTableLine( playerLines[i], activePlayers.Count );
			}
			// Icons head the first per-player row, which for Targets with two players is row 1,
			// after the shared Largest count row. Time has no per-player rows, so it never gets
			// icons.
			playersBeforeLine = activePlayers.Count > 1 && playerLines.Length > 0 ? noPlayerLines.Length : -1;
		}

		public void SetResources(SpriteFont font, SpriteSheetRuntime.SpriteSheet iconSheet)
		{
			compTitle.Font = font;
			// Must run after construction has built lines; every cell of every row gets the same
			// font.
			for ( int i = 0 ; i < lines.Length ; i++ )
			{
				lines[i].CompName.Font = font;
				for ( int j = 0 ; j < lines[i].CompDatas.Length ; j++ )
				{
					lines[i].CompDatas[j].Font = font;
				}
			}

			// Assign the icons
			if ( playersBeforeLine >= 0 )
			{
				for ( int i = 0 ; i < compPlayers.Length ; i++ )
				{
					compPlayers[i].Sheet = iconSheet;
				}
			}
		}

		public void SetRecords( RecordsKeeper records )
		{

			// Set the data
			switch ( type )
			{
				default:
					return;

				case PageTableType.Score:
					float playTimeSeconds = (float)records.PlayTime.TotalSeconds;
					for ( int i = 0 ; i < activePlayers.Count ; i++ )
					{
						int ind = activePlayers[i];
						int sgains = records.Players[ind].ScoreGains;
						float totalScore = records.Players[ind].TotalScore;
						lines[0].CompDatas[i].String = Convert.ToString( (int)( records.Players[ind].Score ) );
						// Average gain divides total score by the number of gains, and Per second
						// divides it by play time; both show 0 rather than dividing by zero.
						lines[1].CompDatas[i].String = string.Format( "{0:F2}", sgains == 0 ? 0f : totalScore / sgains);
						lines[2].CompDatas[i].String = Convert.ToString( (int)( records.Players[ind].LargestScore ) );
						lines[3].CompDatas[i].String = string.Format( "{0:F2}", playTimeSeconds == 0 ? 0f : totalScore / playTimeSeconds );
						lines[4].CompDatas[i].String = Convert.ToString( (int)(records.Players[ind].ScoreLost) );
					}
					break;

				case PageTableType.Time:
					int pt = records.PlayTimeSeconds;
					int secs = pt % 60;
					int mins = pt / 60;
					// Minutes and seconds are zero-padded, so 125 seconds shows as 02 : 05.
					lines[0].CompDatas[0].String = string.Format( "{0:D2} : {1:D2}", mins, secs );
					break;

				case PageTableType.ItemUse:
					for ( int i = 0 ; i < activePlayers.Count ; i++ )
					{
						int j = activePlayers[i];
						lines[0].CompDatas[i].String = Convert.ToString( records.Players[j].ItemsUsed );
						// Row 0 is the total and rows 1 to 4 the four item slots, matching the
						// Default bomb and Item #1 to #3 labels.
						for ( int k = 0 ; k < 4 ; k++ )
						{
							lines[k + 1].CompDatas[i].String = Convert.ToString( records.Players[j].SlotsUsed[k] );
						}
					}
					break;

				case PageTableType.ItemScore:
					for ( int i = 0 ; i < activePlayers.Count ; i++ )
					{
						int j = activePlayers[i];
						float totalScore = records.Players[j].TotalScore;
						for ( int k = 0 ; k < 4 ; k++ )
						{
							// Each slot's share of total score; P2 shows a fraction of 0.25 as
							// 25.00 with a percent sign.
							lines[k].CompDatas[i].String = string.Format( "{0:P2}", totalScore == 0 ? 0f : records.Players[j].SlotScore[k] / totalScore );
						}
					}
					break;

				case PageTableType.Resources:
					for ( int i = 0 ; i < activePlayers.Count ; i++ )
					{
						int j = activePlayers[i];
						lines[0].CompDatas[i].String = Convert.ToString( records.Players[j].LootGathered );
						for ( int k = 0 ; k < 3 ; k++ )
						{
							// Rows 1 to 3 take the first three ResourcesUsed entries, rounded to
							// whole numbers.
							lines[k + 1].CompDatas[i].String = Convert.ToString( (int)Math.Round( records.Players[j].ResourcesUsed[k] ) );
						}
					}
					break;

				case PageTableType.Targets:
					// Largest count is a shared row, so only cell 0 is filled; per-player rows
					// start at 1.
					lines[0].CompDatas[0].String = Convert.ToString( records.MaxBallCount );
					for ( int i = 0 ; i < activePlayers.Count ; i++ )
					{
						int j = activePlayers[i];
						lines[1].CompDatas[i].String = Convert.ToString( records.Players[j].BallsDestroyed );
						lines[2].CompDatas[i].String = Convert.ToString( records.Players[j].LargestChain );
					}
					break;

				case PageTableType.Misc:
					for ( int i = 0 ; i < activePlayers.Count ; i++ )
					{
						int j = activePlayers[i];
						lines[0].CompDatas[i].String = Convert.ToString( records.Players[j].PowerupsGained );
						// Mileage is shown times ten and rounded, so 3.46 shows as 35.
						lines[1].CompDatas[i].String = Convert.ToString( (int)Math.Round( records.Players[j].Mileage * 10 ) );
						lines[2].CompDatas[i].String = Convert.ToString( records.Players[j].Criticals );
					}
					break;
			}
		}

		public void Position(ResizableRect bounds)
		{
			// Title
			PositionableHelper.Anchor(
				compTitle, PositionablePoint.BottomCenter,
				bounds, PositionablePoint.TopCenter,
				new Vector2( 0, 16 ) );

			// Lines

			// Compute bounds of each column, including titles
			float columnWidth = bounds.Dimensions.X / ( activePlayers.Count + 2 );
			// Width is split into players + 2 columns, the first two for row names; at width 600
			// with two players each column is 150, player 0's icon centers at 375 and its cells
			// end at 450. Rows start 48 below the top and are 24 apart.
			float curY = 48;
			for ( int i = 0 ; i < lines.Length ; i++ )
			{
				if ( playersBeforeLine == i )
				{
					for ( int p = 0 ; p < compPlayers.Length ; p++ )
					{
						PositionableHelper.Anchor(
							compPlayers[p], PositionablePoint.BottomCenter,
							bounds, PositionablePoint.TopLeft,
							new Vector2( columnWidth * ( p + 2.5f ), curY ) );
					}
					// The icon row adds 32 before the row it heads.
					curY += 32;
				}

				// Column header
				PositionableHelper.Anchor(
					lines[i].CompName, PositionablePoint.CenterLeft,
					bounds, PositionablePoint.TopLeft,
					new Vector2( 0, curY ) );

				// Contents
				if ( lines[i].CompDatas.Length == 1 )
				{
					// Single-cell rows are right-aligned to the right edge of the bounds; with one
					// active player, per-player rows land here too.
					PositionableHelper.Anchor(
					lines[i].CompDatas[0], PositionablePoint.CenterRight,
					bounds, PositionablePoint.TopRight,
					new Vector2( 0, curY ) );
				}
				else
				{
					for ( int j = 0 ; j < lines[i].CompDatas.Length ; j++ )
					{
						// Cell j right-aligns to the end of column j + 2, under the icon centered
						// in that column.
						PositionableHelper.Anchor(
							lines[i].CompDatas[j], PositionablePoint.CenterRight,
							bounds, PositionablePoint.TopLeft,
							new Vector2( columnWidth * ( j + 3 ), curY ) );
					}
				}

				// Move to next part
				curY += 24;
			}
		}

		public void DrawText(GameComponentSprites gcs)
		{
			// Title
			gcs.DrawComponent( compTitle );

			// Column headers
			for ( int i = 0 ; i < lines.Length ; i++ )
			{
				// Column title
				gcs.DrawComponent( lines[i].CompName );

				// Contents
				for ( int j = 0 ; j < lines[i].CompDatas.Length ; j++ )
				{
					gcs.DrawComponent( lines[i].CompDatas[j] );
				}

				// Done
			}
		}

		public void DrawIcons(GameComponentSprites gcs)
		{
			// Non-crazy line draws
			if ( playersBeforeLine >= 0 )
			{
				for ( int i = 0 ; i < compPlayers.Length ; i++ )
				{
					gcs.DrawComponent( compPlayers[i] );
				}
			}
		}
	}
}
