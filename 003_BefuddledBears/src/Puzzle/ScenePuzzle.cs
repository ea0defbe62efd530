/*
 * Puzzle scene that builds every gameplay manager from the player's ChoicesCollection and then
 * runs a small state machine: each frame it updates the input handler for the current state first,
 * then only the managers that state needs. Transition methods swap draw groups in and out of one
 * shared strata and set the new state. Leaving goes through LoadScene, which after a win may wrap
 * the target scene in new-high-score and unlock scenes before handing it to the scene manager.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Dalvaria;
using Dalvaria.Audio;
using Dalvaria.Sprites;
using Dalvaria.States;

using BefuddledBears.Common;
using BefuddledBears.Selection;
using BefuddledBears.Puzzle.Input;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Driver;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Puzzle.Startup;
using BefuddledBears.Puzzle.Pause;
using BefuddledBears.Puzzle.Results;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle
{
	/// <summary>
	/// Startup, Play, Results and Pause (values 0 to 3) double as indices into the four-entry
	/// inputs array; Exit has no slot there and is set only by LoadScene.
	/// </summary>
	internal enum ScenePuzzleState
	{
		Startup,
		Play,
		Results,
		Pause,
		Exit
	}

	public class ScenePuzzle : SceneBBBase
	{

		/// <summary>
		/// Scene that holds all the pieces of the puzzle and manages interaction between pieces.
		/// </summary>

		

		internal ScenePuzzleState State { get; private set; }

		internal readonly Random Random = new System.Random();

		private bool inputEnabled = true;

		internal ChoicesCollection Choices
		{
			get;
			private set;
		}

		internal PuzzleStage Stage
		{
			get;
			private set;
		}

		internal DriverManager Driver
		{
			get;
			private set;
		}

		internal PlayerManager Players
		{
			get;
			private set;
		}

		internal ItemManager ItemManager
		{
			get;
			private set;
		}

		internal LootManager LootManager
		{
			get;
			private set;
		}

		internal DrawGroupHUD HUD
		{
			get;
			private set;
		}

		internal StartupManager StartupManager
		{
			get;
			private set;
		}

		internal Cursors Cursors
		{
			get;
			private set;
		}

		internal PauseManager PauseManager
		{
			get;
			private set;
		}

		internal ResultsManager ResultsManager
		{
			get;
			private set;
		}

		internal BallChangeManager ChangeManager
		{
			get;
			private set;
		}

		internal RecordsKeeper RecordsKeeper
		{
			get;
			private set;
		}

		internal SFXBank SFXBank
		{
			get;
			private set;
		}

		internal int MapID
		{
			get;
			private set;
		}

		/// <summary>
		/// Setting this also switches the Play-state input handler on or off, so it can only be set
		/// after Initialize has filled inputs.
		/// </summary>
		public bool InputEnabled
		{
			get
			{
				return inputEnabled;
			}
			set
			{
				this.inputEnabled = value;
				((InputStage)inputs[(int)ScenePuzzleState.Play]).Active = value;
			}
		}

		public bool InteractiveMessage
		{
			get { return ((InputStage)inputs[(int)ScenePuzzleState.Play]).InteractiveDescription; }
			set { ((InputStage)inputs[(int)ScenePuzzleState.Play]).InteractiveDescription = value; }
		}

		private DrawGroupStrata strata;
		private InputBase[] inputs;

		private BackgroundSpriteset bgSprite;
		private DrawGroupBackground bgColor;

		public ScenePuzzle(ChoicesCollection choices)
		{
			Choices = choices;
		}

		public override void Initialize()
		{
			State = ScenePuzzleState.Startup;

			// Challenge mode resolves the map from the rule and option items, while story mode
			// reads it from the selected act.
			if (Choices.Mode == ChoicesMode.Challenge)
			{
				ChoicesChallenge cc = Choices.ChallengeChoices;
				MapID = ChallengeInterpreter.FindMapID(DataManager, cc.RuleID, cc.OptionItemIDs);
			}
			else
			{
				ChoicesStory sc = Choices.StoryChoices;
				MapID = DataManager.StorySettings[sc.DataIndex].Acts[sc.ActIndex].MapID;
			}

			// A negative MapID means pick at random: with 6 map settings, Random.Next(6) yields 0
			// to 5.
			if (MapID < 0)
				MapID = Random.Next(DataManager.MapSettings.Length);

			SFXBank = new SFXBank(AudioManager, GCBBAudio.SFXGroup, 128);

			SpritesetSaveFiles.Point = PositionablePoint.TopCenter;

			Driver = new DriverManager(this);

			Stage = new PuzzleStage(1, SpriteManager, this) { Frozen = false };

			Players = new PlayerManager(this);

			ItemManager = new ItemManager(this);

			LootManager = new LootManager(this);

			HUD = new DrawGroupHUD(2, SpriteManager, this);

			bgSprite = new BackgroundSpriteset(0, this);

			StartupManager = new StartupManager(this, 3);

			Cursors = new Cursors(11, SpriteManager, PlayerManager, InputManager) { SFXChange = this.AudioManager.SFXCursor };

			ChangeManager = new BallChangeManager(this);

			bgColor = new DrawGroupBackground(-1, SpriteManager, ScreenDimensions);
			bgColor.CompScreen.Texture = Load<Texture2D>("Textures\\blank", true);
			bgColor.CompScreen.Color = new Color(236, 237, 245);

			PauseManager = new PauseManager(3, this);

			ResultsManager = new ResultsManager(this, 3, Cursors.CursorManager, 1);

			RecordsKeeper = new RecordsKeeper(this);

			// Filled by state value so that inputs[(int)State] in Update finds the handler for the
			// current state.
			inputs = new InputBase[4];
			inputs[(int)ScenePuzzleState.Startup] = new InputDummy(this);
			inputs[(int)ScenePuzzleState.Play] = new InputStage(this);
			inputs[(int)ScenePuzzleState.Pause] = new InputPause(this);
			inputs[(int)ScenePuzzleState.Results] = new InputResults(this);

			// Only active players get a player slot, a physics body and a HUD; inactive indices
			// are skipped.
			for (PlayerIndex i = (PlayerIndex)0; (int)i < PlayerManager.MaxPlayers; i++)
			{
				if (PlayerManager.IsPlayerActive(i))
				{
					Players.ActivatePlayer((int)i);
					Stage.PlayerBodies[(int)i] = new PlayerBody(this, (int)i);
					Stage.PlayerBodies[(int)i].Activate();
					HUD.AddHUDForPlayer((int)i);
				}
			}

			ItemManager.LoadSFX();

			// StartupManager is removed from this strata when play begins, while PauseManager and
			// ResultsManager are added only by the transition methods.
			strata = new DrawGroupStrata(0, SpriteManager);
			strata.AddDrawGroup(bgColor);
			strata.AddDrawGroup(bgSprite);
			strata.AddDrawGroup(Stage);
			strata.AddDrawGroup(HUD);
			strata.AddDrawGroup(StartupManager);
			strata.AddDrawGroup(Cursors);
			SpriteManager.AddDrawGroup(strata);

			// Team markers are shown only when players share teams: 4 players in 2 teams gives 4
			// != 2 and shows them, while 4 players on 4 separate teams hides them.
			HUD.SetTeamsVisible(Players.ActivePlayers.Count != Players.ActiveTeams.Count);

			HUD.LoadContent();
			PauseManager.LoadContent();
			ResultsManager.LoadContent();
			Cursors.LoadContent(this);

			// Layout runs after the LoadContent calls, and the driver start-up sequence then runs
			// before the startup overlay is completed.
			RefreshSpritePositions();

			Driver.Startup();
			ChangeManager.Transition();
			Stage.State.CountBalls();
			Driver.PreSplash();
			StartupManager.Complete();
			
			AudioManager.MusicPlayer.FadeOut(1.0f);

			GC.Collect();

			// Called last, so the loading indicator that SceneBBBase clears in Initialize stays up
			// through all of the setup above.
			base.Initialize();
		}

		internal void LoadSFX(string assetName)
		{
			SFXBank.AddSoundEffect(assetName, Load<SoundEffect>(assetName));
		}

		/// <summary>
		/// The strata is removed from the shared sprite manager so that none of this scene's groups
		/// are drawn after disposal, and Aura's static cache is emptied.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			bgSprite.Dispose();
			bgColor.Dispose();
			Driver.Dispose();
			Stage.Dispose();
			HUD.Dispose();
			StartupManager.Dispose();
			ResultsManager.Dispose();
			SFXBank.Dispose();

			SpriteManager.RemoveDrawGroup(strata);

			Aura.ClearCache();
		}

		/// <summary>
		/// The strata, cursors, stage and background follow the full-screen transform, while the
		/// HUD, startup, pause and results panels are placed inside the 4:3 imageable rectangle.
		/// </summary>
		public override void RefreshSpritePositions()
		{
			strata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			Cursors.RefreshPositions(ScreenDimensions);
			Stage.UpdateScreen(ScreenDimensions);
			bgSprite.AdjustScreen(ScreenDimensions);

			ResizableRect sceneRect = ScreenDimensions.ImageableRect4_3;
			HUD.Reposition(sceneRect);
			StartupManager.Reposition(sceneRect);
			PauseManager.Reposition(sceneRect, ScreenDimensions.SpriteScreenDimensions);
			ResultsManager.Reposition(sceneRect);
		}

		/// <summary>
		/// Kept because LoadScene takes no GameTime, but the screen transition it starts needs one.
		/// </summary>
		private GameTime lastUpdateTime;


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			lastUpdateTime = gameTime;

			// Sound effects keep updating even while the Guide is open or the game is inactive,
			// and everything below is skipped in those cases.
			SFXBank.Update(gameTime);

			if (Guide.IsVisible || !IsGameActive)
				return;

			// If any active player has signed out, every player is deactivated and the scene
			// returns to the title.
			if (PlayerManager.IsAnyActivePlayerSignedOut())
			{
				ExitToTitle();
				return;
			}

			// Input runs before the switch, so a transition it triggers changes State in time for
			// the switch to run the new state's managers in this same frame.
			inputs[(int)State].Update(gameTime);

			switch (State)
			{
				case ScenePuzzleState.Startup:
					StartupManager.Update(gameTime);
					HUD.Update(gameTime);
					break;
				case ScenePuzzleState.Play:
					RecordsKeeper.RecordPlayTime(gameTime);
					Driver.Update(gameTime);
					Players.Update(gameTime);
					ItemManager.Update();
					ChangeManager.Transition();
					Stage.Update(gameTime);
					HUD.Update(gameTime);
					break;
				// Nothing is updated while paused, so the driver, players and stage stay frozen.
				case ScenePuzzleState.Pause:
					break;
				case ScenePuzzleState.Results:
					ResultsManager.Update(gameTime);
					break;
			}
		}

		private void TransitionState(ScenePuzzleState newState)
		{
			State = newState;
		}

		internal void TransitionStartupToPlay()
		{
			strata.RemoveDrawGroup(StartupManager);
			TransitionState(ScenePuzzleState.Play);
		}

		internal void TransitionPlayToPause()
		{
			strata.AddDrawGroup(PauseManager);
			PauseManager.Active = true;
			PauseManager.PositionCursors();
			Cursors.ShowActivePlayers();
			TransitionState(ScenePuzzleState.Pause);
		}

		internal void TransitionPauseToPlay()
		{
			strata.RemoveDrawGroup(PauseManager);
			PauseManager.Active = false;
			Cursors.HideAll();
			TransitionState(ScenePuzzleState.Play);
		}

		internal void TransitionPlayToResults(bool quit)
		{
			strata.RemoveDrawGroup(HUD);
			strata.AddDrawGroup(ResultsManager);
			ResultsManager.Begin(quit);
			ResultsManager.PositionCursors();
			Cursors.ShowActivePlayers();
			
			
			TransitionState(ScenePuzzleState.Results);
		}

		/// <summary>
		/// Wrapper scenes are built inside out, and the last one created is the scene SceneManager
		/// receives. High-record scenes wrap in list order, so the last new record is outermost.
		/// Unlock scenes are then wrapped over them in reverse order, so NewUnlocks[0] ends up
		/// outermost. Nothing is wrapped unless RecordsKeeper reports a win, and high records are
		/// checked only when the driver has a HighScoreID of 0 or more.
		/// </summary>
		private void LoadScene(SceneBBBase scene)
		{
			if (RecordsKeeper.IsWin)
			{
				if (Driver.HighScoreID >= 0)
				{
					HighRecords hr = new HighRecords(this);

					hr.RegisterHighScore(Driver.HighScoreID);

					hr.Process();

					foreach (int scoreid in hr.NewHighRecords)
					{
						scene = new HighScores.SceneScoresNew(scoreid, scene);
					}
				}

				Unlocks un = new Unlocks(this);
				un.Process();
				for (int i = un.NewUnlocks.Count - 1; i >= 0; i--)
				{
					NewUnlock u = un.NewUnlocks[i];
					scene = new StorySelect.SceneUnlocked(scene)
					{
						UnlockPlayer = u.Player,
						UnlockID = u.ID
					};
				}
			}

			TransitionManager.TransitionScreen(lastUpdateTime);
			SceneManager.Scene = scene;
			State = ScenePuzzleState.Exit;
		}

		/// <summary>
		/// If Mode is neither Challenge nor Story, no scene is loaded and State stays as it was.
		/// </summary>
		internal void ExitToNextScreen()
		{
			if (Choices.Mode == ChoicesMode.Challenge)
				LoadScene(new SceneCharSelect(Choices));
			else if (Choices.Mode == ChoicesMode.Story)
				LoadScene(new StorySelect.SceneStorySelect(Choices));
		}

		/// <summary>
		/// Replay builds a fresh puzzle with the same choices, so a random map (negative MapID) is
		/// drawn again.
		/// </summary>
		internal void ExitToReplay()
		{
			LoadScene(new ScenePuzzle(Choices));
		}

		internal void ExitToPreviousScreen()
		{
			if (Choices.Mode == ChoicesMode.Challenge)
				LoadScene(new SceneCharSelect(Choices));
			else if (Choices.Mode == ChoicesMode.Story)
				LoadScene(new StorySelect.SceneStorySelect(Choices));
		}

		internal void ExitToTitle()
		{
			for (PlayerIndex i = (PlayerIndex)0; (int)i < PlayerManager.MaxPlayers; i++)
			{
				if (PlayerManager.IsPlayerActive(i))
					PlayerManager.DeactivatePlayer(i);
			}

			LoadScene(new Title.SceneTitle(Title.TitleButton.Story));
		}
	}
}
