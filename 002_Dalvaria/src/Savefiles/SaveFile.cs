/*
 * Loads or saves one settings object as XML in a storage container by stepping through
 * asynchronous device and container requests. LoadSettings or SaveSettings records the work mode
 * and asks for a device. The caller then calls Work repeatedly until IsWorking is false, and each
 * call checks whether the pending request has completed. Outcomes are reported by OR-ing flags
 * into Notes, which the caller reads and clears.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using System.IO;
using System.Xml.Serialization;

namespace Dalvaria.Savefiles
{
	public class SaveFile<SettingsType>
	{
		/// <summary>
		/// Appended to FileName to form the file's name inside the container.
		/// </summary>
		public static string SaveFileExtension = ".bbsave";

		private string gameSpaceString;
		/// <summary>
		/// Did a bad thing happen that you should know about?
		/// </summary>
		public SaveFileNotes Notes;
		
		public bool SavingDisabled { get; private set; }
		public bool HasSettings { get; private set; }
		public SettingsType Settings { get; private set; }
		public IDefaultFileCreator<SettingsType> DefaultSettingsCreator;

		public string FileName;
		private PlayerIndex playerIndex;
		private bool global;
		private StorageDevice device;

		/// <summary>
		/// Handles for the pending selector and container requests. Each is cleared once its result
		/// has been taken.
		/// </summary>
		private IAsyncResult deviceSignal;
		private IAsyncResult containerSignal;

		private SaveFileProgress fileProgress;
		private WorkMode workMode;
		private enum WorkMode { Unset, Save, Load }

		public SaveFile( string titleString )
		{
			// A global file uses the selector overload that is not tied to a player.
			global = true;
			Initialize( titleString );
		}

		public SaveFile( string titleString, PlayerIndex pindex )
		{
			global = false;
			this.playerIndex = pindex;
			Initialize( titleString );
		}

		private void Initialize( string titleString )
		{
			gameSpaceString = titleString;
			
			SavingDisabled = false;
			HasSettings = false;

			Reinitialize();

			Notes = SaveFileNotes.Blank;
		}

		private void AddNote( SaveFileNotes n )
		{
			Notes |= n;
		}

		/// <summary>
		/// Drops the device and any pending handles and clears the settings to
		/// default(SettingsType). It adds Updated so that watchers refresh from the emptied state.
		/// </summary>
		public virtual void Reinitialize()
		{
			device = null;
			deviceSignal = null;
			containerSignal = null;
			
			SavingDisabled = false;
			HasSettings = false;
			Settings = default( SettingsType );

			AddNote( SaveFileNotes.Updated );
		}

		public void DisableSaving()
		{
			this.SavingDisabled = true;

			AddNote( SaveFileNotes.SavingDisabled );
		}

		public void UseDefaultSettings()
		{
			HasSettings = true;

			// Without a creator, HasSettings is still true, but Settings holds
			// default(SettingsType), which is null for a reference type.
			if( DefaultSettingsCreator != null )
				Settings = DefaultSettingsCreator.CreateDefaultFile();
			else
				Settings = default( SettingsType );

			AddNote( SaveFileNotes.SwitchedToDefault );
			AddNote( SaveFileNotes.Updated );
		}

		private bool CheckDeviceConnected()
		{
			return device != null && device.IsConnected;
		}

		private void CheckDeviceSeekComplete()
		{
			// The progress check ensures deviceSignal is only read while a selector request is
			// outstanding.
			if( fileProgress == SaveFileProgress.SeekingDevice && deviceSignal.IsCompleted )
				CompleteGetDevice();
		}

		private void AskForDevice()
		{
			// A device that is still connected from an earlier request is reused without showing
			// the selector again.
			if( !CheckDeviceConnected() )
			{
				if( global )
					deviceSignal = StorageDevice.BeginShowSelector( null, null );
				else
					deviceSignal = StorageDevice.BeginShowSelector( this.playerIndex, null, null );

				fileProgress = SaveFileProgress.SeekingDevice;
				// Checking immediately lets a request that finishes synchronously move on without
				// waiting for the next Work call.
				CheckDeviceSeekComplete();
			}
			else
				AskForContainer();
		}

		private void CompleteGetDevice()
		{
			device = StorageDevice.EndShowSelector( deviceSignal );

			deviceSignal = null;

			AskForContainer();
		}

		private void CheckContainerSeekComplete()
		{
			if( fileProgress == SaveFileProgress.SeekingContainer && containerSignal.IsCompleted )
				CompleteGetContainer();
		}

		private void AskForContainer()
		{
			// The device can be null if the selector returned none, or it may have been
			// disconnected since.
			if( !CheckDeviceConnected() )
			{
				DeviceFailure();

				return;
			}

			containerSignal = device.BeginOpenContainer( gameSpaceString, null, null );
			fileProgress = SaveFileProgress.SeekingContainer;
			CheckContainerSeekComplete();
		}

		private void CompleteGetContainer()
		{
			if( CheckDeviceConnected() )
			{
				using( StorageContainer con = device.EndOpenContainer( containerSignal ) )
				{
					string file = FileName + SaveFileExtension;

					switch( workMode )
					{
						case WorkMode.Save:
							{
								// A failed write disables saving for this file, so later
								// SaveSettings calls do nothing.
								if( WriteSettings( con, file ) )
									AddNote( SaveFileNotes.SaveSuccess );
								else
									DisableSaving();
							}
							break;

						case WorkMode.Load:
							{
								// A missing or unreadable file falls back to the default settings,
								// which adds SwitchedToDefault and Updated.
								if( ReadSettings( con, file ) )
									AddNote( SaveFileNotes.Updated );
								else
									UseDefaultSettings();
							}
							break;
					}
				}

				containerSignal = null;
				// Returning to Ready makes IsWorking false, which ends the caller's polling.
				fileProgress = SaveFileProgress.Ready;
				workMode = WorkMode.Unset;
			}
			else
				DeviceFailure();
		}

		private void DeviceFailure()
		{
			DisableSaving();

			// When a load fails, defaults are installed so the player still has settings to use.
			if( workMode == WorkMode.Load )
				UseDefaultSettings();

			device = null;
			fileProgress = SaveFileProgress.Ready;
		}

		private bool WriteSettings( StorageContainer con, string file )
		{
			try
			{
				// FileMode.Create replaces any existing file with the same name.
				using( Stream st = con.OpenFile( file, FileMode.Create, FileAccess.ReadWrite ) )
				{
					XmlSerializer ser = new XmlSerializer( typeof( SettingsType ) );
					ser.Serialize( st, Settings );
				}

				return true;
			}
			catch( IOException )
			{
				return false;
			}
		}

		private bool ReadSettings( StorageContainer con, string file )
		{
			// A missing file returns false, and the caller then switches to defaults.
			if( !con.FileExists( file ) )
				return false;

			using( Stream st = con.OpenFile( file, FileMode.Open, FileAccess.Read ) )
			{
				XmlSerializer ser = new XmlSerializer( typeof( SettingsType ) );

				try
				{
					// XmlSerializer reports malformed content as an InvalidOperationException,
					// which is caught below as a failed read.
					Settings = (SettingsType)ser.Deserialize( st );
					HasSettings = true;
					return true;
				}
				catch( InvalidOperationException ) { return false; }
				catch( IOException ) { return false; }
			}
		}

		public void LoadSettings()
		{
			workMode = WorkMode.Load;
			AskForDevice();
		}

		public void SaveSettings()
		{
			// When saving is disabled (for example, for a guest) or there are no settings yet,
			// nothing starts and the progress state is left unchanged.
			if( !SavingDisabled && HasSettings )
			{
				workMode = WorkMode.Save;
				AskForDevice();
			}
		}

		public bool IsWorking()
		{
			return fileProgress != SaveFileProgress.Ready;
		}

		public void Work()
		{
			// This polls only the step that is currently pending. In the Ready state it does
			// nothing.
			switch( fileProgress )
			{
				case SaveFileProgress.SeekingDevice:
					{
						CheckDeviceSeekComplete();
						return;
					}

				case SaveFileProgress.SeekingContainer:
					{
						CheckContainerSeekComplete();
						return;
					}

				default:
					return;
			}
		}
	}
}
