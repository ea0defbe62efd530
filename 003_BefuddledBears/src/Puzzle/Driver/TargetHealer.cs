/*
 * On a fixed period, shifts the damage of every scoring ball on the stage by DamageChange and
 * shows the countdown in a HUD objective display. The constructor registers for per-frame updates,
 * loads the event sound and builds the display. Initialize starts the timer with Period and must
 * be called before anything fires. Update applies the change when the timer reports completion,
 * and rewrites the countdown text whenever the timer asks for it.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.HUD;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Driver
{
	public class TargetHealer : Dalvaria.Utils.IUpdateEachFrame, IObjDisplayManager
	{
		ScenePuzzle scene;
		ObjectiveDisplay display;
		Timer timer;

		public int Period;
		public int DamageChange;

		public TargetHealer(ScenePuzzle scene, int objColor)
		{
			this.scene = scene;
			scene.Driver.Updatable.Add( this );

			// Make the SFX
			scene.LoadSFX( DriverManager.SFX_Event );

			// Make a display
			display = scene.HUD.ObjectiveDisplays.AddObjective( 2, 9, -1 );
			// Just add frame, it'll refresh with the other displays later
			display.CompIcon.FrameName = "damage";
			display.FrameColor = objColor;
			display.CompStrings[0].NTStringBuilder.Append( "Change" );

			// Make the timer
			timer = new Timer( scene );
		}

		public int DisplaySide { get { return display.Side; } set { display.Side = value; } }

		public void NotifySplashIndex( int index )
		{
			display.StartupVisibleSplash = index;
		}

		public void Initialize()
		{
			timer.Start( Period, true );
			RefreshDisplay();
		}

		public void RefreshDisplay()
		{
			display.CompStrings[1].NTStringBuilder.Clear();
			timer.Write( display.CompStrings[1].NTStringBuilder );
			display.JustifyStrings();
		}

		public void Update(GameTime gameTime)
		{
			if ( timer.CheckComplete() )
			{
				int dam;
				foreach ( BallScoring b in scene.Stage.BallScoringCollection )
				{
					dam = b.CurrentDamage + DamageChange;
					// Reaching MaxDamage destroys the ball: damage 2, max 3 and change +1 gives 3,
					// which destroys it. Removal is queued on ChangeManager.Deactivate.
					if ( dam >= b.MaxDamage ) // Destroy
					{
						scene.ItemManager.DoBallDestroyAnim( b );
						scene.ChangeManager.Deactivate.Add( b );
					}
					else
					{
						// Negative results clamp to 0, so damage 1 with change -2 becomes 0.
						if ( dam < 0 ) // Restore to healthiest
						{
							dam = 0;
						}
						// Only balls whose damage actually changes get updated and tremor.
						if ( dam != b.CurrentDamage )
						{
							scene.ChangeManager.ChangeDamage( b, dam );
							b.StartTremor( 0.5f );
						}
					}
				}

				scene.SFXBank.Play( DriverManager.SFX_Event, 1, 0 );
			}

			if ( timer.CheckWrite() )
			{
				RefreshDisplay();
			}
		}
	}
}
