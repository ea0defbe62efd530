using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Dalvaria;
using Dalvaria.States;
using Dalvaria.Sprites;
using Dalvaria.Utils;
using Dalvaria.Savefiles;
using Dalvaria.Cursor;
using BefuddledBears.Common;
using BefuddledBearsSettings;
using BefuddledBears.Selection;

namespace BefuddledBears.StorySelect
{
	/// <summary>
	/// Story selection scene driven by a single player. Extra players already active on entry are
	/// deactivated.
	/// </summary>
	public class SceneStorySelect : SceneBBBase, IPlayerEventWatcher
	{
		//Unlocked list, null if none
		internal ChoicesCollection Choices { get; private set; }
		internal UnlockedList UnlockedList { get; private set; }

		//Drawers
		DrawGroupStrata strataStatic;
		DrawGroupCamera strataCamera;

		//Sprite sets
		SpriteJoin spriteJoin;
		CursorBoundary leftBound, rightBound;
		internal SpritesetSelect SpritesetSelect { get; private set; }

		//Sort of redundant, but helps a lot
		int activeStory;
		/// <summary>
		/// -1 means nobody holds the cursor. The join prompt shows and any controller can join.
		/// </summary>
		int activePlayer = -1;
		/// <summary>
		/// Controller that opened multi sign-in. It is cleared at the start of each UpdateInput, so
		/// a sign-in event activates the player only if it arrives before the next input pass.
		/// </summary>
		int multiSignInWaiting = -1;

		//universal cursor
		Cursors cursors;

		//Sprite stuffs
		DrawGroupBackground BGStrata;

		//saved delta time for a mid-scene scene switch
		GameTime lastUpdateTime;
		/// <summary>
		/// Handle under the cursor at the last check. The subtitle is refreshed only when this
		/// changes.
		/// </summary>
		CursorHandle lastChandle;

