using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Dalvaria.States {
	
	/// <summary>
	/// Base class for a scene that is updated by the scene manager and
	/// loads its assets through the scene manager's content managers.
	/// </summary>
	public abstract class SceneBase {
		// The scene manager that contains this scene
		private GameComponentScenes sceneManager;
		
		// If Initialize was called
		private bool initialized = false;
		
		// the get accessors
		
		/// <summary>
		/// The scene manager handling this scene, reference can be read and set.
		/// </summary>
		public GameComponentScenes SceneManager { get { return sceneManager; } set { sceneManager = value; } }
		
		/// <summary>
		/// True if the game is considered to be active, as stated by the scene manager.
		/// </summary>
		public bool IsGameActive { get { return sceneManager.IsGameActive; } }
		
		/// <summary>
		/// True if Initialize has been called, false otherwise.
		/// </summary>
		public bool IsInitialized { get { return initialized; } }
		
		/// <summary>
		/// Create a new scene
		/// </summary>
		public SceneBase() : base() {
		}
		
		/// <summary>
		/// Intended to load lightweight assets, which don't need to be
		/// disposed.
		/// </summary>
		public virtual void PreInitialize() {}
		
		/// <summary>
		/// Intended to initialize the scene.
		/// </summary>
		public virtual void Initialize() {
			// This is the only place the flag is set, and nothing resets it. Overrides must call
			// base. A scene assigned again after Dispose is not initialized again.
			initialized = true;
		}
		
		/// <summary>
		/// Intended to unload scene-specific assets using the scene content
		/// manager.
		/// </summary>
		public virtual void Dispose() {}
		
		/// <summary>
		/// Convenient wrapper for the content managers' Load method.
		/// </summary>
		/// <typeparam name="T">Object type parameter indicating what sort of asset to load</typeparam>
		/// <param name="path">Path of the asset to load</param>
		/// <param name="global">True if it should be loaded using the global content manager</param>
		/// <returns>The asset loaded</returns>
		public T Load<T>( string path, bool global ) { 
			// Both paths need SceneManager set. Assets loaded with global set to true live in the
			// shared manager and outlive this scene.
			return global ? 
				sceneManager.GlobalContent.Load<T>( path ) : 
				sceneManager.SceneContent.Load<T>( path );
		}
		
		/// <summary>
		/// Convenient wrapper for the content managers' Load method. Defaults to
		/// loading the asset using the content manager of the current scene.
		/// </summary>
		/// <typeparam name="T">Object type parameter indicating what sort of asset to load</typeparam>
		/// <param name="path">Path of the asset to load</param>
		/// <returns>The asset loaded</returns>
		public T Load<T>( string path ) { return Load<T>( path, false ); }
		
		/// <summary>
		/// Called when the SceneManager's Update method is called, if this scene is
		/// in the current scene slot, else nothing happens.
		/// </summary>
		/// <param name="gameTime">Indicator of how much time has elapsed</param>
		public virtual void Update( GameTime gameTime ) {
		}
		
	}
}
