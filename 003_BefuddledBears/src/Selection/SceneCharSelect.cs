/*
 * Runs the selection screen where active players pick a stage, characters and items before a
 * puzzle. The three choices sit side by side as subscenes, and a scrolling camera layer moves
 * between them. Initialize builds the draw layers, cursors, panels and popups, creates the
 * subscenes (the stage one depends on challenge or story mode), syncs each player's active state
 * with sign-in and controller connection, and starts in Stage mode. Each Update refreshes the
 * unlock lists when flagged, finishes a mode change once scrolling stops, updates sprites, and
 * sends each player's button press to scene-level actions or to the current subscene. Leaving goes
 * through LoadScene to the title, story select or puzzle scene.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Dalvaria.Sprites;
using Dalvaria.Savefiles;
using Dalvaria.Cursor;

using BefuddledBears.Common;
using BefuddledBears.StorySelect;
using BefuddledBears.Puzzle;
using BefuddledBears.Title;

namespace BefuddledBears.Selection
{
	/// <summary>
	/// PlayerManager calls HandlePlayerEvent on this scene through IPlayerEventWatcher; the scene
	/// adds itself to EventWatchers near the end of Initialize and removes itself first thing in
	/// Dispose.
	/// </summary>
	public class SceneCharSelect : SceneBBBase, IPlayerEventWatcher
	{
		// how wide is the 'strip' of character avatars?
		private const float PortraitWidth = 128.0f;

		// all possible scene modes (for switching characters/stage choice/items)
		internal SceneCharSelectMode CurrentMode;

		// modified based on current choices, flags to indicate
		// if any choices have changed
		internal UnlockedLists UnlockedLists;

		// display of current player states
		internal SpritesetPlayers PlayerPanels;

		// info panel/popup cursor
		private PopupManager popupManager;

		// depending on current mode, determines which subscene receives
		// an update and draw call; little wrappers on their positions..
		internal SCSSubsceneBase[] Subscenes;

		// choices to send to next scene
		internal ChoicesCollection Choices;

		// time in game, as well as delta time
		internal GameTime LastUpdateTime;

		// scene 'background' strata for static sprites
		internal DrawGroupStrata StaticStrata;

		// sub group that houses camera sprites
		internal DrawGroupCamera CameraStrata;

		// non-camera moving bg
		internal DrawGroupBackground BGStrata;

		// relative camera positions for each subscene
		private Vector2[] cameraPositions;

		// flag to indicate when transitioning into different states
		private bool transitioningMode;

		// mode transition buttons
		private SpritesetTransition transButtons;

		// ready notifier
		private SpriteReady spriteReady;

		// sprite that describes controls
		private SpriteControls spriteControls;

		// cursors
		private Cursors cursors;

		public CursorManager CursorManager
		{
			get { return cursors.CursorManager; }
		}

		// default constructor for challenge mode
		public SceneCharSelect()
			: this(null)
		{ }

		// constructor for story mode
		public SceneCharSelect(ChoicesCollection choices)
		{
			// A null argument means challenge mode; Initialize then creates a fresh
			// ChoicesCollection.
			this.Choices = choices;
		}

		public override void Initialize()
		{
			if (Choices == null)
			{
				Choices = new ChoicesCollection(PlayerManager.MaxPlayers);
			}

			// Any mode other than Challenge falls through to the story lists, which are built from
			// the story's data and act indexes.
			switch (Choices.Mode)
			{
				case ChoicesMode.Challenge:
					UnlockedLists = new ULLChallenge(DataManager, PlayerManager);
					break;
				case ChoicesMode.Story:
				default:
					UnlockedLists = new ULLStory(DataManager, PlayerManager,
						Choices.StoryChoices.DataIndex,
						Choices.StoryChoices.ActIndex);
					break;
			}

			CameraStrata = new DrawGroupCamera(0, SpriteManager);
			StaticStrata = new DrawGroupStrata(1, SpriteManager);
			BGStrata = new DrawGroupBackground(-1, SpriteManager, ScreenDimensions);

			cameraPositions = new Vector2[4];

			// The cursor manager is read only after LoadContent, and the same manager is then
			// passed to the player panels, the controls sprite and the transition buttons.
			cursors = new Cursors(100, SpriteManager, PlayerManager, InputManager);
			cursors.SFXChange = AudioManager.SFXCursor;

			cursors.LoadContent(this);
			CursorManager cmanager = CursorManager;

			StaticStrata.AddDrawGroup(cursors);

			PlayerPanels = new SpritesetPlayers(0, SpriteManager, cmanager, 0, PlayerManager);
			PlayerPanels.LoadContent(this);

			StaticStrata.AddDrawGroup(PlayerPanels);

			SpritesetSaveFiles.Point = PositionablePoint.DownLeft;

			popupManager = new PopupManager(50, this, 100);

			StaticStrata.AddDrawGroup(popupManager);

			// Starts hidden; RefreshReadyState shows it only when the choices are valid and at
			// least one player is active.
			spriteReady = new SpriteReady(10, SpriteManager)
			{
				Texture = Load<Texture2D>("Textures\\Selection\\ready")
				, Visible = false
			};

			StaticStrata.AddDrawGroup(spriteReady);

			spriteControls = new SpriteControls(10, SpriteManager, 0, cmanager);
			spriteControls.LoadContent(this);

			StaticStrata.AddDrawGroup(spriteControls);

			// Added to CameraStrata rather than StaticStrata, so these buttons scroll with the
			// subscenes instead of staying fixed on screen.
			transButtons = new SpritesetTransition(-1, SpriteManager, -1, cmanager);
			transButtons.LoadContent(this);
			
			CameraStrata.AddDrawGroup(transButtons);

			BGStrata.CompScreen.Texture = Load<Texture2D>("Textures\\blank", true);
			BGStrata.CompScreen.Color = new Color(236, 237, 245);

			// Indexed by mode, so a subscene's slot must match its mode value. All three slots
			// must be filled before RefreshSpritePositions below, because it loops over every
			// entry.
			Subscenes = new SCSSubsceneBase[3];
			Subscenes[(int)SceneCharSelectMode.Character] = new SCSSubsceneChar(this);
			Subscenes[(int)SceneCharSelectMode.Items] = new SCSSubsceneItem(this);
			switch (Choices.Mode)
			{
				case ChoicesMode.Challenge:
					Subscenes[(int)SceneCharSelectMode.Stage] = new SCSSSChallenge(this);
					break;
				case ChoicesMode.Story:
				default:
					Subscenes[(int)SceneCharSelectMode.Stage] = new SCSSSStory(this);
					break;
			}

			// Preloads the popup text for the controls sprite; the Forward handler shows this same
			// entry when the controls handle is chosen.
			LoadParse(SpriteControls.ParseID);

			RefreshSpritePositions();

			// Players left active who are now signed out or disconnected are deactivated. Every
			// player then goes through the activation or deactivation handler directly, because
			// the scene is not yet registered for player events.
			for (int i = 0; i < PlayerManager.MaxPlayers; ++i)
			{
				PlayerIndex pindex = (PlayerIndex)i;

				if (PlayerManager.IsPlayerActive(pindex))
				{
					if (!PlayerManager.IsPlayerSignedIn(pindex) ||
						!InputManager.Handlers[i].Connected)
					{
						PlayerManager.DeactivatePlayer(pindex);
					}
				}

				if (PlayerManager.IsPlayerActive(pindex))
				{
					HandlePlayerActivation(pindex);
				}
				else
				{
					HandlePlayerDeactivation(pindex);

					// disable player from joining in story mode
					if (Choices.Mode == ChoicesMode.Story)
					{
						// Matches UpdateInput, where an inactive player can join only in challenge
						// mode.
						PlayerPanels.SetPlayerCanJoin(pindex, false);
					}
				}
			}

			PlayerManager.EventWatchers.Add(this);

			// Stays null until the first Update; LoadScene passes this value to the screen
			// transition.
			LastUpdateTime = null;

			// start out in stage mode
			RefreshUnlockedLists();
			CurrentMode = SceneCharSelectMode.Stage;
			// CurrentMode is set without StartTransitionIntoMode, so no scroll runs. The camera
			// snaps to the stage position filled in by RefreshSpritePositions, and the stage
			// subscene is activated.
			EndTransitionIntoMode();

			SpriteManager.AddDrawGroup(CameraStrata);
			SpriteManager.AddDrawGroup(StaticStrata);
			SpriteManager.AddDrawGroup(BGStrata);

			AudioManager.PlayMusicTitle();

			base.Initialize();
		}

		/// <summary>
		/// Lays out the static layers at the screen transform and places the subscenes in a
		/// horizontal strip, each one screen wide, that the camera slides along.
		/// </summary>
		public override void RefreshSpritePositions()
		{
			// we can just keep static position at 0 as the camera is what moves
			StaticStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			BGStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			CameraStrata.ScreenMatrix = ScreenDimensions.SpriteTransformMatrix;

			cursors.RefreshPositions(ScreenDimensions);

			popupManager.Reposition(ScreenDimensions);

			ResizableRect r = ScreenDimensions.ImageableRect4_3;

			PlayerPanels.PositionSprites(r, ScreenDimensions.SpriteScreenDimensions.Y);

			// place ready notifier on bottom of screen, always
			spriteReady.Anchor(PositionablePoint.DownCenter, r, PositionablePoint.DownCenter);

			spriteControls.Position(r);

			transButtons.PositionChandles(ScreenDimensions);

			Vector2 imageableMinima = r.Position;
			Vector2 imageableSize = r.Dimensions;
			// Gap between neighbouring subscenes. Example: an imageable rect at X=80 and 960 wide
			// puts subscenes at X=80, 1168 and 2256, with camera positions 0, 1088 and 2176.
			float normalizedSeparation = PortraitWidth;

			// sprite positions & camera positions
			for (int i = 0; i < Subscenes.Length; ++i)
			{
				ResizableRect subRect = new ResizableRect(
					imageableMinima.X + (imageableSize.X + normalizedSeparation) * i,
					imageableMinima.Y,
					imageableSize.X, imageableSize.Y);

				// Measured from the imageable origin, so a camera at X=0 shows subscene 0.
				cameraPositions[i] = new Vector2(subRect.Position.X - imageableMinima.X, 0.0f);

				Subscenes[i].RefreshSpritePositions(r, subRect);

				transButtons.PositionSprites(i, subRect);
			}

			// Any scroll in progress is cut off and the camera snaps to the current mode's
			// position, because the layout may just have changed.
			CameraStrata.EndScroll();
			CameraStrata.Position = cameraPositions[(int)CurrentMode];
			UpdateCameraOffset();
		}

		/// <summary>
		/// The watcher is removed before teardown so no player event reaches handlers whose sprites
		/// are being disposed.
		/// </summary>
		public override void Dispose()
		{
			PlayerManager.EventWatchers.Remove(this);

			UnlockedLists.Dispose();
			popupManager.Dispose();
			PlayerPanels.Dispose();
			for (int i = 0; i < Subscenes.Length; ++i)
			{
				Subscenes[i].Dispose();
			}
			StaticStrata.Dispose();
			CameraStrata.Dispose();
			BGStrata.Dispose();

			SpriteManager.RemoveDrawGroup(StaticStrata);
			SpriteManager.RemoveDrawGroup(CameraStrata);
			SpriteManager.RemoveDrawGroup(BGStrata);

			base.Dispose();
		}

		/// <summary>
		/// Each subscene re-reads its unlockables only after the shared lists are refreshed. Runs
		/// in Initialize and whenever Update sees NeedsRefresh.
		/// </summary>
		private void RefreshUnlockedLists()
		{
			UnlockedLists.Refresh();

			for (int i = 0; i < Subscenes.Length; ++i)
			{
				Subscenes[i].RefreshUnlockables();
			}
		}

		/// <summary>
		/// The old subscene must be inactivated before CurrentMode changes, or the new one would be
		/// inactivated instead. The transition buttons stay hidden and non-interactive until Update
		/// sees the scroll end and calls EndTransitionIntoMode.
		/// </summary>
		private void StartTransitionIntoMode(SceneCharSelectMode newMode)
		{
			Subscenes[(int)CurrentMode].Inactivate();

			CurrentMode = newMode;
			CameraStrata.StartScroll(cameraPositions[(int)newMode]);

			transitioningMode = true;
			transButtons.CursorInteractive = false;
			transButtons.Visible = false;
		}

		/// <summary>
		/// Snaps the camera to the target exactly, hands the new offset to the subscene, activates
		/// it and turns the transition buttons back on with the current mode highlighted.
		/// </summary>
		private void EndTransitionIntoMode()
		{
			CameraStrata.EndScroll();
			CameraStrata.Position = cameraPositions[(int)CurrentMode];
			UpdateCameraOffset();

			Subscenes[(int)CurrentMode].Activate();

			transButtons.ActiveMode = (int)CurrentMode;
			transButtons.CursorInteractive = true;
			transButtons.Visible = true;

			transitioningMode = false;
		}

		/// <summary>
		/// The active subscene gets the negated camera position, so cursor positions line up with
		/// the scrolled sprites; a camera at (1088, 0) gives an offset of (-1088, 0).
		/// </summary>
		private void UpdateCameraOffset()
		{
			Vector2 cpos = CameraStrata.Position;
			Vector2 offset = new Vector2(-cpos.X, -cpos.Y);

			Subscenes[(int)CurrentMode].UpdateCursorOffset(offset);
		}

		/// <summary>
		/// Inactive players are skipped, so with no active player the player check passes;
		/// RefreshReadyState adds its own check for at least one active player. In challenge mode a
		/// rule must also be chosen, with negative values meaning no choice.
		/// </summary>
		private bool CheckChoicesValid()
		{
			bool isValid = true;

			for (int i = 0; i < Choices.PlayerChoices.Length; ++i)
			{
				if (PlayerManager.IsPlayerActive((PlayerIndex)i) &&
					!CheckChoicesPlayerValid(i))
				{
					isValid = false;
					break;
				}
			}

			// for challenge mode, check valid rule selection
			if (Choices.Mode == ChoicesMode.Challenge)
			{
				isValid &= (Choices.ChallengeChoices.RuleID >= 0);
			}

			return isValid;
		}

		/// <summary>
		/// Every item slot and the character must be non-negative; an empty Items array passes the
		/// item check.
		/// </summary>
		private bool CheckChoicesPlayerValid(int playerIndex)
		{
			ChoicesPlayer playerChoices = Choices.PlayerChoices[playerIndex];

			// check for valid item indexes
			bool validItems = true;
			for (int j = 0; j < playerChoices.Items.Length; ++j)
			{
				if (playerChoices.Items[j] < 0)
				{
					validItems = false;
					break;
				}
			}

			// make sure we have character selected
			// note that this is the only check for story mode
			return validItems && (playerChoices.CharacterID >= 0);
		}

		/// <summary>
		/// Also called from Initialize. The cancel sound plays only once the scene is initialized,
		/// and open popups are closed so none stays tied to a player who left.
		/// </summary>
		public void HandlePlayerDeactivation(PlayerIndex pindex)
		{
			PlayerPanels.SetPlayerActive(pindex, false);
			cursors.SetActive((int)pindex, false);

			for (int i = 0; i < Subscenes.Length; ++i)
			{
				Subscenes[i].HandlePlayerActivationChange(
					pindex, false);
			}

			if (IsInitialized)
			{
				AudioManager.SFXCancel.Play();
			}

			popupManager.HideAll();

			RefreshReadyState();
		}

		/// <summary>
		/// Only PlayerActivity events are handled. The current state is read back from
		/// PlayerManager to pick the handler.
		/// </summary>
		public void HandlePlayerEvent(PlayerEvent type, PlayerIndex pindex)
		{
			switch (type)
			{
				case PlayerEvent.PlayerActivity:
					if (PlayerManager.IsPlayerActive(pindex))
					{
						HandlePlayerActivation(pindex);
					}
					else
					{
						HandlePlayerDeactivation(pindex);
					}
					break;
			}
		}

		public void HandlePlayerActivation(PlayerIndex pindex)
		{
			PlayerPanels.SetPlayerActive(pindex, true);
			// The cursor is moved to the player's panel before it is turned on, so it appears
			// there rather than at an old position.
			cursors.SetPosition((int)pindex, PlayerPanels.CursorPoint((int)pindex));
			cursors.SetActive((int)pindex, true);
			
			for (int i = 0; i < Subscenes.Length; ++i)
			{
				Subscenes[i].HandlePlayerActivationChange(
					pindex, true);
			}

			if (IsInitialized)
			{
				AudioManager.SFXChoose.Play();
			}

			popupManager.HideAll();

			RefreshReadyState();
		}

		public void RefreshReadyState()
		{
			// if any player is active and all player choices are selected
			// allow puzzle scene transition
			bool ready = CheckChoicesValid() &&
				PlayerManager.IsAnyPlayerActive();
			spriteReady.Visible = ready;
			transButtons.PuzzleVisible = ready;
		}

		internal void LoadParse(int p)
		{
			popupManager.LoadParse(DataManager.FancyDescriptions[p]);
		}

		/// <summary>
		/// Camera and sprite updates run every frame, but input is skipped while the Guide is
		/// visible or the game is inactive.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			LastUpdateTime = gameTime;

			if (UnlockedLists.NeedsRefresh)
			{
				RefreshUnlockedLists();
			}

			// Finishes a mode change on the first frame after the camera stops scrolling.
			if (transitioningMode && !CameraStrata.IsScrolling())
			{
				EndTransitionIntoMode();
			}
			
			UpdateSprites();

			if (!Guide.IsVisible && IsGameActive)
			{
				UpdateInput();
			}
		}

		public void UpdateSprites()
		{
			CameraStrata.Update(LastUpdateTime);

			foreach (SCSSubsceneBase subscene in Subscenes)
			{
				subscene.UpdateSprites();
			}
		}

		/// <summary>
		/// Lets the Info button find the first handle under a cursor that has an info panel, not
		/// only the topmost handle.
		/// </summary>
		public static System.Predicate<ICursorInteractive> PredicateFirstHasInfoPanel =
			inter => inter is IHasInfoPanel;

#region Input
		/// <summary>
		/// The cursor manager is updated with UpdatePre, then UpdateLoop once per input handler
		/// whether or not that player is active, then UpdatePost. Each active player acts on at
		/// most one button per frame, in the else-if order below.
		/// </summary>
		public void UpdateInput()
		{
			cursors.UpdatePre();

			for (int i = 0; i < InputManager.Handlers.Length; ++i)
			{
				InputHandler handler = InputManager.Handlers[i];
				PlayerIndex pindex = handler.PlayerIndex;

				cursors.UpdateLoop();

				// handle input from active players
				if (PlayerManager.IsPlayerActive(pindex))
				{
					// quick exit
					if (!PlayerManager.IsPlayerSignedIn(pindex) || !handler.Connected)
					{
						// sign out the player if challenge mode
						if (Choices.Mode == ChoicesMode.Challenge)
						{
							PlayerManager.DeactivatePlayer(pindex);
						}
						// if in story mode, just go home..
						else
						{
							ExitToStorySelect();
						}
					}
					else if (handler.IsMenuForwardTriggered())
					{
						TriggeredInput(pindex, SceneCharSelectButton.Forward);
					}
					else if (handler.IsMenuBackwardTriggered())
					{
						TriggeredInput(pindex, SceneCharSelectButton.Backward);
					}
					else if (handler.IsSignOutButtonTriggered())
					{
						TriggeredInput(pindex, SceneCharSelectButton.SignOut);
					}
					else if (handler.IsMenuInfoTriggered())
					{
						TriggeredInput(pindex, SceneCharSelectButton.Info);
					}
					else if (handler.IsMenuLeftTriggered())
					{
						TriggeredInput(pindex, SceneCharSelectButton.Left);
					}
					else if (handler.IsMenuRightTriggered())
					{
						TriggeredInput(pindex, SceneCharSelectButton.Right);
					}
					else if (handler.IsMenuInventoryCycleTriggered())
					{
						TriggeredInput(pindex, SceneCharSelectButton.InventoryCycle);
					}
				}
				// let inactive players sign in or emit back event if
				// no one is active (for exit or fullscreen message)
				else
				{
					// can only join from this scene in challenge mode
					if (Choices.Mode == ChoicesMode.Challenge &&
						handler.IsMenuForwardTriggered())
					{
						if (PlayerManager.IsPlayerSignedIn(pindex))
						{
							PlayerManager.ActivatePlayer(pindex);
						}
						else
						{
							PlayerManager.ActivateMultiSignIn(
								4, true);
						}
					}

					// exit back to title when no players are active
					if (handler.IsMenuBackwardTriggered() &&
						!PlayerManager.IsAnyPlayerActive())
					{
						ExitBackwards();
					}
				}
			}

			cursors.UpdatePost();
		}

		/// <summary>
		/// chandle is the topmost cursor handle under this player's cursor and may be null.
		/// Scene-level cases are handled first, and needsSubsceneInput forwards the press to the
		/// current subscene with the cursor position.
		/// </summary>
		private void TriggeredInput(PlayerIndex pindex, SceneCharSelectButton button)
		{
			CursorHandle chandle = (CursorHandle)CursorManager.GetCursorOverTop((int)pindex);
			bool needsSubsceneInput = false;

			switch (button)
			{
				case SceneCharSelectButton.SignOut:
					// In story mode a player signing out also leaves the scene.
					PlayerManager.DeactivatePlayer(pindex);

					if (Choices.Mode == ChoicesMode.Story)
					{
						ExitToStorySelect();
					}
					break;
				// fromButton is true here, so Left/Right can only scroll between subscenes; they
				// never exit to the menu or start the puzzle.
				case SceneCharSelectButton.Left:
					if (popupManager.PopupState == PopupState.Hidden)
					{
						HandleTransitionInput(true, true);
					}
					break;
				case SceneCharSelectButton.Right:
					if (popupManager.PopupState == PopupState.Hidden)
					{
						HandleTransitionInput(false, true);
					}
					break;
				case SceneCharSelectButton.InventoryCycle:
					if (popupManager.PopupState == PopupState.Hidden)
					{
						needsSubsceneInput = true;
					}
					break;
				// Info toggles: it closes an info popup, or, when none is shown, opens the panel
				// of the first info-bearing handle under the cursor.
				case SceneCharSelectButton.Info:
					if (popupManager.PopupState == PopupState.Info)
					{
						popupManager.HideAll();
						AudioManager.SFXChoose.Play();
					}
					else if (popupManager.PopupState == PopupState.Hidden)
					{
						IHasInfoPanel cinteractive = 
							(IHasInfoPanel)CursorManager.GetCursorOverFirst(
							(int)pindex, PredicateFirstHasInfoPanel);

						if (cinteractive != null)
						{
							popupManager.ShowInfo(cinteractive.InfoPanelParse);
							AudioManager.SFXChoose.Play();
						}
					}
					break;
				// Backward closes any popup first; only with no popup is it passed to the
				// subscene, and only when the cursor is over a handle.
				case SceneCharSelectButton.Backward:
					if (popupManager.PopupState != PopupState.Hidden)
					{
						popupManager.HideAll();
						AudioManager.SFXCancel.Play();
					}
					else if (chandle != null)
					{
						needsSubsceneInput = true;
					}
					break;
				case SceneCharSelectButton.Forward:
					if (chandle != null)
					{
						// Choosing a transition handle passes fromButton false, so the outer
						// arrows can exit to the menu or go to the puzzle.
						if (chandle is CHandleSpritesetTransition)
						{
							CHandleSpritesetTransition cht =
								(CHandleSpritesetTransition)chandle;
							HandleTransitionInput(cht.Left, false);
						}
						else if (chandle == popupManager.PopupCursorWall)
						{
							popupManager.HideAll();
							AudioManager.SFXChoose.Play();
						}
						else if (chandle == spriteControls.Chandle)
						{
							popupManager.ShowInfo(SpriteControls.ParseID);
							AudioManager.SFXChoose.Play();
						}
						else
						{
							needsSubsceneInput = true;
						}
					}
					break;
			}

			if (needsSubsceneInput)
			{
				Subscenes[(int)CurrentMode].HandleTriggeredInput(pindex, button, cursors.GetPosition((int)pindex), chandle);
			}
		}

		/// <summary>
		/// Indexed by mode * 2, plus 0 for left or 1 for right. For mode value 1 and right, index 3
		/// gives ToItem.
		/// </summary>
		private static TransitionType[] Transitions = new TransitionType[]
		{
			TransitionType.ToMenu, // stage L
			TransitionType.ToCharacter, // stage R
			TransitionType.ToStage, // characters L
			TransitionType.ToItem, // characters R
			TransitionType.ToCharacter, // items L
			TransitionType.ToPuzzle // items R
		};

		/// <summary>
		/// audioSwitch picks the sound: 0 none, 1 choose, 2 cancel. Menu and puzzle exits happen
		/// only when fromButton is false, and a puzzle request with invalid choices plays the
		/// cancel sound instead.
		/// </summary>
		private void HandleTransitionInput(bool left, bool fromButton)
		{
			int audioSwitch = 0;

			switch (Transitions[(int)CurrentMode * 2 + (left ? 0 : 1)])
			{
				case TransitionType.ToMenu:
					if (!fromButton)
					{
						ExitBackwards();
						audioSwitch = 1;
					}
					break;
				case TransitionType.ToPuzzle:
					if (!fromButton)
					{
						if (CheckChoicesValid())
						{
							ExitToPuzzle();
							audioSwitch = 1;
						}
						else
						{
							audioSwitch = 2;
						}
					}
					break;
				case TransitionType.ToCharacter:
					StartTransitionIntoMode(SceneCharSelectMode.Character);
					audioSwitch = 1;
					break;
				case TransitionType.ToItem:
					StartTransitionIntoMode(SceneCharSelectMode.Items);
					audioSwitch = 1;
					break;
				case TransitionType.ToStage:
					StartTransitionIntoMode(SceneCharSelectMode.Stage);
					audioSwitch = 1;
					break;
			}

			switch (audioSwitch)
			{
				case 1:
					AudioManager.SFXChoose.Play();
					break;
				case 2:
					AudioManager.SFXCancel.Play();
					break;
				default:
					break;
			}
		}
#endregion // input

		// wrapper
		private void LoadScene(SceneBBBase scene)
		{
			TransitionManager.TransitionScreen(LastUpdateTime);
			SceneManager.Scene = scene;
		}

		// load title screen
		internal void ExitToTitle()
		{
			// logout all players
			for (int i = 0; i < PlayerManager.MaxPlayers; ++i)
			{
				if (PlayerManager.IsPlayerActive((PlayerIndex)i))
				{
					PlayerManager.DeactivatePlayer((PlayerIndex)i);
				}
			}

			LoadScene(new SceneTitle(TitleButton.Challenge));
		}

		// load puzzle scene
		internal void ExitToPuzzle()
		{
			// Validity is checked again here, so callers can't reach the puzzle with incomplete
			// choices.
			if (CheckChoicesValid())
			{
				LoadScene(new ScenePuzzle(Choices));
			}
		}

		// load onto story select scene
		// we don't clear choices in case we wish to toggle the user
		internal void ExitToStorySelect()
		{
			LoadScene(new SceneStorySelect(Choices));
		}

		/// <summary>
		/// Challenge mode returns to the title; any other mode returns to story select.
		/// </summary>
		internal void ExitBackwards()
		{
			if (Choices.Mode == ChoicesMode.Challenge)
			{
				ExitToTitle();
			}
			else
			{
				ExitToStorySelect();
			}
		}
	}
}