		//Constructor with can sort of store choices
		public SceneStorySelect(ChoicesCollection choices)
		{
			//Verify the mode
			if (choices != null && choices.Mode != ChoicesMode.Story)
			{
				//Wrong type
				throw new ArgumentException();
			}

			//Set the choices
			Choices = choices;
		}
		/// <summary>
		/// A null Choices from the constructor is replaced here. Every player's choices are reset,
		/// and the saved story index is reselected once the sprites are positioned.
		/// </summary>
		public override void Initialize()
		{
			//Check if there is a choices list already
			if (Choices == null)
			{
				//Create the new choices list
				Choices = new ChoicesCollection(PlayerManager.MaxPlayers);
				Choices.Mode = ChoicesMode.Story;
			}

			//Reset the active player
			activePlayer = -1;

			//Create the unlocked list
			UnlockedList = new UnlockedList(DataManager, PlayerManager);

			//Create the Cursors
			cursors = new Cursors(10, SpriteManager, PlayerManager, InputManager);
			cursors.SFXChange = AudioManager.SFXCursor;
			cursors.LoadContent(this);

			//Move the save locbutton
			SpritesetSaveFiles.Point = PositionablePoint.BottomMiddle;

			//Create the sprite Join
			spriteJoin = new SpriteJoin(10, SpriteManager);
			// Shown until a player activates.
			spriteJoin.Visible = true;
			spriteJoin.LoadContent(this);

			//Create the cursor boundaries
			leftBound = new CursorBoundary(cursors.CursorManager);
			// Pressing forward while over a boundary scrolls in that direction.
			leftBound.Direction = CursorBoundaryDirection.Left;
			leftBound.Active = true;
			rightBound = new CursorBoundary(cursors.CursorManager);
			rightBound.Direction = CursorBoundaryDirection.Right;
			rightBound.Active = true;

			//Create the selection camera
			strataCamera = new DrawGroupCamera(0, SpriteManager);

			//Create the story selection sprite set
			SpritesetSelect = new SpritesetSelect(0, SpriteManager,
				0, //Pass in the order for the sprite strata
				cursors.CursorManager, //Pass in the pointer to the cursor manager
				DataManager.StorySettings.Length); //Pass in the count of the selection

			//Set the custom spacing and width
			SpritesetSelect.StorySpacing = 32.0f;
			// These drive the camera target in SelectStory. Story n sits (32 + 424) * n = 456n
			// along the strip.
			SpritesetSelect.StoryWidth = 424.0f;
			SpritesetSelect.SubtitleYOffset = 208.0f;

			//Load the sprite set
			SpritesetSelect.LoadContent(this);
			SpritesetSelect.Position(); //position the sprites

			//Add each sprite strata to the camera
			strataCamera.AddDrawGroup(SpritesetSelect);

			//Add the camera to the draw manager
			SpriteManager.AddDrawGroup(strataCamera);

			//Create the static draw group and add it
			strataStatic = new DrawGroupStrata(1, SpriteManager);

			//Add the join
			strataStatic.AddDrawGroup(spriteJoin);

			//Add the cursors
			strataStatic.AddDrawGroup(cursors);

			//Add the static draw group
			SpriteManager.AddDrawGroup(strataStatic);

			//Create the story background
			BGStrata = new DrawGroupBackground(-1, SpriteManager, ScreenDimensions);
			// Plain backdrop made from a blank texture tinted this colour.
			BGStrata.CompScreen.Texture = Load<Texture2D>(@"Textures\blank", true);
			BGStrata.CompScreen.Color = new Color(236, 237, 245);

			//Add the story strata
			SpriteManager.AddDrawGroup(BGStrata);

			//Call the refresh to position the sprites
			RefreshSpritePositions();

			//Active player index
			PlayerIndex pindex;

			//Pick an active player
			int activeCursor = -1;

			//Loop through the collection
			for (int i = 0; i < PlayerManager.MaxPlayers; i++)
			{
				//reset the player choices
				Choices.PlayerChoices[i].Reset();

				//Get the player index
				pindex = (PlayerIndex)i;

				//Check if this player is active after creating the world
				if (PlayerManager.IsPlayerActive(pindex))
				{
					//If there was an active cursor already
					if (activeCursor >= 0)
					{
						//We need to fix this
						PlayerManager.DeactivatePlayer(pindex);
					}
					else
					{
						//This is the new active cursor
						activeCursor = i;

						//Validate the player and their controller
						if (!PlayerManager.IsPlayerSignedIn(pindex) ||
							!InputManager.Handlers[(int)pindex].Connected)
						{
							//Reset the player
							PlayerManager.DeactivatePlayer(pindex);
						}
						else
						{
							//Emulate a player change to get the secondary control settings
							HandlePlayerActivation(pindex);
						}
					}
				}
			}

			//Register this as one of the player event watchers
			PlayerManager.EventWatchers.Add(this);

			//Check if the unlocked list should be refreshes
			if (UnlockedList.NeedsRefresh)
			{
				//Call refresh, to apply any new unlocks
				UnlockedList.Refresh();

				//Populate the story select set
				SpritesetSelect.RefreshUnlockables(UnlockedList);
			}
			
			//Select the first story
			SelectStory(Choices.StoryChoices.DataIndex);

			//Snap the camera
			strataCamera.EndScroll();

			//Set the music to play, the very first time
			AudioManager.PlayMusicTitle();

			//Call base
			base.Initialize();
		}
		/// <summary>
		/// Draw groups are removed from the sprite manager before they are disposed, so the manager
		/// holds none of them afterwards.
		/// </summary>
		public override void Dispose()
		{
			//Dispose the base
			base.Dispose();

			//Dispose the unlocked list
			UnlockedList.Dispose();

			//Cursor stuffs
			cursors.Dispose();

			//Sprite stuffs
			SpriteManager.RemoveDrawGroup(strataCamera);
			SpriteManager.RemoveDrawGroup(strataStatic);
			SpriteManager.RemoveDrawGroup(BGStrata);
			strataCamera.Dispose(); //dispose the stratas, to return the sprites to the pool
			strataStatic.Dispose();
			BGStrata.Dispose();

			//Unregister this as a player event watcher
			PlayerManager.EventWatchers.Remove(this);
		}

