/*
 * Abstract base for the game's scenes that reaches shared services (input, sprites, players,
 * transitions, data, audio, settings, save-file sprites) by casting SceneManager to GCBBScenes and
 * forwarding to its properties. It also drives the loading indicator: PreInitialize shows it for
 * puzzle, character-select and story-select scenes, and Initialize hides it once base
 * initialization returns.
 */
using BefuddledBears.Selection;
using BefuddledBears.Puzzle;

using Dalvaria.Sprites;
using Dalvaria.States;

namespace BefuddledBears.Common
{
	public abstract class SceneBBBase : SceneBase
	{
		private GCBBScenes GCBS
		{
			// Every accessor below goes through this cast, so each of them throws
			// InvalidCastException if the scene manager is not a GCBBScenes.
			get { return (GCBBScenes)SceneManager; }
		}

		public GCInput InputManager
		{
			get { return GCBS.InputManager; }
		}

		public ScreenDimensions ScreenDimensions
		{
			get { return GCBS.ScreenDimensions; }
		}

		public GameComponentSprites SpriteManager
		{
			get { return GCBS.SpriteManager; }
		}

		public GCBBPlayers PlayerManager
		{
			get { return GCBS.PlayerManager; }
		}

		public GameComponentTransition TransitionManager
		{
			get { return GCBS.TransitionManager; }
		}

		public DataSettingsManager DataManager
		{
			get { return GCBS.DataManager; }
		}

		public GCBBAudio AudioManager
		{
			get { return GCBS.AudioManager; }
		}

		public GCGlobalSettings GlobalManager
		{ get { return GCBS.GlobalManager; } }

		public SpritesetSaveFiles SpritesetSaveFiles
		{
			get { return GCBS.SpritesetSaveFiles; }
		}

		private bool LoadingVisible
		{
			get { return this.GCBS.LoadVisible; }
			set { this.GCBS.LoadVisible = value; }
		}

		public SceneBBBase()
			: base()
		{
			
		}

		public override void PreInitialize()
		{
			this.GCBS.LoadVisible = this is ScenePuzzle || this is SceneCharSelect || this is StorySelect.SceneStorySelect;
		}

		public abstract void RefreshSpritePositions();

		public override void Dispose()
		{
			base.Dispose();
		}

		public override void Initialize()
		{
			base.Initialize();
			// The flag is cleared only after base.Initialize returns, so a subclass such as
			// ScenePuzzle, which calls base last, keeps the indicator up through its whole setup.
			this.GCBS.LoadVisible = false;
		}
	}
}
