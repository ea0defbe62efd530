/*
 * Keeps a set of laser beams spinning around the stage centre and charges the players they touch.
 * Setting Rotation spaces the beams evenly around the circle. Update advances a two-frame
 * animation, counts down each player's grace period, turns all beams by Velocity, and applies
 * HitScore to any player whose angle falls inside a narrow arc around a beam. Draw renders every
 * beam outward from the centre, plus one hub sprite on top. LootRepulsor is a fixed attractor at
 * the stage centre with negative power.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Dalvaria.Sprites;
using BefuddledBears.Puzzle.PhysicsObjects;
using BefuddledBears.Puzzle.Controllers;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Stage {
	/// <summary>
	/// A (de)generalized version of the Scythe was necessary for lasers since they
	/// perform similar to Imps and Scythes but they just to a lot more damage.
	/// </summary>
	class Lasers {
		private static readonly string SFX_Hit = "Audio/laser";

		float[] rotations;

		private const float HitRadius = MathHelper.Pi / 64f;

		public float Rotation {
			get { return rotations[0]; }
			set {
				// With num beams the spacing is 2π/num, so 4 beams sit a quarter turn apart.
				float interval = MathHelper.TwoPi / rotations.Length;  //enough to split the lasers
				//wrap an angle to not get any blow up
				rotations[0] = MathHelper.WrapAngle(value);
				//space out the other lasers at their own distribution of the Scythe
				for (int i = 1; i < rotations.Length; i++) {
					rotations[i] = MathHelper.WrapAngle(rotations[0] + interval * i);
				}
			}
		}
		public float Velocity;
		public int HitScore;

		ScenePuzzle scene;
		SpriteSheetRuntime.SpriteSheet sheet;
		int animFrame;
		float animPeriod = 0.6666f;
		float animRemaining;
		/// <summary>
		/// Seconds before each player can be hit again; a hit sets it to 1.
		/// </summary>
		float[] gracePeriods;

		public Lasers(ScenePuzzle scene, int num) {
			this.scene = scene;
			rotations = new float[num];
			gracePeriods = new float[scene.PlayerManager.MaxPlayers];
			Rotation = 0;
			animRemaining = animPeriod;

			scene.LoadSFX(SFX_Hit);
			sheet = scene.Load<SpriteSheetRuntime.SpriteSheet>("Sheets/Balls/Laser");
		}

		internal void Update(GameTime gameTime) {
			if (!scene.Stage.Frozen) {
				float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

				//animation
				animRemaining -= elapsed;
				if (animRemaining <= 0) {
					animFrame = (animFrame + 1) % 2;
					animRemaining = animPeriod;
				}

				//advance the grace periods
				for (int i = 0; i < gracePeriods.Length; i++) if (gracePeriods[i] > 0) gracePeriods[i] -= elapsed;

				//step rotation
				float amount = Velocity * elapsed;
				for (int i = 0; i < rotations.Length; i++) {
					rotations[i] += amount;
					// Keeps each angle in (-π, π] after the step; one correction is enough as long
					// as a single step turns by less than a full circle.
					if (rotations[i] > MathHelper.Pi) {
						rotations[i] -= MathHelper.TwoPi;
					} else if (rotations[i] <= -MathHelper.Pi) {
						rotations[i] += MathHelper.TwoPi;
					}
				}

				//check collisions
				if (scene.InputEnabled) {
					for (int i = 0; i < scene.Stage.PlayerBodies.Length; i++) {
						PlayerBody player = scene.Stage.PlayerBodies[i];
						if (player != null && gracePeriods[i] <= 0 && !scene.Players[i].Frozen && !scene.Players[i].HasSpecial(SettingsAuraSpecial.ScoreGuard)) {
							float angle = player.PositionAngle;
							for (int j = 0; j < rotations.Length; j++) {
								// Measures the player's angle from the start of a 2·HitRadius arc
								// centred on the beam, wrapped to (-π, π], so a hit needs 0 ≤
								// relative ≤ π/32. For example, a beam at 0 and a player at π/128
								// gives 3π/128, which is inside the arc.
								float relativeAngle = angle - (rotations[j] - HitRadius);
								if (relativeAngle > MathHelper.Pi) {
									relativeAngle -= MathHelper.TwoPi;
								} else if (relativeAngle <= -MathHelper.Pi) {
									relativeAngle += MathHelper.TwoPi;
								}
								if (relativeAngle >= 0 && relativeAngle <= HitRadius * 2) {
									if (HitScore <= 0 && scene.Players[i].HasSpecial(SettingsAuraSpecial.ScoreGuard)) break;
									scene.Players.GainScoreAndDisplay(i, -1, HitScore);
									scene.Stage.Animator.Play("ProjBlasts1", "laserhit", 1, 0.33f, player.WorldPosition, -rotations[j]);
									scene.SFXBank.Play(SFX_Hit, 1f, 0f, 0.25f, 0f);
									// After a hit the player is immune for one second, and the
									// remaining beams are not checked for them this frame.
									gracePeriods[i] = 1;
									break;
								}
							}
						}
					}
				}
			}
		}

		internal void Draw(GameComponentSprites SpriteManager) {
			Color tint = Color.White;
			Vector2 pos = PuzzleStage.WorldCenter, 
					spos = Vector2.Zero;
			scene.Stage.Coordinates.WorldToScreen(ref pos, ref spos);
			// Sheet frames 2 and 3 are the beam, anchored at its left middle so it extends outward
			// from the centre; frames 0 and 1 are the hub, drawn centred on top of the beams.
			Rectangle sourceRect = sheet.SourceRectangle(2 + animFrame);
			Vector2 origin = new Vector2(0, sourceRect.Height / 2);
			for (int i = 0; i < rotations.Length; i++) {
				SpriteManager.DrawVectorTexture(sheet.Texture, ref spos, ref sourceRect, ref tint, -rotations[i], ref origin, 1f);
			}
			sourceRect = sheet.SourceRectangle(0 + animFrame);
			origin = new Vector2(sourceRect.Width / 2, sourceRect.Height / 2);
			SpriteManager.DrawVectorTexture(sheet.Texture, ref spos, ref sourceRect, ref tint, -rotations[0], ref origin, 1f);
		}
    }


    class LootRepulsor : IAttractor {
		public float AttractivePower { get { return -30; } }
		public Vector2 WorldPosition { get { return PuzzleStage.WorldCenter; } }
        public BallColor AttractsColor { get { return BallColor.Wild; } }
	}
}