		//Call this to recalculate the spritesets based on the sprite environment
		public override void RefreshSpritePositions()
		{
			//Update the draw transform
			strataStatic.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			// All three groups use the same sprite transform. The camera takes it as ScreenMatrix.
			strataCamera.ScreenMatrix = ScreenDimensions.SpriteTransformMatrix;
			BGStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;

			//Reposition the cursor
			cursors.RefreshPositions(ScreenDimensions);

			//Cache the screen dimensions
			Vector2 ssd = ScreenDimensions.SpriteScreenDimensions;
			Rectangle screen = new Rectangle(0, 0, (int)ssd.X, (int)ssd.Y);

			//Update the boundaries
			ResizableRect innerScreen = ScreenDimensions.ImageableRect4_3;
			// Half the space left over when a story of StoryWidth is centred in the 4:3 area. With
			// a width of 960, this is 480 - 212 = 268.
			float xWidth = innerScreen.Dimensions.X / 2.0f - SpritesetSelect.StoryWidth / 2.0f;
			Vector2 margins = new Vector2(xWidth, xWidth);
			leftBound.Cover = screen;
			// The same margin is used on both axes. The left boundary is measured from the
			// top-left corner and the right one back from the bottom-right.
			leftBound.MakeBoundary(innerScreen.Position + margins);
			rightBound.Cover = screen;
			rightBound.MakeBoundary(innerScreen.Position + innerScreen.Dimensions - margins);

			//Position the spritejoin
			spriteJoin.Position(innerScreen);

			//Sloppy right, but eh
			SelectStory(0);
			// Every refresh jumps back to the first story and snaps the camera without scrolling.
			strataCamera.EndScroll();
		}

		//Call this to respond to the player joining or leaving
		public void HandlePlayerEvent(PlayerEvent type, PlayerIndex pindex)
		{
			//Check the event type
			switch (type)
			{
				//User activation or deactivation
				case PlayerEvent.PlayerActivity:
					//Check if the player was activated or deactivated
					if (PlayerManager.IsPlayerActive(pindex))
					{
						//The player was activated
						HandlePlayerActivation(pindex);
					}
					else
					{
						//The player was deactivated
						HandlePlayerDeactivation(pindex);
					}
					// Activation or deactivation is decided by the player's current state, not by
					// the event itself.
					break;

				//Multisignin
				case PlayerEvent.PlayerSignIn:
					//Check if this player is waiting on the sign in
					if (multiSignInWaiting == (int)pindex)
					{
						//its ok, activate this friend
						PlayerManager.ActivatePlayer(pindex);
					}
					// Sign-ins from any other controller are ignored.
					break;
			}
		}
		/// <summary>
		/// Only the cursor-holding player matters here. Deactivating anyone else changes nothing in
		/// this scene.
		/// </summary>
		public void HandlePlayerDeactivation(PlayerIndex pindex)
		{
			//Check if the active player was signed out
			if ((int)pindex == activePlayer)
			{
				//Cursor is no longer active
				cursors.SetActive(activePlayer, false);

				//Remove the active player
				activePlayer = -1;

				//Bring back the spritejoin
				spriteJoin.Visible = true;

				//audible feedback, but only if the scene has been loaded
				if (IsInitialized)
				{
					// Prevents sounds when this runs from inside Initialize.
					AudioManager.SFXCancel.Play();
				}
			}
		}
		/// <summary>
		/// While one player holds the cursor, further activations are ignored. The new cursor
		/// starts at screen centre.
		/// </summary>
		public void HandlePlayerActivation(PlayerIndex pindex)
		{
			//Check if there is an active player already
			if (activePlayer < 0)
			{
				//Set the new active player
				activePlayer = (int)pindex;

				//Set the cursor to active
				cursors.SetActive(activePlayer, true);

				//Move the cursor to the center
				cursors.SetPosition(activePlayer, ScreenDimensions.SpriteScreenDimensions / 2.0f);

				//Make the spritejoin invisible
				spriteJoin.Visible = false;

				//audible feedback, but only if the scene has been loaded
				if (IsInitialized)
				{
					AudioManager.SFXChoose.Play();
				}
			}
		}

