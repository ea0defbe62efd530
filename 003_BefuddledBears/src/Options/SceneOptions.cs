/*
 * Runs the options screen, where each player's cursor moves over volume sliders, reset and credits
 * buttons, an exit button and a confirmation dialog. Initialize builds the sprite groups, gives
 * each signed-in player a cursor and subscribes to player events. Update tracks controller
 * connections and routes each forward press by the type of cursor handle under that player's
 * cursor. Slider edits change the shared global settings at once but are saved only when leaving
 * for the title or the credits, which optionsChange tracks. Reset actions first open the dialog,
 * which records the reset kind and the player who opened it, and they run only when the dialog's
 * affirmative handle is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using Dalvaria.States;
using Dalvaria.Savefiles;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using BefuddledBears.Common;
using BefuddledBears.Title;

namespace BefuddledBears.Options {
	class SceneOptions : SceneBBBase, IPlayerEventWatcher {

		enum DialogType {
			PlayerReset,
			GlobalReset
		}

		/// <summary>
		/// Slider indices passed to the sprite set; SynchOptionChoices and HandleInputSlider map
		/// index 0 to music volume and index 1 to sound-effect volume.
		/// </summary>
		const int MusicSlider = 0;
		const int SFXSlider = 1;

		DrawGroupStrata staticStrata;
		DrawGroupBackground bgStrata;
		Cursors cursors;
		SpritesetOptions sprites;
		SpritesetDialog dialog;
		bool optionsChange;
		/// <summary>
		/// Last seen connection state for each player slot, compared each frame with the input
		/// handlers to catch connects and disconnects.
		/// </summary>
		bool[] wasConnected;
		DialogType dialogType;
		/// <summary>
		/// Index of the player who opened the dialog. ResetPlayer resets that player's data, and a
		/// back press closes the dialog only when it comes from this player or when the value is
		/// negative.
		/// </summary>
		int dialogCursor;

		public SceneOptions() : base() { }

		public override void Initialize() {
			//init sprites
			staticStrata = new DrawGroupStrata(0, SpriteManager);
			bgStrata = new DrawGroupBackground(-1, SpriteManager, ScreenDimensions);
			bgStrata.CompScreen.Texture = Load<Texture2D>("Textures\\blank", true);
			bgStrata.CompScreen.Color = new Color(236, 237, 245);  //extracted color from clone

			//init cursors
			cursors = new Cursors(10, SpriteManager, PlayerManager, InputManager);
			cursors.SFXChange = AudioManager.SFXCursor;
			cursors.LoadContent(this);

			staticStrata.AddDrawGroup(cursors);

			sprites = new SpritesetOptions(1, SpriteManager, 0, cursors.CursorManager, PlayerManager.MaxPlayers);
			sprites.LoadContent(this);

			staticStrata.AddDrawGroup(sprites);

			// The dialog starts hidden; ShowDialog fills in its message and makes it visible.
			dialog = new SpritesetDialog(2, SpriteManager, cursors.CursorManager, 1) {
				Font = Load<SpriteFont>("Fonts\\Komika Display N", true),
				ButtonSheet = Load<SpriteSheetRuntime.SpriteSheet>("Sheets\\Selection\\Dialog"),
				TextDimensions = new Vector2(512, 168f),
				Inset = 8f,
				Outset = 8f,
				Visible = false
			};
			dialog.Skin(Load<SpriteSheetRuntime.SpriteSheet>("Sheets\\WindowSkin\\Comic", true), 2, true, false, false);
			dialog.RefreshSizing();

			staticStrata.AddDrawGroup(dialog);

			//finishing inits
			SpriteManager.AddDrawGroup(staticStrata);
			SpriteManager.AddDrawGroup(bgStrata);

			//player connection tracking
			wasConnected = new bool[PlayerManager.MaxPlayers];
			// Every slot starts as not connected, so the first Update sees each connected handler
			// as a change and refreshes that player.
			for (int i = 0; i < PlayerManager.MaxPlayers; i++) {
				wasConnected[i] = false;  //player isn't marked as connected
				RefreshPlayerSignedIn((PlayerIndex)i);  //but the signed in players have a cursor
			}
			// Registers for player sign-in events; Dispose removes this watcher again.
			PlayerManager.EventWatchers.Add(this);

			//finishing touches
			SynchOptionChoices();
			RefreshSpritePositions();
			sprites.CursorInteractive = true;
			AudioManager.PlayMusicTitle();  //can't just use music here because we need to continue the track
			base.Initialize();
		}

		public override void Dispose() {
			base.Dispose();
			cursors.Dispose();
			bgStrata.Dispose();
			staticStrata.Dispose();
			SpriteManager.RemoveDrawGroup(bgStrata);
			SpriteManager.RemoveDrawGroup(staticStrata);
			PlayerManager.EventWatchers.Remove(this);
		}

		public override void RefreshSpritePositions() {
			staticStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			bgStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
			cursors.RefreshPositions(ScreenDimensions);
			sprites.Reposition(ScreenDimensions);
			dialog.RefreshPosition(ScreenDimensions.ImageableRect4_3);
		}

		void SynchOptionChoices() {
			BefuddledBearsSettings.SettingsGlobal global;
			// Without stored global settings, the sliders show the default values.
			if (GlobalManager.HasSettings) global = GlobalManager.Settings;
			else global = DataManager.DefaultSettingsGlobal;
			sprites.SetSliderChosen(MusicSlider, global.MusicVolume);
			sprites.SetSliderChosen(SFXSlider, global.SFXVolume);
		}

		public void HandlePlayerEvent(PlayerEvent type, PlayerIndex pindex) {
			if (type == PlayerEvent.PlayerSignIn) RefreshPlayerSignedIn(pindex);
		}

		void RefreshPlayerSignedIn(PlayerIndex pindex) {
			if (PlayerManager.IsPlayerSignedIn(pindex)) PlayerManager.ActivatePlayer(pindex);
			else PlayerManager.DeactivatePlayer(pindex);
			RefreshPlayer((int)pindex);
		}

		void RefreshPlayer(int i) {
			bool playerConnected = PlayerManager.IsPlayerActive((PlayerIndex)i);
			// The per-player button is active only when the player is active and their controller
			// was seen connected. The cursor stays shown if either condition holds, and it is
			// recentred on every refresh.
			sprites.SetPlayerButtonActive(i, playerConnected && wasConnected[i]);
			cursors.SetPosition(i, ScreenDimensions.SpriteScreenDimensions / 2f);
			cursors.SetActive(i, playerConnected || wasConnected[i]);
		}

		public override void Update(GameTime gameTime) {
			base.Update(gameTime);
			if (IsGameActive && !Guide.IsVisible) {

				//updates cursor
				cursors.UpdatePre();

				//cursor tracking
				for (int i = 0; i < InputManager.Handlers.Length; i++) {
					InputHandler handler = InputManager.Handlers[i];
					// A player is refreshed only when their connection state changes, so the
					// cursor is not recentred on every frame.
					if (wasConnected[i] != handler.Connected) {
						wasConnected[i] = handler.Connected;
						RefreshPlayer(i);
					}
				}

				//player input
				for (int i = 0; i < InputManager.Handlers.Length; i++) {
					InputHandler handler = InputManager.Handlers[i];
					if (handler.Connected) {

						//updates cursor
						cursors.UpdateLoop();

						//handles inputs
						if (handler.IsMenuForwardTriggered()) {
							// The handle under this player's cursor decides the action. Buttons,
							// exit and dialog answers end the input loop for this frame, while a
							// slider press continues to the next player, so several players can
							// move sliders in one frame.
							CursorHandle chandle = cursors.CursorManager.GetCursorOverTop(i) as CursorHandle;
							if (chandle is CHandleOptionButton) {
								HandleInputButton(gameTime, i, chandle);
								break;
							}
							if (chandle is CHandleOptionExit) {
								LoadTitle(gameTime);
								AudioManager.SFXChoose.Play();
								break;
							}
							if (chandle is CHandleSpriteSlider) {
								HandleInputSlider(i, chandle);
								continue;
							}

							if (chandle is CursorHandleDialog) {
								HandleInputDialog(chandle);
								break;
							}

						} else if (handler.IsMenuBackwardTriggered())
							if (dialog.Visible) {
								// With the dialog open, a back press closes it only for the player
								// who opened it; with no dialog open, a back press returns to the
								// title.
								if (dialogCursor < 0 || dialogCursor == i) {
									HideDialog();
									break;
								}
							} else {
								LoadTitle(gameTime);
								break;
							}
					}
				}

				//updates cursor
				cursors.UpdatePost();
			}
		}

		void HandleInputButton(GameTime gameTime, int i, CursorHandle chandle) {
			CHandleOptionButton button = chandle as CHandleOptionButton;
			bool input = false;
			switch (button.Type) {
				case OptionButtonType.PlayerData:
					input = ShowPlayerReset(i);
					break;
				case OptionButtonType.GlobalData:
					input = ShowGlobalReset(i);
					break;
				case OptionButtonType.Credits:
					input = ShowCredits(gameTime);
					break;
			}
			// A button that could not act, such as a reset request from a player with no signed-in
			// gamer, plays the cancel sound.
			if (input) AudioManager.SFXChoose.Play();
			else AudioManager.SFXCancel.Play();
		}

		void HandleInputSlider(int i, CursorHandle chandle) {
			bool input = false;
			int slider = 0;
			// Sliders respond only when global settings exist, since the new value is written into
			// them.
			if (GlobalManager.HasSettings) {
				CHandleSpriteSlider ssChandle = chandle as CHandleSpriteSlider;
				slider = sprites.FigureSlider(ssChandle);
				switch (ssChandle.Type) {
					case CHandleSpriteSliderType.NudgeLeft: input = sprites.SliderNudgeLeft(slider); break;
					case CHandleSpriteSliderType.NudgeRight: input = sprites.SliderNudgeRight(slider); break;
					case CHandleSpriteSliderType.SeekCursor: input = sprites.SliderSeekCursor(slider, cursors.GetPosition(i)); break;
				}
			}
			// A successful nudge or seek marks the options as changed, writes the new level into
			// the global settings and resyncs audio. The choose sound plays only for the effects
			// slider, and it plays after SynchSettings, so it sounds at the new level.
			if (input) {
				optionsChange = true;
				BefuddledBearsSettings.SettingsGlobal global = GlobalManager.Settings;
				switch (slider) {
					case MusicSlider: global.MusicVolume = sprites.GetSliderChosen(slider); break;
					case SFXSlider: global.SFXVolume = sprites.GetSliderChosen(slider); break;
				}
				AudioManager.SynchSettings();
				if (slider == SFXSlider) AudioManager.SFXChoose.Play();
			}
		}

		void HandleInputDialog(CursorHandle chandle) {
			// Either answer hides the dialog; only the affirmative handle runs the reset that was
			// chosen when the dialog was shown.
			if ((chandle as CursorHandleDialog).Affirmative) {
				switch (dialogType) {
					case DialogType.PlayerReset: ResetPlayer(); break;
					case DialogType.GlobalReset: ResetGlobal(); break;
				}
				AudioManager.SFXChoose.Play();
			} else AudioManager.SFXCancel.Play();
			HideDialog();
		}

		void ResetGlobal() {
			GlobalManager.ResetSettings();
			GlobalManager.SaveSettings();
			// The reset settings were just saved, so no change is pending, and the sliders are
			// resynced to the reset values.
			optionsChange = false;
			SynchOptionChoices();
		}

		void ResetPlayer() {
			PlayerIndex pindex = (PlayerIndex)dialogCursor;
			// Skips the reset if the player who asked for it is no longer active.
			if (PlayerManager.IsPlayerActive(pindex)) {
				PlayerManager.ResetSettings(pindex);
				PlayerManager.SaveSettings(pindex);
			}
		}

		void ShowDialog(DialogType type, int cursor, string message) {
			dialogType = type;
			dialogCursor = cursor;
			dialog.Message = message;
			dialog.CursorUnique = cursor;
			dialog.Visible = true;
			// Turns off cursor interaction with the option sprites while the dialog is open;
			// HideDialog turns it back on.
			sprites.CursorInteractive = false;
		}

		void HideDialog() {
			dialog.Visible = false;
			sprites.CursorInteractive = true;  //re-enable after dialog processsing
		}

		bool ShowPlayerReset(int player) {
			PlayerIndex pindex = (PlayerIndex)player;
			if (PlayerManager.IsPlayerActive(pindex)) {
				SignedInGamer gamer = PlayerManager.GetSignedInGamer(pindex);
				// A reset is offered only for an active player with a signed-in gamer, whose
				// gamertag goes into the prompt. Otherwise the method returns false, and the
				// caller plays the cancel sound.
				if (gamer != null) {
					ShowDialog(DialogType.PlayerReset, player, string.Format("Really reset {0}'s progress?", gamer.Gamertag));
					return true;
				}
			}
			return false;
		}

		bool ShowGlobalReset(int i) {
			ShowDialog(DialogType.GlobalReset, i, "Really reset high scores and options?");
			return true;
		}

		bool ShowCredits(GameTime gameTime) {
			// Pending changes are saved here because the credits scene receives a new SceneOptions
			// instance, whose optionsChange starts out false.
			if (optionsChange) GlobalManager.SaveSettings();
			TransitionManager.TransitionScreen(gameTime);
			SceneManager.Scene = new SceneCredits(new SceneOptions());
			return true;
		}

		void LoadTitle(GameTime gameTime) {
			//if options were changed, save them to the back end
			if (optionsChange) GlobalManager.SaveSettings();
			//unregister all players except the ones dedicated to the title scene
			for (int i = 0; i < PlayerManager.MaxPlayers; i++) {
				PlayerIndex pindex = (PlayerIndex)i;
				if (PlayerManager.IsPlayerActive(pindex)) {
					PlayerManager.DeactivatePlayer(pindex);
				}
			}
			//onward to the title!
			TransitionManager.TransitionScreen(gameTime);
			SceneManager.Scene = new SceneTitle(TitleButton.Options);
		}

	}
}
