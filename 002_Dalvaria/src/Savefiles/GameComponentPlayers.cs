using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Dalvaria.Savefiles
{
	/// <summary>
	/// Save file manager for an XNA Game Studio game. Includes Player Signouts and guest handling.
	/// 
	/// We can't implement the save settings here, since the settings live not in this class, but in the game
	/// this class manages. However, the subclass can implement the save settings -- so there aren't any methods
	/// for them. Just use SaveFile.Settings syntax.
	/// </summary>
	public abstract class GameComponentPlayers<SettingsType> : GameComponent, IDefaultFileCreator<SettingsType>
	{
		private bool activateAfterGuide;

		public List<IPlayerEventWatcher> EventWatchers;
		private class Player
		{
			public SaveFile<SettingsType> SaveFile;
			public bool SignedIn;
			public bool Active;
			public bool NeedsLoad;
			public bool NeedsSave;
		}
		private Player[] players;

		/// <summary>
		/// The maximum number of players for this game ( for signin / activity purposes )
		/// </summary>
		public int MaxPlayers { get { return players.Length; } }

		private int numActive;
		/// <summary>
		/// The number of active players
		/// </summary>
		public int ActivePlayers { get { return numActive; } }

		private int workingPlayer = -1;

		public GameComponentPlayers( Game game, int numPlayers, string titleString ) : base( game )
		{
			activateAfterGuide = false;

			EventWatchers = new List<IPlayerEventWatcher>();

			players = new Player[ numPlayers ];

			for( int i = 0; i < numPlayers; i++ )
			{
				players[ i ] = new Player();
				players[ i ].SignedIn = false;
				players[ i ].Active = false;
				players[ i ].SaveFile = new SaveFile<SettingsType>( titleString, (PlayerIndex) i );
				players[ i ].SaveFile.DefaultSettingsCreator = this;
			}

			// Gamers signed in before this component existed raise no event, so their sign-ins are
			// replayed here.
			for( int i = 0; i < Gamer.SignedInGamers.Count; i++ )
			{
				SignedInGamer gamer = Gamer.SignedInGamers[ i ];

				HandlePlayerSignIn( this, new SignedInEventArgs( gamer ) );
			}

			// These subscriptions are static events and are never removed in the code shown.
			SignedInGamer.SignedIn += HandlePlayerSignIn;
			SignedInGamer.SignedOut += HandlePlayerSignOut;
		}

		//watchers fired for all changes
		private void Fire( PlayerEvent type, PlayerIndex pindex )
		{
			foreach( IPlayerEventWatcher w in EventWatchers )
				w.HandlePlayerEvent( type, pindex );
		}

		//get-signed-in handler
		public void HandlePlayerSignIn( object source, SignedInEventArgs args )
		{
			PlayerIndex pindex = args.Gamer.PlayerIndex;
			// Controllers with an index beyond MaxPlayers are ignored.
			if( (int) pindex >= players.Length )
				return;

			players[ (int) pindex ].SignedIn = true;
			players[ (int) pindex ].SaveFile.FileName = MakeFileName( pindex );

			Fire( PlayerEvent.PlayerSignIn, pindex );
		}

		//get-signed-out handler
		public void HandlePlayerSignOut( object source, SignedOutEventArgs args )
		{
			PlayerIndex pindex = args.Gamer.PlayerIndex;
			if( (int) pindex >= players.Length )
				return;

			// The Active flag is left as it is, which is how IsAnyActivePlayerSignedOut finds
			// active players who have signed out.
			players[ (int) pindex ].SignedIn = false;

			Fire( PlayerEvent.PlayerSignIn, pindex );
		}

		//signin checks

		/// <summary>
		/// Is the player with the given index signed in?
		/// </summary>
		/// <param name="index">player index</param>
		/// <returns>true or false</returns>
		public bool IsPlayerSignedIn( PlayerIndex index )
		{
			return players[ (int) index ].SignedIn;
		}

		/// <summary>
		/// Is there any signed in player?
		/// </summary>
		/// <returns>true or false</returns>
		public bool IsAnyPlayerSignedIn()
		{
			return Gamer.SignedInGamers.Count > 0;
		}

		//activity checks

		/// <summary>
		/// Is the player with this index active?
		/// </summary>
		/// <param name="index">player index</param>
		/// <returns>true or false</returns>
		public bool IsPlayerActive( PlayerIndex index )
		{
			return players[ (int )index ].Active;
		}

		/// <summary>
		/// Is at least one player active?
		/// </summary>
		/// <returns>true or false</returns>
		public bool IsAnyPlayerActive()
		{
			return numActive > 0;
		}

		/// <summary>
		/// Is an active player signed out?
		/// </summary>
		/// <returns>true or false</returns>
		public bool IsAnyActivePlayerSignedOut()
		{
			for( int i = 0; i < players.Length; i++ )
				if( players[ i ].Active && !players[ i ].SignedIn )
					return true;

			return false;
		}

		/// <summary>
		/// Obtains the signedingamer with the given playerindex
		/// </summary>
		/// <param name="index">player index</param>
		/// <returns>SignedInGamer with that index or null</returns>
		public SignedInGamer GetSignedInGamer( PlayerIndex index )
		{
			foreach( SignedInGamer gam in Gamer.SignedInGamers )
				if( gam.PlayerIndex == index )
					return gam;
			
			return null;
		}

		//signin/activity management

		/// <summary>
		/// Set a player to be active. If they aren't signed in, it will be done automatically on sign in.
		/// Starts (or continues) the loading of the settings.
		/// </summary>
		/// <param name="index">player index</param>
		public void ActivatePlayer( PlayerIndex index )
		{
			Player p = players[ (int) index ];
			SignedInGamer gamer = GetSignedInGamer( index );

			// Only a signed-in gamer can be activated. Activating an already active player does
			// nothing.
			if( !p.Active && gamer != null )
			{
				p.Active = true;
				numActive++;

				// Guests get default settings and never save. For other players the load is only
				// queued and runs in Update.
				if( gamer.IsGuest )
				{
					p.SaveFile.DisableSaving();
					p.SaveFile.UseDefaultSettings();
				}
				else
					p.NeedsLoad = true;

				Fire( PlayerEvent.PlayerActivity, index );
			}
		}

		/// <summary>
		/// Set a player to be inactive. Also discards (damn it) any changes to the settings.
		/// </summary>
		/// <param name="index"></param>
		public void DeactivatePlayer( PlayerIndex index )
		{
			Player p = players[ (int) index ];
			if( p.Active )
			{
				p.Active = false;
				numActive--;
				// Reinitialize drops the settings and raises an Updated note, which is reported on
				// the next Update.
				p.SaveFile.Reinitialize();

				Fire( PlayerEvent.PlayerActivity, index );
			}
		}

		/// <summary>
		/// Shows the sign in panel to let someone sign in. Note that the given number
		/// may be different from the returned number based on the platform's concept
		/// of multiple sign ins
		/// </summary>
		/// <param name="paneCount">suggestion for the number of players to invite into the game</param>
		public void ActivateMultiSignIn( int paneCount, bool autoActivate )
		{
			this.activateAfterGuide = autoActivate;

			try
			{
				Guide.ShowSignIn( paneCount, false );
			}
			catch( GuideAlreadyVisibleException )
			{
				// The sign-in pane was not shown, so no auto-activation is left pending.
				activateAfterGuide = false;
			}
		}

		//setting management

		/// <summary>
		/// Does this player currently have a valid settings instance? (It might be either
		/// the default, or the loaded setting)
		/// </summary>
		/// <param name="pindex">player index</param>
		/// <returns>true or false</returns>
		public bool HasSettings( PlayerIndex pindex )
		{
			return players[ (int) pindex ].SaveFile.HasSettings;
		}

		/// <summary>
		/// Gets the settings instance for the player with this index
		/// </summary>
		/// <param name="pindex">player index</param>
		/// <returns>settings instance</returns>
		public SettingsType GetSettings( PlayerIndex pindex )
		{
			return players[ (int) pindex ].SaveFile.Settings;
		}

		/// <summary>
		/// Write this object's settings instance to the sinagure device and container associated with the signed in user.
		/// If a settings instance doesn't exist, it lays a default one there instead.
		/// </summary>
		/// <param name="pindex">player index</param>
		public void SaveSettings( PlayerIndex pindex )
		{
			// The save only runs later, during Update.
			players[ (int) pindex ].NeedsSave = true;
		}

		/// <summary>
		/// Replaces the player's current settings with the default
		/// </summary>
		/// <param name="pindex">player index</param>
		public void ResetSettings( PlayerIndex pindex )
		{
			players[ (int) pindex ].SaveFile.UseDefaultSettings();
		}

		public override void Update( GameTime gameTime )
		{
			base.Update( gameTime );

			// Activation and storage work wait while the Guide is visible.
			if( !Guide.IsVisible )
			{
				if( activateAfterGuide )
				{
					// Once the Guide closes, every player who is signed in but inactive is
					// activated.
					activateAfterGuide = false;

					for( int i = 0; i < players.Length; i++ )
						if( !players[ i ].Active && players[ i ].SignedIn )
							ActivatePlayer( (PlayerIndex) i );
				}

				// Only one storage operation runs at a time. The loop keeps going while operations
				// finish right away, so several can complete in one frame. It stops as soon as one
				// is still pending.
				do
				{
					//if we're already working on something, continue to work
					if( workingPlayer >= 0 )
					{
						SaveFile<SettingsType> savefile = players[ workingPlayer ].SaveFile;

						savefile.Work();

						if( savefile.IsWorking() ) //still works is informed, stop
							break;

						workingPlayer = -1;
					}

					//if we aren't working, look for new things to do if: player signed in with dirty load/save
					//else just end the update
					if( workingPlayer < 0 )
					{
						// Loads come before saves, and lower player indexes come first.
						for( int i = 0; i < players.Length; i++ )
							//load
							if( players[ i ].NeedsLoad )
							{
								workingPlayer = i;
								// The flag is cleared before the operation starts, so a request
								// made during it is queued again.
								players[ i ].NeedsLoad = false;
								players[ i ].SaveFile.LoadSettings();
								break;
							}

						//save
						if( workingPlayer < 0 )
						{
							for( int i = 0; i < players.Length; i++ )
								if( players[ i ].NeedsSave )
								{
									workingPlayer = i;
									players[ i ].NeedsSave = false;
									players[ i ].SaveFile.SaveSettings();
									break;
								}
						}
					}
				}
				while( workingPlayer >= 0 );
			}

			//handle player save file notifications, fire events and then call internal class event handlers for bookkeeping
			for( int i = 0; i < MaxPlayers; i++ )
				if( players[ i ].SaveFile.Notes != SaveFileNotes.Blank )
				{
					SaveFileNotes notes = players[ i ].SaveFile.Notes;
					// Notes are cleared before the watchers are fired, so notes added by handlers
					// are reported on the next Update.
					players[ i ].SaveFile.Notes = SaveFileNotes.Blank;

					PlayerIndex pindex = (PlayerIndex) i;

					if( TestNote( notes, SaveFileNotes.SaveSuccess ) )
						Fire( PlayerEvent.SettingsSave, pindex );

					if( TestNote( notes, SaveFileNotes.SavingDisabled ) )
						Fire( PlayerEvent.DisableSaves, pindex );

					if( TestNote( notes, SaveFileNotes.SwitchedToDefault ) )
						Fire( PlayerEvent.UseDefaultSettings, pindex );

					if( TestNote( notes, SaveFileNotes.Updated ) )
					{
						// Settings are validated before SettingsUpdate fires, so watchers see
						// validated settings.
						ValidateSettings( pindex );
						Fire( PlayerEvent.SettingsUpdate, pindex );
					}
				}
		}

		private bool TestNote( SaveFileNotes notes, SaveFileNotes test )
		{
			// This is true only if every bit of test is set in notes.
			return ( notes & test ) == test;
		}

		#region Abstract methods

		public abstract SettingsType CreateDefaultFile();
		protected abstract string MakeFileName( PlayerIndex pindex );
		protected abstract void ValidateSettings( PlayerIndex pindex );
		#endregion
	}
}