		//Select a story
		public void SelectStory(int story)
		{
			//Update the data
			activeStory = story;

			//Screen target
			ResizableRect innerScreen = ScreenDimensions.ImageableRect4_3;	//Inner screen

			//x coordinate
			float xWidth = innerScreen.Dimensions.X / 2.0f - SpritesetSelect.StoryWidth / 2.0f;
			// For example, story 2 gives 456 * 2 = 912. The camera target is negated because the
			// camera moves the strip the opposite way.
			float xCenter = (SpritesetSelect.StorySpacing + SpritesetSelect.StoryWidth) * story;

			//Camera target
			Vector2 target = new Vector2(-innerScreen.Position.X - xWidth + xCenter, -innerScreen.Position.Y);

			//Reset the cursor position
			SpritesetSelect.SetCursor(story, -target);

			//Switch the subtitle
			SpritesetSelect.PositionSubtitle(story);
			// The subtitle is cleared, and RefreshMouseover(null) below drops lastChandle, so the
			// next input pass re-reads whatever sits under the cursor after the scroll.
			SpritesetSelect.SetSubtitle("");

			//Start the scroll
			strataCamera.StartScroll(target);

			//Deactivate the subtitle scroll
			RefreshMouseover(null);

			//Update the highlightable
			leftBound.Highlightable = (story == 0) ? SpritesetSelect.CompMenu : null;
		}

		//Update the scene
		public override void Update(GameTime gameTime)
		{
			//Update base
			base.Update(gameTime);

			//Save the last update time
			lastUpdateTime = gameTime;

			//Check if the unlocked list should be refreshes
			if (UnlockedList.NeedsRefresh)
			{
				//Call refresh, to apply any new unlocks
				UnlockedList.Refresh();

				//Populate the story select set
				SpritesetSelect.RefreshUnlockables(UnlockedList);

				//Select the first story
				SelectStory(0);
			}

			//Call update on the camera
			strataCamera.Update(gameTime);

			//Check if the game is active
			if (SceneManager.IsGameActive && !Guide.IsVisible)
			{
				//Call update on the input handling
				UpdateInput(gameTime);
			}
		}

