/*
 * Story-mode stage subscene whose constructor looks up the chosen act's driver settings and fills
 * a SpritesetStory with objective rows: one for the high-score goal if there is one, then one per
 * driver condition. It then marks the first active player. Apart from positioning and disposal,
 * every subscene hook is empty, so it ignores input and activation.
 */
using BefuddledBears.Common;
using BefuddledBears.Puzzle.Driver;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Selection
{
	public abstract class SCSSubsceneStage : SCSSubsceneBase
	{
		public SCSSubsceneStage(SceneCharSelect scene)
			: base(scene)
		{
		}
	}

	class SCSSSStory : SCSSubsceneStage
	{
		private SpritesetStory spriteset;

		public SCSSSStory(SceneCharSelect scene)
			: base(scene)
		{
			ChoicesStory sc = scene.Choices.StoryChoices;
			SettingsStoryAct sa = scene.DataManager.StorySettings[sc.DataIndex].Acts[sc.ActIndex];

			SettingsDriver driver = scene.DataManager.DriverSettings[sa.DriverID];

			int numObjEntries = driver.Conditions.Length;
			// There is one row per condition plus one when a high score is set: 3 conditions with
			// HighScore 2 give 4 rows, and with HighScore -1 they give 3.
			int numHS = driver.HighScore < 0 ? 0 : 1;
			int totalDisp = numObjEntries + numHS;

			spriteset = new SpritesetStory(0, scene.SpriteManager, 10, scene.CursorManager, totalDisp);
			spriteset.LoadContent(scene);
			scene.CameraStrata.AddDrawGroup(spriteset);

			spriteset.MatchSettings(scene.DataManager, sa);
			int objIndex = 0;

			// The high-score row takes index 0 and pushes the conditions down by one; an unlisted
			// high-score type leaves row 0 unfilled but still consumes it.
			if (driver.HighScore >= 0)
			{
				switch (scene.DataManager.HighScoreSettings[driver.HighScore].Type)
				{
					case SettingsHighScoreType.Score:
						spriteset.MatchObjective(objIndex, "score", "Gather as much score as you can");
						break;
					case SettingsHighScoreType.Time:
						spriteset.MatchObjective(objIndex, "time", "Meet the objectives as fast as possible");
						break;
					case SettingsHighScoreType.Survival:
						spriteset.MatchObjective(objIndex, "marathon", "Survive for as long as possible");
						break;
					case SettingsHighScoreType.ItemUse:
						spriteset.MatchObjective(objIndex, "itemuse", "Use as few items as possible");
						break;
					default:
						break;
				}
				objIndex++;
			}

			// objIndex advances together with i, so condition i fills row i + numHS.
			for (int i = 0; i < driver.Conditions.Length; objIndex++, i++)
			{
				// Every condition reads Parameters[0] as its flag, so each needs at least one
				// parameter; value stays 0 when there is no second one.
				bool op = DriverManager.DoubleToBool(driver.Conditions[i].Parameters[0]);
				int value = 0;
				if (driver.Conditions[i].Parameters.Length > 1)
					value = DriverManager.DoubleToInt(driver.Conditions[i].Parameters[1]);

				// Types 0 to 6 pick the icon and text, with op choosing between two wordings for
				// types 2, 3 and 5; any other type leaves its row unfilled.
				switch (driver.Conditions[i].Type)
				{
					case 0:
						spriteset.MatchObjective(objIndex, "score", "Gather " + value + " score");
						break;
					case 1:
						spriteset.MatchObjective(objIndex, "bcount", "Keep the number of targets below " + value);
						break;
					case 2:
						if (op)
							spriteset.MatchObjective(objIndex, "marathon", FormatTime("Survive for {0}", value));
						else
							spriteset.MatchObjective(objIndex, "marathon", FormatTime("Meet objectives in less than {0}", value));
						break;
					case 3:
						if (op)
							spriteset.MatchObjective(objIndex, "itemuse", "Only " + value + " item uses allowed");
						else
							spriteset.MatchObjective(objIndex, "itemuse", "Use " + value + " or less items");
						break;
					case 4:
						spriteset.MatchObjective(objIndex, "damage", "Destroy all targets");
						break;
					case 5:
						if (op)
							spriteset.MatchObjective(objIndex, "damage", "Destroy any target");
						else
							spriteset.MatchObjective(objIndex, "damage", "Do not destroy any targets");
						break;
					case 6:
						spriteset.MatchObjective(objIndex, "damage", "Bring all targets to the brink of destruction");
						break;
				}
			}


			// Only the lowest-numbered active player is passed to SetObjPlayer, and with no active
			// player it is not called.
			for (int p = 0; p < scene.PlayerManager.MaxPlayers; p++)
			{
				if (scene.PlayerManager.IsPlayerActive((PlayerIndex)p))
				{
					spriteset.SetObjPlayer(p);
					break;
				}
			}
		}

		/// <summary>
		/// Splits the seconds into minutes and seconds of two digits each: 125 gives "02 : 05", so
		/// "Survive for {0}" becomes "Survive for 02 : 05".
		/// </summary>
		private string FormatTime(string str, int seconds)
		{
			return string.Format(str, string.Format("{0:D2} : {1:D2}", seconds / 60, seconds % 60));
		}

		public override void Dispose()
		{
			spriteset.Dispose();
		}

		/// <summary>
		/// Both overrides skip the base, so IsActive stays false for this subscene.
		/// </summary>
		public override void Activate()
		{
		}

		public override void Inactivate()
		{
		}

		public override void RefreshSpritePositions(Dalvaria.Sprites.ResizableRect screenBounds, Dalvaria.Sprites.ResizableRect sceneBounds)
		{
			spriteset.Position(sceneBounds);
		}

		public override void RefreshUnlockables()
		{
		}

		public override void UpdateSprites()
		{
		}

		public override void HandleTriggeredInput(PlayerIndex playerIndex, SceneCharSelectButton button, Vector2 cursorPosition, Dalvaria.Cursor.CursorHandle cursorOver)
		{
		}

		public override void HandlePlayerActivationChange(PlayerIndex playerIndex, bool active)
		{
		}

		public override void UpdateCursorOffset(Vector2 offset)
		{
		}
	}
}
