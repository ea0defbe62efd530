using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using Dalvaria.Utils;
	
namespace Dalvaria.Audio {
	/// <summary>
	/// This class allows for the playing of songs with different methods, including fading in and out.
	/// </summary>
	public class MusicPlayer : IDisposable {
		/// <summary>
		/// Fade progress; Update sets the relative volume to 1 minus its Value, so the volume falls
		/// as the fade runs.
		/// </summary>
		TimeGradient gradient;
		float relVol = 1f;
		
		GameComponentAudio audioManager;
		
		int volumeGroup;
		
		public float Volume { get { return relVol; } private set { relVol = value; UpdateVolume(); } }
		public Song CurrentSong { get; private set; }
		public bool Playing { get { return MediaPlayer.State == MediaState.Playing; } }
		public int VolumeGroup { get { return volumeGroup; } set { volumeGroup = value; UpdateVolume(); } }
				
		/// <summary>
		/// Create a new Music Player, using the given audio manager for volume.
		/// </summary>
		/// <param name="audm">The audio manager providing group volumes</param>
		public MusicPlayer( GameComponentAudio audm ) {
			// Repeat is on, so a song loops until it is replaced or stopped.
			MediaPlayer.IsRepeating = true;
			gradient = new TimeGradient();
			audioManager = audm;
			
			audioManager.OnVolumeChange += HandleVolumeChange;
			
			UpdateVolume();
		}
		
		/// <summary>
		/// Destroy the Music Player, detaching it from the audio manager.
		/// </summary>
		public void Dispose() {
			// Unsubscribing here lets the audio manager stop holding this player and calling into
			// it.
			audioManager.OnVolumeChange -= HandleVolumeChange;
		}
		
		public void HandleVolumeChange( int group, float volume ) {
			if( group == volumeGroup ) UpdateVolume();
		}
		
		private void UpdateVolume() {
			// The output is the group volume scaled by the relative volume. For example, a group
			// at 0.8 and relVol at 0.5 give 0.4.
			MediaPlayer.Volume = audioManager.GetVolume( volumeGroup ) * relVol;
		}
		
		/// <summary>
		/// Causes any current music to stop, and replaces it with the specified song.
		/// </summary>
		/// <param name="newSong">The song to be played now</param>
		public void PlayNow( Song newSong ) {
			CurrentSong = newSong;
			if( newSong != null ) 
				MediaPlayer.Play( newSong );
			else 
				MediaPlayer.Stop();
			
			// A newly started song always begins at full relative volume, which undoes the
			// fade-out that came before it.
			Volume = 1f;
		}
		
		/// <summary>
		/// If any song is playing, it's faded out according to the interval. Then, it's replaced with the song.
		/// </summary>
		/// <param name="newSong">New song to play</param>
		/// <param name="interval">Interval over which to fade, in seconds</param>
		public void PlayAfterFade( Song newSong, float interval ) {
			// Nothing is audible, so there is nothing to fade and the song switch happens at once.
			if( CurrentSong == null || !Playing ) PlayNow( newSong );
			else {
				if( CurrentSong != newSong ) {
					// CurrentSong holds the pending song until the fade ends. If a fade is already
					// running, it keeps its interval and only the target song changes.
					CurrentSong = newSong;
					
					if( !gradient.IsInProgress() ) gradient.Start( interval );
				}
			}
		}
		
		/// <summary>
		/// If any music is being played, this will simply fade out according to the interval.
		/// </summary>
		/// <param name="interval">Interval over which to fade, in seconds</param>
		public void FadeOut( float interval ) {
			PlayAfterFade( null, interval );
		}
		
		/// <summary>
		/// Cause and current music to stop immediately.
		/// </summary>
		public void Stop() {
			PlayNow( null );
			gradient.End();
		}
		
		/// <summary>
		/// Cause any music to pause. If it's already paused, do nothing.
		/// </summary>
		public void Pause() {
			MediaPlayer.Pause();
		}
		
		/// <summary>
		/// Resume playing a paused song
		/// </summary>
		public void Resume() {
			MediaPlayer.Resume();
		}
		
		/// <summary>
		/// Cause the update function to run
		/// </summary>
		/// <param name="gameTime">Indicator of how much time has elapsed</param>
		public void Update( GameTime gameTime ) {
			bool justEnded = gradient.Update( gameTime );
			
			if( justEnded || gradient.IsInProgress() ) {
				// justEnded is checked too so the last step still sets the volume after the
				// gradient is no longer in progress.
				Volume = 1f - gradient.Value;
				
				// This plays the pending song, or stops playback if the pending song is null.
				if( justEnded ) PlayNow( CurrentSong );
			}
		}
	}
}
