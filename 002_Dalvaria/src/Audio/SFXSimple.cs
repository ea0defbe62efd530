/*
 * Wraps one SoundEffectInstance so that its volume follows ActualVolume from SFXBase. The volume
 * is pushed whenever an instance is assigned or UpdateVolume runs. Play, Stop, Pause and Resume do
 * nothing while no instance is set, but Pitch, Pan and State read the instance directly, so they
 * need one assigned first. Dispose runs the base cleanup before disposing the instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Dalvaria.Audio
{
	public class SFXSimple : SFXBase
	{
		private SoundEffectInstance sfx;

		public SoundEffectInstance SoundEffectInstance
		{
			get { return sfx; }
			// Applying the volume here means a newly assigned instance starts at the current
			// volume instead of its own default.
			set { sfx = value; UpdateVolume();  }
		}

		public float Pitch
		{
			get { return sfx.Pitch; }
			set { sfx.Pitch = value; }
		}

		public float Pan
		{
			get { return sfx.Pan; }
			set { sfx.Pan = value; }
		}

		public SoundState State { get { return sfx.State; } }

		public SFXSimple( GameComponentAudio audioManager, int group ) : base( audioManager, group ) { }

		public override void Dispose()
		{
			base.Dispose();

			if( sfx != null )
				sfx.Dispose();
		}

		/// <summary>
		/// This runs both from the SoundEffectInstance setter and from SFXBase whenever
		/// ActualVolume changes. Before an instance exists it does nothing.
		/// </summary>
		protected override void UpdateVolume()
		{
			if( sfx != null )
				sfx.Volume = ActualVolume;
		}

		public void Play()
		{
			if( sfx != null )
				sfx.Play();
		}

		public void Stop()
		{
			if( sfx != null )
				sfx.Stop();
		}

		public void Pause()
		{
			if( sfx != null )
				sfx.Pause();
		}

		public void Resume()
		{
			if( sfx != null )
				sfx.Resume();
		}
	}
}