		//HandleInput
		public void UpdateInput(GameTime gameTime)
		{
			//Reset the multi signin
			multiSignInWaiting = -1;

			//Check if there is an active player
			if (activePlayer >= 0)
			{
				//cache the input handler
				InputHandler handler = InputManager.Handlers[activePlayer];

				//Call the cursor updates
				cursors.UpdatePre();
				// The cursors are stepped before the hover check reads them. UpdatePost below
				// still runs when the player is dropped this frame.
				cursors.UpdateLoop();

				//Check if the player has been signed out
				if (!handler.Connected || !PlayerManager.IsPlayerSignedIn((PlayerIndex)activePlayer))
				{
					//This is no longer a valid player
					PlayerManager.DeactivatePlayer((PlayerIndex)activePlayer);
				}
				else
				{

					//check the active cursor, to update char choice
					CursorHandle cursorOver = cursors.CursorManager.GetCursorOverTop(activePlayer) as CursorHandle;
					// Comparing against lastChandle avoids resetting the subtitle every frame.
					if (cursorOver != lastChandle)
					{
						//update internal data
						RefreshMouseover(cursorOver);
					}

					//Check for rotation
					if (handler.IsMenuForwardTriggered())
					{
						//Check what was selected
						if (cursorOver == leftBound)
						{
							//Left scroll
							ScrollLeft();
						}
						else if (cursorOver == rightBound)
						{
							//Right scroll
							ScrollRight();
						}
						else if (cursorOver is CursorHandleAct)
						{
							//Cast
							CursorHandleAct chact = (CursorHandleAct)cursorOver;

							//Check the unlocked status
							if (UnlockedList.IsActUnlocked(chact.Story, chact.Act))
							{
								//Which screen should we show next
								ExitToNext(chact.Story, chact.Act);

								//Sound effects
								AudioManager.SFXChoose.Play();
							}
							else
							{
								//Sound effects
								AudioManager.SFXCancel.Play();
							}
						}
					}
					else if (handler.IsMenuLeftTriggered())
					{
						//Left scroll
						ScrollLeft();
					}
					else if (handler.IsMenuRightTriggered())
					{
						//Right scroll
						ScrollRight();
					}
					else if (handler.IsSignOutButtonTriggered())
					{
						//Leave button
						PlayerManager.DeactivatePlayer((PlayerIndex)activePlayer);
					}
				}

				//Call the cursor postables
				cursors.UpdatePost();
			}
			else
			{
				//Loop through the handlers
				for (int i = 0; i < PlayerManager.MaxPlayers; i++)
				{
					//Get the handler
					InputHandler handler = InputManager.Handlers[i];

					//Forward
					if (handler.IsMenuForwardTriggered())
					{
						//Check if the player is already signed in
						if (PlayerManager.IsPlayerSignedIn((PlayerIndex)i))
						{
							//Activate this player
							PlayerManager.ActivatePlayer((PlayerIndex)i);

							//im done
							break;
						}
						else
						{
							//Try the multi sign in anyway
							multiSignInWaiting = i;

							//Pop the sign in
							PlayerManager.ActivateMultiSignIn(1, false);

							//im done
							break;
						}
					}
					else if (handler.IsMenuBackwardTriggered())
					{
						//Go back to the title menu
						ExitToTitle();

						//im done
						break;
					}

				}
			}
		}

		/// <summary>
		/// Scrolling left from the first story leaves for the title. The choose sound plays in both
		/// cases.
		/// </summary>
		private void ScrollLeft()
		{
			//Check if we have scrolled all the way left
			if (activeStory > 0)
			{
				//Select the prev story
				SelectStory(activeStory - 1);
			}
			else
			{
				//Go back to the title menu
				ExitToTitle();
			}


			//Sound effects
			AudioManager.SFXChoose.Play();
		}
		/// <summary>
		/// Moving right is refused past the last story or into a locked one.
		/// </summary>
		private void ScrollRight()
		{
			//Check if the next story is locked or not

			if (activeStory < DataManager.StorySettings.Length - 1 && UnlockedList.IsStoryUnlocked(activeStory + 1))
			{
				//Select the next story
				SelectStory(activeStory + 1);

				//Sound effects
				AudioManager.SFXChoose.Play();
			}
			else
			{
				//Sound effects
				AudioManager.SFXCancel.Play();
			}
		}

		//Update the subtitle for the act under the cursor
		private void RefreshMouseover(CursorHandle chandle)
		{
			//Save the link
			lastChandle = chandle;

			//Check if there is an act under it
			if(chandle is CursorHandleAct)
			{
				//cast
				CursorHandleAct casted = (CursorHandleAct)chandle;

				//Check unlocked
				if(UnlockedList.IsActUnlocked(casted.Story, casted.Act))
				{
					//Update the text box
					SpritesetSelect.SetSubtitle(DataManager.StorySettings[casted.Story].Acts[casted.Act].SelectionTitle);
				}
				else
				{
					//Update the text box
					SpritesetSelect.SetSubtitle("Locked");
				}
			}
			else
			{
				//Un highlight it
				SpritesetSelect.SetSubtitle("");
			}
		}

