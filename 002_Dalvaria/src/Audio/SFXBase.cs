/*
 * Base for sound effects whose volume is the product of a per-instance volume and the volume of an
 * audio group held by the shared audio manager. Changing the group or volume, or a manager
 * volume-change event for the same group, calls the subclass's UpdateVolume to apply it; Dispose
 * detaches the event handler.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Dalvaria.Audio {
	public abstract class SFXBase : IDisposable {
		private GameComponentAudio audioManager;
		
		private int audioGroup = 1;
		private float volume = 1f;
		
		public int AudioGroup { 
			get { return audioGroup; }
			set { 
				if( audioGroup != value ) {
					audioGroup = value;
					UpdateVolume();
				}
			}
		}
		
		public float Volume {
			get { return volume; }
			set { 
				// Values are clamped to 0..1, so setting 1.5 stores 1 and updates only if 1 was
				// not already stored.
				float clamped = MathHelper.Clamp( value, 0f, 1f );
				if( volume != clamped ) {
					volume = clamped;
					UpdateVolume();
				}
			}
		}
		
		public float ActualVolume { get { return volume * audioManager.GetVolume( audioGroup ); } }
		
		public SFXBase( GameComponentAudio audioManager, int audioGroup ) {
			this.audioManager = audioManager;
			this.audioGroup = audioGroup;
			
			audioManager.OnVolumeChange += HandleMasterVolumeChange;
			
			// UpdateVolume is abstract and runs here from the base constructor, before any
			// subclass constructor body has set its own fields.
			UpdateVolume();
		}
		
		public virtual void Dispose() {
			audioManager.OnVolumeChange -= HandleMasterVolumeChange;
		}
		
		protected abstract void UpdateVolume();
		
		public void HandleMasterVolumeChange( int group, float value ) {
			if( group == audioGroup ) UpdateVolume();
		}
		
	}
}
