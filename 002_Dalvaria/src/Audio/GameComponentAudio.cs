using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Dalvaria;

namespace Dalvaria.Audio {
	/// <summary>
	/// a GameComponent that handles audio, independantly from XNA's audio library
	/// </summary>
	public class GameComponentAudio : GameComponent {

		/// <summary>
		/// called after an audio group's volume is changed
		/// </summary>
		/// <param name="group"></param>
		/// <param name="vol"></param>
		public delegate void OnVolumeChangeDelegate(int group, float vol);
		public event OnVolumeChangeDelegate OnVolumeChange;

		float[] volumes;

		MusicPlayer musicPlayer;
		public MusicPlayer MusicPlayer { get { return musicPlayer; } }


		public GameComponentAudio(Game game, int numGroups) : base(game) {
			volumes = new float[numGroups];
			for (int i = 0; i < volumes.Length; i++) {
				// Every group starts at full volume, the top of the 0 to 1 range that SetVolume
				// clamps to.
				volumes[i] = 1;

			}
		}

		public override void Initialize() {
			base.Initialize();
			// The player is made here, not in the constructor, so Update must not run before
			// Initialize or musicPlayer is still null.
			musicPlayer = new MusicPlayer(this);
		}

		/// <summary>
		/// gets the current volume of a volume group (if you just created a lot of volume groups you can use an enum for the parameter)
		/// </summary>
		/// <param name="group">the index of a volume group</param>
		/// <returns></returns>
		public float GetVolume(int group) {
			// A group outside 0 to numGroups - 1 throws IndexOutOfRangeException.
			return volumes[group];
		}
		/// <summary>
		/// changes the volume of an audio group
		/// </summary>
		/// <param name="group"></param>
		/// <param name="val"></param>
		public void SetVolume(int group, float val) {
			// Out-of-range input is clamped, not rejected: 1.5 is stored as 1 and -0.2 as 0.
			val = MathHelper.Clamp(val, 0f, 1f);

			// OnVolumeChange is raised only when the stored value actually changes, so setting the
			// same volume twice notifies once.
			if (val != volumes[group]) {
				volumes[group] = val;

				if (OnVolumeChange != null)
					OnVolumeChange(group, val);
			}
		}

		public override void Update(GameTime gameTime) {
			base.Update(gameTime);
			musicPlayer.Update(gameTime);
		}
	}
}
