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

			SettingsDriver sm = scene.DataManager.DriverSettings[sa.DriverID];

			int numObjEntries = sm.Conditions.Length;
			int numHS = sm.HighScore < 0 ? 0 : 1;
			int totalDisp = numObjEntries + numHS;

			spriteset = new SpritesetStory(0, scene.SpriteManager, 10, scene.CursorManager, totalDisp);
			spriteset.LoadContent(scene);
			scene.CameraStrata.AddDrawGroup(spriteset);

			spriteset.MatchSettings(scene.DataManager, sa);
			int ndex = 0;

			if (sm.HighScore >= 0)
			{
				switch (scene.DataManager.HighScoreSettings[sm.HighScore].Type)
				{
					case SettingsHighScoreType.Score:
						spriteset.MatchObjective(ndex, "score", "Gather as much score as you can");
						break;
					case SettingsHighScoreType.Time:
						spriteset.MatchObjective(ndex, "time", "Meet the objectives as fast as possible");
						break;
					case SettingsHighScoreType.Survival:
						spriteset.MatchObjective(ndex, "marathon", "Survive for as long as possible");
						break;
					case SettingsHighScoreType.ItemUse:
						spriteset.MatchObjective(ndex, "itemuse", "Use as few items as possible");
						break;
					default:
						break;
				}
				ndex++;
			}

			for (int i = 0; i < sm.Conditions.Length; ndex++, i++)
			{
				bool pa = DriverManager.DoubleToBool(sm.Conditions[i].Parameters[0]);
				int par = 0;
				if (sm.Conditions[i].Parameters.Length > 1)
					par = DriverManager.DoubleToInt(sm.Conditions[i].Parameters[1]);

				switch (sm.Conditions[i].Type)
				{
					case 0:
						spriteset.MatchObjective(ndex, "score", "Gather " + par + " score");
						break;
					case 1:
						spriteset.MatchObjective(ndex, "bcount", "Keep the number of targets below " + par);
						break;
					case 2:
						if (pa)
							spriteset.MatchObjective(ndex, "marathon", FormatTime("Survive for {0}", par));
						else
							spriteset.MatchObjective(ndex, "marathon", FormatTime("Meet objectives in less than {0}", par));
						break;
					case 3:
						if (pa)
							spriteset.MatchObjective(ndex, "itemuse", "Only " + par + " item uses allowed");
						else
							spriteset.MatchObjective(ndex, "itemuse", "Use " + par + " or less items");
						break;
					case 4:
						spriteset.MatchObjective(ndex, "damage", "Destroy all targets");
						break;
					case 5:
						if (pa)
							spriteset.MatchObjective(ndex, "damage", "Destroy any target");
						else
							spriteset.MatchObjective(ndex, "damage", "Do not destroy any targets");
						break;
					case 6:
						spriteset.MatchObjective(ndex, "damage", "Bring all targets to the brink of destruction");
						break;
				}
			}


			for (int p = 0; p < scene.PlayerManager.MaxPlayers; p++)
			{
				if (scene.PlayerManager.IsPlayerActive((PlayerIndex)p))
				{
					spriteset.SetObjPlayer(p);
					break;
				}
			}
		}

		private string FormatTime(string str, int seconds)
		{
			return string.Format(str, string.Format("{0:D2} : {1:D2}", seconds / 60, seconds % 60));
		}

		public override void Dispose()
		{
			spriteset.Dispose();
		}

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