		//Load the next scene
		private void LoadScene(SceneBBBase scene)
		{
			//Transition to the new screen
			TransitionManager.TransitionScreen(lastUpdateTime);

			//Change the game scene
			SceneManager.Scene = scene;
		}

		//Exit to the next
		private void ExitToNext(int story, int act)
		{
			//Save the data
			Choices.StoryChoices.DataIndex = story;
			// The chosen story and act are stored in Choices, which is handed on to the next
			// scene.
			Choices.StoryChoices.ActIndex = act;

			//Cache the current story act
			SettingsStoryAct currentAct = DataManager.StorySettings[story].Acts[act];

			//Check the act type
			if (currentAct.ActType != SettingsStoryActType.Epilogue)
			{
				//Cache the player options
				ChoicesPlayer player = Choices.PlayerChoices[activePlayer];

				//Team ID is still the cursor index
				player.TeamID = activePlayer;

				//Character is available
				if (currentAct.ProvidedCharacters.Length == 1 && currentAct.PossibleCharacters.Length == 0)
				{
					// The character is fixed only when exactly one is provided and none are
					// offered. Otherwise -1 leaves the choice open.
					player.CharacterID = currentAct.ProvidedCharacters[0];
				}
				else
				{
					player.CharacterID = -1;
				}

				//Fill the items
				for (int i = 0; i < player.Items.Length; i++)
				{
					// -1 marks an empty item slot.
					player.Items[i] = -1;
				}

				//Loop through the locked items
				for (int i = 0; i < currentAct.LockedItems.Length; i++)
				{
					// Locked items take the first slots. LockedItems must not be longer than
					// Items.
					player.Items[i] = currentAct.LockedItems[i];
				}

				//How many items need to be supplied
				int baseSkip = currentAct.LockedItems.Length;
				// For example, 3 slots with 1 locked leaves 2 to supply. PossibleItems must hold
				// exactly 2, or those slots stay -1.
				int suppliedItems = player.Items.Length - baseSkip;

				//Verify the unlocked items are not too many
				if (currentAct.PossibleItems.Length == suppliedItems)
				{
					//Fill in the free items
					for (int i = 0; i < suppliedItems; i++)
					{
						player.Items[i + baseSkip] = currentAct.PossibleItems[i];
					}
				}
			}

			//What type is it
			switch (currentAct.ActType)
			{
				//Comic
				case SettingsStoryActType.Act:
					//Load the comic scene, but surround it in a splash screen
					LoadScene(new SceneComicSplash(new SceneCharSelect(Choices),
						currentAct.ComicTexture, currentAct.ComicDesc));
					// An act shows its comic and then goes to character select.
					break;

				//Selection
				case SettingsStoryActType.Epilogue:
					//Load the story select scene, but surround it in a splash screen
					LoadScene(new SceneComicSplash(new SceneStorySelect(Choices),
						currentAct.ComicTexture, currentAct.ComicDesc));
					// An epilogue skips the player setup above and returns to story select after
					// its comic.
					break;

				//Character Select
				case SettingsStoryActType.Bonus:
					//Load the character selection
					LoadScene(new SceneCharSelect(Choices));
					// A bonus act goes straight to character select with no comic.
					break;
			}
		}

		//Exit to the title menu
		private void ExitToTitle()
		{
			//Deactivate all players but none
			for (int i = 0; i < PlayerManager.MaxPlayers; i++)
			{
				//Check if the player is active
				if (PlayerManager.IsPlayerActive((PlayerIndex)i))
				{
					//Deactivate the player
					PlayerManager.DeactivatePlayer((PlayerIndex)i);
				}
			}

			//Remove the spritejoin immediately, to prevent an accidental draw
			strataStatic.RemoveDrawGroup(spriteJoin);

			//Load the next scene
			LoadScene(new Title.SceneTitle(Title.TitleButton.Story));
		}
	}
}
