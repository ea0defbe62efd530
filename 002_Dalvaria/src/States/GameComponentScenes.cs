using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Dalvaria.States {
	/// <summary>
	/// This drawable game component takes responsibility for updating
	/// the currently active scene, and for providing content managers
	/// to the scene that it is capable of loading assets.
	/// </summary>
	public class GameComponentScenes : DrawableGameComponent {
		// The currently active scene object
		private SceneBase scene;
		
		// The global and scene content managers, both can be accessed for
		// loading.
		private ContentManager globalContent;
		private ContentManager sceneContent;
		
		/// <summary>
		/// The scene being active. Can be read and set, automatically
		/// disposes the previous scene and pre-initializes the new one,
		/// but doesn't initialize the new scene.
		/// </summary>
		public SceneBase Scene { 
			get { return scene; }
			set {
				// Assigning the current scene again does nothing, so it is never disposed or
				// pre-initialized twice.
				if( value == scene ) return;
				
				// The old scene is disposed before the new scene's PreInitialize runs.
				if( scene != null ) scene.Dispose();
				if( value != null ) { 
					// SceneManager is set first so that PreInitialize can already load content
					// through Load.
					value.SceneManager = this;
					value.PreInitialize();
				}
				
				scene = value;
			}
		}
		
		/// <summary>
		/// Content manager handling assets that should be shared across scenes
		/// </summary>
		public ContentManager GlobalContent { get { return globalContent; } }
		/// <summary>
		/// Content manager handling assets for the current scene only
		/// </summary>
		public ContentManager SceneContent { get { return sceneContent; } }
		
		/// <summary>
		/// True if the game is considered to be active.
		/// </summary>
		public bool IsGameActive { get { return Game.IsActive; } }
		
		/// <summary>
		/// Constructor for the responsible component.
		/// </summary>
		/// <param name="game">The game using the scene component</param>
		/// <param name="globalContent">The content manager for assets shared across scenes</param>
		/// <param name="sceneContent">The content manager for assets of the current scene</param>
		public GameComponentScenes( Game game, ContentManager globalContent, ContentManager sceneContent ) : base( game ) {
			this.globalContent = globalContent;
			this.sceneContent = sceneContent;
		}
		
		/// <summary>
		/// Causes ther current scene, if any, to update, by calling its Update member.
		/// </summary>
		/// <param name="gameTime">Indicator of time that has elapsed</param>
		public override void Update( GameTime gameTime ) {
			if( scene != null ) {
				// Initialize is deferred to the first Update after assignment. It relies on
				// SceneBase.Initialize setting the flag. An override that skips the base call
				// would make this run on every update.
				if( !scene.IsInitialized ) scene.Initialize();
				scene.Update( gameTime );
			}
			
			base.Update( gameTime );
		}
	}
}
