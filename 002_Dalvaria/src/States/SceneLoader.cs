/*
 * A scene that waits until no transition is running and then starts a background thread. That
 * thread draws a loading screen and presents it about every 33 ms while the main thread switches
 * SceneManager.Scene to loadingScene. The thread is then signalled and joined, and a timed
 * transition is started that draws the same loading screen. Subclasses provide DrawLoadingScreen
 * and may use the GraphicsDevice and SpriteBatch created in Initialize.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dalvaria.States
{
	/// <summary>
	/// This is to show the Scene, GameComponents, etc. do not respond
	/// </summary>
	public abstract class SceneLoader : SceneBase
	{
		private SceneBase loadingScene;
		private float transTime;
		
		private Thread bgThread;
		private ManualResetEvent bgThreadStop;
		private GraphicsDevice graphicsDevice;
		private GameTime loadStartTime;
		private long lastTime;
		private SpriteBatch batch;

		private GameComponentTransition transitionManager;

		public SceneLoader( SceneBase loadingScene, float transTime, GameComponentTransition tman )
		{
			this.loadingScene = loadingScene;
			this.transTime = transTime;
			
			this.transitionManager = tman;
		}

		protected GraphicsDevice GraphicsDevice
		{
			get { return graphicsDevice; }
		}

		protected SpriteBatch SpriteBatch
		{
			get { return batch; }
		}

		public override void Initialize()
		{
			bgThreadStop = new ManualResetEvent( false );
			graphicsDevice = SceneManager.GraphicsDevice;
			batch = new SpriteBatch( graphicsDevice );

			bgThread = new Thread( WorkerThread );
		}

		public override void Update( GameTime time )
		{
			base.Update( time );

			if( !transitionManager.IsTransitioning )
			{
				loadStartTime = time;

				bgThread.Start();
				// This assignment runs on the update thread, while the worker keeps redrawing the
				// loading screen.
				SceneManager.Scene = loadingScene;

				bgThreadStop.Set();
				bgThread.Join();
				
				GameTime newtime = FigureGameTime();
				transitionManager.TransitionScreen( transTime, newtime, DrawLoadingScreen );
				transitionManager.Update( newtime );
			}
		}

		protected abstract void DrawLoadingScreen( GameTime time );

		private void WorkerThread()
		{
			lastTime = Stopwatch.GetTimestamp();

			// WaitOne(33) returns false on timeout, so a frame is drawn roughly every 33 ms until
			// Set is called. Any exception thrown while drawing also ends the loop.
			while( !bgThreadStop.WaitOne( 33 ) )
			{
				GameTime time = FigureGameTime();
				
				try
				{
					DrawLoadingScreen( time );
					GraphicsDevice.Present();
				}
				catch( Exception )
				{
					break;
				}
			}
		}

		private GameTime FigureGameTime()
		{
			long curTime = Stopwatch.GetTimestamp();
			long diff = curTime - lastTime;
			lastTime = curTime;
			
			// Converts Stopwatch ticks to TimeSpan ticks. For example, with a Frequency of
			// 10,000,000, a diff of 330,000 gives 330,000 ticks, which is 33 ms.
			TimeSpan elapsedTime = TimeSpan.FromTicks( diff * TimeSpan.TicksPerSecond / Stopwatch.Frequency );
			
			// The total time is the load start time plus only the latest interval, not the sum of
			// all intervals.
			return new GameTime( loadStartTime.TotalGameTime + elapsedTime, elapsedTime );
		}
	}
}
