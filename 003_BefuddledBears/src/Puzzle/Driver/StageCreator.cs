/*
 * Builds a puzzle stage's rules and contents into a ScenePuzzle. StageCreator's constructor places
 * the player tanks and picks HUD colours. Its Create, Set and Spawn methods then add conditions,
 * objective displays, spawners, attractors, bonuses, lasers, dodge balls and target balls to the
 * scene's driver, stage and managers. As each objective display is added it is filed into one of
 * five buckets, and Dispose sorts the driver's conditions by priority, gives each bucket a HUD
 * side and repositions the displays, so Dispose comes after every other call. SpecialBallsHelper
 * builds fixed layouts of wild user-made balls, and MessageQueue shows a sequence of parsed
 * descriptions in the HUD description window until each is dismissed by input.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using BefuddledBears.Puzzle.Players;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.PhysicsObjects;
using Dalvaria.Utils;
using BefuddledBearsSettings;
namespace BefuddledBears.Puzzle.Driver
{
	/// <summary>
	/// Works as a one-shot builder over a single scene: construct it, make the configuration calls,
	/// then Dispose it to settle the condition order and HUD layout.
	/// </summary>
	class StageCreator : IDisposable
	{
		/// <summary>
		/// Laser rotation for each laser count, indexed by the count minus one in CreateLasers, so
		/// counts from 1 to 6 are covered.
		/// </summary>
		private static readonly float[] laserRotations = new float[]
		{ MathHelper.PiOver2, 0f, MathHelper.PiOver2, MathHelper.PiOver4, MathHelper.PiOver2, 0 };

		public enum ConditionType
		{
			Score,
			BallCount,
			Time,
			ItemUse,
			DestroyAll,
			DestroyAny,
			CrumbleAll
		}

		private ScenePuzzle scene;

		/// <summary>
		/// Five buckets of displays: 0 for high score and plain counters, 1 for win conditions, 2
		/// for lose conditions, 3 for bonuses and score grants, 4 for score resetters and target
		/// healers. DisplayPositioner turns each bucket into a HUD side.
		/// </summary>
		private List<IObjDisplayManager>[] displayTypes;

		/// <summary>
		/// Angular gap between neighbouring tanks, one sixteenth of a half turn.
		/// </summary>
		private const float TankSeparation = MathHelper.Pi / 16f;

		/// <summary>
		/// Colour index for objects not tied to one player; elsewhere player indices are used
		/// directly as colour indices.
		/// </summary>
		private const int NoTeamColor = 4;

		/// <summary>
		/// Colour for each active team's display, indexed in the same order as ActiveTeams.
		/// </summary>
		private int[] teamObjColors;
		/// <summary>
		/// Colour for displays shared by everyone: the lone player's index in single player,
		/// otherwise NoTeamColor.
		/// </summary>
		private int noTeamObjColor;
		/// <summary>
		/// Create tanks, spawns, HUD, other things that don't require XML support
		/// </summary>
		/// <param name="scene"></param>
		public StageCreator(ScenePuzzle scene)
		{
			this.scene = scene;

			// create our list types
			displayTypes = new List<IObjDisplayManager>[5];
			for (int i = 0; i < displayTypes.Length; i++)
			{
				displayTypes[i] = new List<IObjDisplayManager>();
			}
			// create the players
			int lastIndex = scene.Players.ActivePlayers.Count - 1;
			// Centres the fan of tanks on the base angle. With three players lastIndex is 2, so
			// start is the base minus π/16, and the loop places tanks at base − π/16, base and
			// base + π/16.
			float startAngle = (4.7123889803846897f - TankSeparation * lastIndex / 2);
			for (int i = 0; i < scene.Players.ActivePlayers.Count; i++)
			{
				int player = scene.Players.ActivePlayers[i];
				float angle = startAngle + TankSeparation * i;
				// The player record and its physics body get the same angle so they stay in step.
				scene.Players.RefreshPosition(player, angle);
				scene.Stage.PlayerBodies[player].WarpTo(angle);
				// Aims each tank half a turn away from its position angle.
				float rotation = ((angle) - MathHelper.Pi);
				scene.Players.RefreshAiming(player, rotation);
			}

			int numTeams=scene.Players.ActiveTeams.Count;
			teamObjColors = new int[numTeams];
			// When every team is a single player, team i takes the colour of active player i; if
			// any team is shared, all teams use NoTeamColor.
			if (scene.Players.ActiveTeams.Count == scene.Players.ActivePlayers.Count) {
				for (int i = 0; i < scene.Players.ActivePlayers.Count; i++)
					teamObjColors[i] = scene.Players.ActivePlayers[i];
			} else {
				for (int i = 0; i < scene.Players.ActiveTeams.Count; i++)
					teamObjColors[i] = NoTeamColor;
			}

			if(scene.Players.ActivePlayers.Count==1) {
				noTeamObjColor=scene.Players.ActivePlayers[0];
			} else {
				noTeamObjColor=NoTeamColor;
			}
		}

		/// <summary>
		/// Draws from the scene's own random source rather than a separate one.
		/// </summary>
		public int Random(int max)
		{ return scene.Random.Next(max); }

		/// <summary>
		/// Picks a value by active player count: 2, 3 or 4 select p2, p3 or p4, and any other
		/// count, including 1, gives p1.
		/// </summary>
		public T MultiplayerScale<T>(T p1, T p2, T p3, T p4)
		{
			switch (scene.Players.ActivePlayers.Count)
			{
				case 2: return p2;
				case 3: return p3;
				case 4: return p4;
				default: return p1;
			}
		}

		/// <summary>
		/// Adds one condition and its displays. isWin files the displays in bucket 1, otherwise
		/// bucket 2, and each display gets the condition's index in the driver's list at the moment
		/// it was added.
		/// </summary>
		public void CreateCondition(ConditionType type, bool isWin, int limit)
		{
			IDriverCondition condition = null;
			IObjDisplayManager[] displays = null;
			// add and Condition that need creating
			switch (type)
			{
				case ConditionType.Score:
					condition = new ConditionScore(scene, isWin) { Limit = limit };
					// Score and ItemUse make one display per active team, coloured from
					// teamObjColors; the other types make one shared display.
					displays = new IObjDisplayManager[scene.Players.ActiveTeams.Count];
					for (int i = 0; i < displays.Length; i++)
					{ displays[i] = new ObjDisplayScore(scene, true, scene.Players.ActiveTeams[i], teamObjColors[i]) { Limit = limit }; }
					break;
				case ConditionType.BallCount:
					condition = new ConditionTargetLimit(scene, isWin) { Limit = limit };
					displays = new IObjDisplayManager[] { new ObjDisplayBallCount(scene, true, noTeamObjColor) { Limit = limit } };
					break;
				case ConditionType.Time:
					// limit is read as seconds here: the condition gets a TimeSpan while its
					// display keeps the raw number.
					condition = new ConditionTimer(scene, isWin) { Limit = TimeSpan.FromSeconds(limit) };
					displays = new IObjDisplayManager[] { new ObjDisplayTimer(scene, noTeamObjColor) { FinishTime = limit } };
					break;
				case ConditionType.ItemUse:
					condition = new ConditionItemUseLimit(scene, isWin) { Limit = limit };
					displays = new IObjDisplayManager[scene.Players.ActiveTeams.Count];
					for (int i = 0; i < displays.Length; i++)
					{ displays[i] = new ObjDisplayItemUseLimit(scene, scene.Players.ActiveTeams[i], teamObjColors[i]) { Limit = limit }; }
					break;
				case ConditionType.DestroyAll:
					condition = new ConditionAllDestroyed(scene, isWin);
					displays = new IObjDisplayManager[] { new ObjDisplayTargetsLeft(scene, noTeamObjColor) };
					break;
				case ConditionType.DestroyAny:
					condition = new ConditionAnyDestroyed(scene, isWin);
					displays = new IObjDisplayManager[] { new ObjDisplayDontDestroy(scene, noTeamObjColor) };
					break;
				case ConditionType.CrumbleAll:
					condition = new ConditionAllCrumbled(scene, isWin);
					displays = new IObjDisplayManager[] { new ObjDisplayCrumblesLeft(scene, noTeamObjColor) };
					break;
			}
			// condition
			scene.Driver.Conditions.Add(condition);
			scene.StartupManager.RegisterSplash(condition.StartSplash);
			// displays
			foreach (var display in displays)
			{ AddDisplay(display, isWin ? 1 : 2, scene.Driver.Conditions.Count - 1); }
		}

		/// <summary>
		/// Records which high-score setting the stage uses and adds the displays its type calls for
		/// to bucket 0. Survival and Time share a single play-time display.
		/// </summary>
		public void CreateHighScore(int id)
		{
			scene.Driver.HighScoreID = id;

			// add an objective type that needs creating
			IObjDisplayManager[] displays = null;
			switch (scene.DataManager.HighScoreSettings[id].Type)
			{
				case BefuddledBearsSettings.SettingsHighScoreType.Score:
					displays = new IObjDisplayManager[scene.Players.ActiveTeams.Count];
					for (int i = 0; i < displays.Length; i++)
					{ displays[i] = new ObjDisplayScore(scene, false, scene.Players.ActiveTeams[i], teamObjColors[i]); }
					break;
				case BefuddledBearsSettings.SettingsHighScoreType.ItemUse:
					displays = new IObjDisplayManager[scene.Players.ActiveTeams.Count];
					for (int i = 0; i < displays.Length; i++)
					{ displays[i] = new ObjDisplayItemUseCounter(scene, scene.Players.ActiveTeams[i], teamObjColors[i]); }
					break;
				case BefuddledBearsSettings.SettingsHighScoreType.Survival:
				case BefuddledBearsSettings.SettingsHighScoreType.Time:
					displays = new IObjDisplayManager[] { new ObjDisplayPlayTime(scene, noTeamObjColor) };
					break;
			}
			// The splash index is Conditions.Count, one past the last condition, as with the other
			// displays that belong to no condition.
			foreach (var display in displays)
			{ AddDisplay(display, 0, scene.Driver.Conditions.Count); }
		}

		/// <summary>
		/// Adds one non-win score display per active team, all in bucket 0.
		/// </summary>
		public void CreateScoreCounter()
		{
			for (int i = 0; i < scene.Players.ActiveTeams.Count; i++)
			{
				IObjDisplayManager display = new ObjDisplayScore(scene, false, scene.Players.ActiveTeams[i], teamObjColors[i]);
				AddDisplay(display, 0, scene.Driver.Conditions.Count);
			}
		}

		public void CreateTimeCounter()
		{
			AddDisplay(new ObjDisplayPlayTime(scene, noTeamObjColor), 0, scene.Driver.Conditions.Count);
		}

		/// <summary>
		/// Every display goes into the driver's list, into a bucket for later side placement, and
		/// learns its splash index; type must be 0 to 4.
		/// </summary>
		private void AddDisplay(IObjDisplayManager display, int type, int splash)
		{
			scene.Driver.ObjDisplays.Add(display);
			displayTypes[type].Add(display);
			display.NotifySplashIndex(splash);
		}

		// == Spawning ==
		public void CreateSpawnManager()
		{ scene.Driver.SpawnManager = new SpawnManager(scene); }

		/// <summary>
		/// The spawn setters work on scene.Driver.SpawnManager, so they rely on CreateSpawnManager,
		/// or anything else that set it, having run first.
		/// </summary>
		public void SetSpawnTargets(int red, int yellow, int blue, int wild,
			RangeInt maxDamage, RangeInt startDamage)
		{
			scene.Driver.SpawnManager.SetColorRatio(red, yellow, blue, wild);
			scene.Driver.SpawnManager.MaxDamageRange = maxDamage;
			scene.Driver.SpawnManager.StartDamageRange = startDamage;
		}

		public void SetSpawnCharacteristics(float delayTime, float spawnDistance,bool active)
		{
			scene.Driver.SpawnManager.DelayTime = delayTime;
			scene.Driver.SpawnManager.SpawnDistance = spawnDistance;
			scene.Driver.SpawnManager.Active = active;
		}
		
		/// <summary>
		/// Each SetSpawnType call replaces the manager's controller, so only the last one made
		/// takes effect.
		/// </summary>
		public void SetSpawnTypePeriodic(double period)
		{
			scene.Driver.SpawnManager.SpawnController = new SpawnerConstant() { Period = period };
		}

		public void SetSpawnTypeWindow(double start, double end)
		{
			var spawner = new SpawnerWindow()
			{
				MinPeriod = start,
				MaxPeriod = end,
				Random = scene.Random
			};
			// Called after the initializer, so it sees MinPeriod, MaxPeriod and Random already
			// set.
			spawner.FigureRemaining();
			scene.Driver.SpawnManager.SpawnController = spawner;
		}

		public void SetSpawnTypeIncreasing(double start, double increment, int numIncreases, double period)
		{
			var spawner = new SpawnerIncreasing()
			{
				SpawnPeriodStart = start,
				SpawnPeriodIncrement = increment,
				SpawnPeriodNumIncreases = numIncreases,
				IncreasePeriod = period
			};
			// Started only once all four settings are in place.
			spawner.Start();
			scene.Driver.SpawnManager.SpawnController = spawner;
		}

		public void SetSpawnTypeWaves(double waveSeparation, bool forceOnDestroy, double spawnSeparation,
			int numPerWave, IList<SpawnerWaves.WaveTypes> types)
		{
			var spawner = new SpawnerWaves(scene)
			{
				WaveSeparation = waveSeparation,
				ForceWaveOnDestroyed = forceOnDestroy,
				SpawnSeparation = spawnSeparation,
				SpawnsPerWave = numPerWave
			};
			spawner.Types.AddRange(types);
			// Types are appended before Start is called.
			spawner.Start();
			scene.Driver.SpawnManager.SpawnController = spawner;
		}

		public void SetSpawnTypeMaintain(int count, double spacing)
		{
			var spawner = new SpawnerMaintain(scene)
			{
				MaintainCount = count,
				Spacing = spacing
			};
			scene.Driver.SpawnManager.SpawnController = spawner;
		}

		// == Attractors ==
		BallAttractor singleAttr;

		/// <summary>
		/// Stores the attractor in singleAttr, which CreateAttractorPowerAlternator and
		/// CreateTargetWaves read later. Until this runs that field is null, so it has to come
		/// first.
		/// </summary>
		public void CreateAttractorSingle(Stage.BallColor color, float power)
		{

			singleAttr = new BallAttractor(scene)
			{
				AttractsColor = color,
				WorldPosition = PuzzleStage.WorldCenter,
				Rotation = 0,
				AttractivePower = power,
			};
			scene.ChangeManager.Activate.Add(singleAttr);

		}

		/// <summary>
		/// Varies singleAttr's power over time with the given period and amplitude.
		/// </summary>
		public void CreateAttractorPowerAlternator(double period, float amplitude)
		{
			var altr = new AttractorPowerAlternator(scene);
			altr.Attractor = singleAttr;
			altr.Period = period;
			altr.Amplitude = amplitude;
		}

		/// <summary>
		/// Places three wild attractors evenly around the centre at distance radius: angles offset,
		/// offset + 2π/3 and offset + 4π/3.
		/// </summary>
		public void CreateTripleAttractors(float power, float radius, float offset, double cyclePeriod)
		{
			BallAttractor[] attrs = new BallAttractor[3];
			for (int i = 0; i < attrs.Length; i++)
			{
				attrs[i] = new BallAttractor(scene)
				{
					AttractsColor = Stage.BallColor.Wild,
					AttractivePower = power,
					WorldPosition = (DalvariaMath.RotationVectorAround(i * MathHelper.TwoPi / attrs.Length + offset, radius, PuzzleStage.WorldCenter)),
					Rotation = 0,
				};
				scene.ChangeManager.Activate.Add(attrs[i]);
			}
			// Colour cycling is added only for a positive period; zero or a negative period leaves
			// all three attractors wild.
			if (cyclePeriod > 0)
			{
				var cycler = new AttractorColorCycler(scene, attrs);
				cycler.Period = cyclePeriod;
			}
		}

		// == Messages ==
		public void CreateStartupMessages(int[] messages)
		{
			// Builds a new queue from the given description IDs and marks it to start on the next
			// update, which freezes the stage until the player has gone through them.
			scene.Driver.MessageQueue = new MessageQueue(scene);
			scene.Driver.MessageQueue.SetMessageIDs(messages);
			scene.Driver.MessageQueue.StartNextUpdate();
		}

		public void CreatePeriodicBonus(float multiplier, int timeIn, int timeOut, bool disableSpawns)
		{
			// The message alert is shared: the first bonus that needs one creates it and later
			// bonuses reuse it.
			if (scene.Driver.MessageAlert == null)
				scene.Driver.MessageAlert = new MessageAlert(scene);

			var bonus = new BonusPeriodic(scene, noTeamObjColor)
			{
				ScoreMultiplier = multiplier,
				TimeIn = timeIn,
				TimeOut = timeOut,
				DisableSpawnsDuringBonus = disableSpawns
			};
			// The bonus, resetter, score-grant and healer creators repeat AddDisplay's three steps
			// by hand between Initialize and RefreshDisplay. Bonuses and score grants go in bucket
			// 3, resetters and healers in bucket 4.
			bonus.Initialize();
			scene.Driver.ObjDisplays.Add(bonus);
			displayTypes[3].Add(bonus);
			bonus.NotifySplashIndex(scene.Driver.Conditions.Count);
			bonus.RefreshDisplay();
		}

		public void CreateScoreResetter(int period)
		{
			var reset = new ResettingScore(scene, noTeamObjColor) { Period = period };
			reset.Initialize();
			scene.Driver.ObjDisplays.Add(reset);
			displayTypes[4].Add(reset);
			reset.NotifySplashIndex(scene.Driver.Conditions.Count);
			reset.RefreshDisplay();
		}

		public void CreateColorBonus(float multiplier, int period, bool disableSpawns, bool includeWild)
		{
			if (scene.Driver.MessageAlert == null)
				scene.Driver.MessageAlert = new MessageAlert(scene);

			var bonus = new BonusColor(scene, noTeamObjColor)
			{
				ScoreMultiplier = multiplier,
				Period = period,
				DisableSpawnsDuringBonus = disableSpawns,
				IncludeWild = includeWild
			};
			bonus.CacheSpawnRatio();
			bonus.Initialize();
			scene.Driver.ObjDisplays.Add(bonus);
			displayTypes[3].Add(bonus);
			bonus.NotifySplashIndex(scene.Driver.Conditions.Count);
			bonus.RefreshDisplay();
		}

		public void CreateScoreGrantByHealth(GrantScoreHealth.HealthType type, int period, float scorePer)
		{
			var score = new GrantScoreHealth(scene, noTeamObjColor)
			{
				Health = type,
				Period = period,
				ScorePer = scorePer
			};
			score.Initialize();
			scene.Driver.ObjDisplays.Add(score);
			displayTypes[3].Add(score);
			score.NotifySplashIndex(scene.Driver.Conditions.Count);
			score.RefreshDisplay();
		}

		public void CreateLootGenerator(double period, IList<LootType> types)
		{
			var gen = new LootGenerator(scene) { Period = period };
			gen.Types.AddRange(types);
		}

		// == Resources ==
		public void GiveStartingResource(int resource, float amount)
		{
			// Every active player receives the full amount, not a share of it.
			foreach (int ps in scene.Players.ActivePlayers)
				scene.Players[ps].Resources[resource].Add(amount);
		}
		public void CreateResourceGenerator(int resource, float amount, double period)
		{
			var gen = new GrantResources(scene)
			{
				Resource = resource,
				Amount = amount,
				Period = period
			};
			gen.Start();
		}

		// == Special ==
		public void CreateSpecialBall(SpecialBallsHelper.BallType type, SpecialBallsHelper.ArrangementType arrangement,
			int effectID)
		{ SpecialBallsHelper.Make(scene, type, arrangement, scene.Players.ActivePlayers[0], effectID); }

		// == Loot ==
		public void SetLootDropPercentages(LootType loot, IList<int> weights)
		{
			scene.LootManager.LootValues[loot].SetSpawnPercs(weights);
		}


		public void SetLootLifetime(LootType loot, float lifetime)
		{
			scene.LootManager.LootValues[loot].Lifetime = lifetime;
		}

		// == Lasers == 
		public void CreateLasers(int number, int scoreChange, float velocity)
		{
			// number must lie from 1 to 6 to index laserRotations.
			scene.Stage.Lasers = new Lasers(scene, number)
			{
				Rotation = laserRotations[number - 1],
				HitScore = scoreChange,
				Velocity = velocity
			};
		}

		// == Dodge balls ==
		public void CreateDodgeBalls(int number, int scoreChange, float speed, bool damageOnHit)
		{
			for (int i = 0; i < number; i++)
			{
				// Each ball gets its own random angle. It is placed 7.5 units from the centre at
				// that angle and starts at that angle plus half a turn.
				float start = (float)scene.Random.NextDouble() * MathHelper.TwoPi;
				DodgeBall ball = new DodgeBall(scene)
				{
					StartRotation = start + MathHelper.Pi,
					WorldPosition = DalvariaMath.RotationVectorAround(start, 7.5f, PuzzleStage.WorldCenter),
					AnimRange = new RangeInt(22, 23),
					AnimPeriod = 0.6666f,
					Radius = 0.6f,
					HitPlayerScore = scoreChange,
					Speed = speed,
					HitTargetBE = damageOnHit ? 40 : 41,
				};
				// Preloads the sound of whichever ball effect damageOnHit selected for target
				// hits.
				scene.LoadSFX(scene.DataManager.BallEffectSettings[ball.HitTargetBE].Sound.Name);
				scene.ChangeManager.Activate.Add(ball);
			}
		}

		// == Score Factors ==
		public void SetBonusModificationColor(float bonus, BallColor color)
		{ scene.ItemManager.Scorer.ColorMults[color] = bonus; }

		public void SetBonusModificationItem(float bonus, int itemID)
		{
			SettingsItem item = scene.DataManager.ItemSettings[itemID];
			// The multiplier is keyed by the item's ball effect, so items sharing a ball effect
			// share it.
			scene.ItemManager.Scorer.BallEffectMults[item.BallEffect] = bonus;
		}
		public void SetBonusModificationMethod(float bonus, PointGainMethod method)
		{
			scene.ItemManager.Scorer.MethodMults[method] = bonus;
		}

		public void SetBonusModificationGlobal(float bonus)
		{ scene.ItemManager.Scorer.GlobalMult = bonus; }

		// == Target Health == 
		public void CreateTargetHealthChanger(int period, int damageChange)
		{
			var changer = new TargetHealer(scene, noTeamObjColor)
			{
				Period = period,
				DamageChange = damageChange
			};
			changer.Initialize();
			scene.Driver.ObjDisplays.Add(changer);
			displayTypes[4].Add(changer);
			changer.NotifySplashIndex(scene.Driver.Conditions.Count);
			changer.RefreshDisplay();
		}

		// == Targets Balls ==
		public void SpawnTargetsHex(int rings, bool fillCenter)
		{ HexBallSpawner.SpawnInHex(scene, BallSpawner, PuzzleStage.WorldCenter, rings, fillCenter); }

		/// <summary>
		/// Places num hex clusters whose centres sit evenly round a circle of the given radius,
		/// turned by offset; num 3 gives centres at offset, offset + 2π/3 and offset + 4π/3.
		/// </summary>
		public void SpawnTargetsManyHexes(int rings, bool fillCenters, int num, float radius, float offset)
		{
			for (int i = 0; i < num; i++)
			{
				Vector2 center = DalvariaMath.RotationVectorAround(i * MathHelper.TwoPi / num + offset,
					radius, PuzzleStage.WorldCenter);
				HexBallSpawner.SpawnInHex(scene, BallSpawner, center, rings, fillCenters);
			}
		}

		/// <summary>
		/// Places count balls evenly round a circle, each with a random facing; count 4 puts them
		/// at angles 0, π/2, π and 3π/2, and zero places none.
		/// </summary>
		public void SpawnTargetsRing(float radius, int count)
		{
			for (int i = 0; i < count; i++)
			{
				BallSpawner(DalvariaMath.RotationVectorAround(i * MathHelper.TwoPi / count,
					radius, PuzzleStage.WorldCenter),
					(float)(scene.Random.NextDouble() * MathHelper.TwoPi));
			}
		}

		public void CreateTargetWaves(double[] data)
		{
			// The wave reader gets singleAttr, which is null unless CreateAttractorSingle ran
			// earlier.
			scene.Driver.TargetWaves = new PredefinedTargets(scene,singleAttr);
			scene.Driver.TargetWaves.Read(data);
		}

		// == Auras ==
		public void GiveStartingAura(int auraID)
		{
			foreach (int ps in scene.Players.ActivePlayers)
				scene.Players[ps].Auras.TryAddAura(auraID);
		}

		// == Helpers ==
		private void DisplayPositioner(List<IObjDisplayManager>[] displayTypes)
		{
			// Two packing situations:
			if (displayTypes[0].Count > 0)
			{
				// if there are windows + right object or only one window, put all windows 
				if (displayTypes[2].Count == 0 || displayTypes[0].Count > 1)
				{
					// Bucket 0 takes side 0 and both condition buckets take side 1.
					DisplayPositionerPut(displayTypes[0], 0);
					DisplayPositionerPut(displayTypes[1], 1);
					DisplayPositionerPut(displayTypes[2], 1);
				}
				// put second window on right
				else
				{
					// With exactly one bucket-0 display and some lose displays, the win displays
					// join side 0 and the lose displays keep side 1.
					DisplayPositionerPut(displayTypes[0], 0);
					DisplayPositionerPut(displayTypes[1], 0);
					DisplayPositionerPut(displayTypes[2], 1);
				}
			}
			// if no windows, put objects left and right
			else
			{
				DisplayPositionerPut(displayTypes[1], 0);
				DisplayPositionerPut(displayTypes[2], 1);
			}
			// other types
			DisplayPositionerPut(displayTypes[3], 0);
			// Buckets 3 and 4 always take sides 0 and 1, whatever happened above.
			DisplayPositionerPut(displayTypes[4], 1);
		}

		private void DisplayPositionerPut(List<IObjDisplayManager> list, int side)
		{
			foreach (var display in list)
				display.DisplaySide = side;
		}

		#region BallSpawning
		/// <summary>
		/// Callback for the hex and ring spawners: takes a pooled scoring ball, lets the spawn
		/// manager randomise it and activates it, so a spawn manager must already exist.
		/// </summary>
		private void BallSpawner(Vector2 pos, float rot)
		{
			var spawn = BallScoring.Retrieve(scene);
			spawn.WorldPosition = pos;
			spawn.Rotation = rot;
			scene.Driver.SpawnManager.Randomize(spawn);
			scene.ChangeManager.Activate.Add(spawn);
		}
		#endregion

		/// <summary>
		/// Calls functions that modify data before the scene loads
		/// </summary>
		public void Dispose()
		{
			// useful things to clean up
			scene.Driver.Conditions.Sort(
			   (x, y) =>
			   { return x.Priority - y.Priority; });
			// position the displays
			DisplayPositioner(displayTypes);
			// force reposit, to make sure things are placed right
			scene.HUD.ObjectiveDisplays.Reposition();
		}
	}

	#region SpecialBallsHelper
	/// <summary>
	/// Builds user-made special balls in one of three fixed layouts, owned by a given player.
	/// </summary>
	static class SpecialBallsHelper
	{
		public enum ArrangementType
		{
			Center,
			Hex,
			Corners,
		}

		public enum BallType
		{
			Cookie,
			Hazard,
		}

		/// <summary>
		/// Ball count for each ArrangementType, indexed by its integer value: Center 1, Hex 6,
		/// Corners 4.
		/// </summary>
		static readonly int[] NumForArrangement = new int[]
			{ 1, 6, 4 };

		/// <summary>
		/// Pulsar balls take their pulse period and first sprite frame from one fixed ball-effect
		/// setting but keep the caller's effectID.
		/// </summary>
		static BallUserMade MakeCookie(ScenePuzzle scene, int effectID)
		{
			var ball = BallPulsar.Retrieve(scene);
			var effect = scene.DataManager.BallEffectSettings[31];
			var args = (SettingsBallEffectArgsTransformPulsar)effect.EffectArgs;
			ball.EffectID = effectID;
			ball.PulseInterval = args.PulsePeriod;
			ball.FrameIndexStart = args.SpritesheetFrame;
			ball.FromSlot = -1;
			return ball;
		}

		static BallUserMade MakeHazard(ScenePuzzle scene, int effectID)
		{
			var ball = BallSpikey.Retrieve(scene);
			var effect = scene.DataManager.BallEffectSettings[35];
			var args = (SettingsBallEffectArgsTransformSpikey)effect.EffectArgs;
			ball.EffectID = effectID;
			ball.MaxHits = -1;
			ball.FrameIndexStart = args.SpritesheetFrame;
			ball.FromSlot = -1;
			return ball;
		}

		public static BallUserMade[] Make(ScenePuzzle scene, BallType type, 
			ArrangementType arrangement, int pindex, int effectID)
		{
			BallUserMade[] balls = new BallUserMade[NumForArrangement[(int)arrangement]];
			for (int i = 0; i < balls.Length; i++)
			{
				balls[i] = (type == BallType.Cookie ? MakeCookie(scene, effectID) : MakeHazard(scene, effectID));
				// Every ball is non-expiring, wild and owned by pindex. Each is activated before
				// the arrangement below sets its position.
				balls[i].Expiring = false;
				balls[i].PlayerIndex = pindex;
				balls[i].Color = Stage.BallColor.Wild;
				scene.ChangeManager.Activate.Add(balls[i]);
			}

			switch (arrangement)
			{
				case ArrangementType.Center:
					balls[0].WorldPosition = (PuzzleStage.WorldCenter);
					balls[0].Rotation = 0;
					break;
				case ArrangementType.Hex:
					int index = 0;
					// The hex spawner's callback fills balls in call order, so one ring must
					// produce no more than the six balls allocated.
					HexBallSpawner.SpawnInHex(scene, (pos, rot) =>
						{
							balls[index].WorldPosition = pos;
							balls[index].Rotation = rot;
							index++;
						}, PuzzleStage.WorldCenter, 1);
					break;
				case ArrangementType.Corners:
					for (int i = 0; i < 4; i++)
					{
						// i % 2 picks the column and integer i / 2 picks the row, giving offsets
						// of ±0.5 scaled by 11: i = 3 gives (0.5, 0.5) × 11 = (5.5, 5.5) from the
						// centre.
						balls[i].WorldPosition = (new Vector2(i % 2 - 0.5f, i / 2 - 0.5f) *
							11f + PuzzleStage.WorldCenter);
						balls[i].Rotation = 0;
					}
					break;
			}

			return balls;
		}
	}
	#endregion

	/// <summary>
	/// Shows a list of parsed descriptions one after another in the HUD description window,
	/// advancing on each input and raising OnQueueComplete after the last.
	/// </summary>
	internal class MessageQueue : IUpdateEachFrame
	{
		public event MessageQueueComplete OnQueueComplete;

		/// <summary>
		/// Largest sizes the window to fit the biggest message and Shown to fit the current one;
		/// any other value keeps the window's current size on that axis.
		/// </summary>
		public MessageQueueResizing ResizeX = MessageQueueResizing.Largest;
		public MessageQueueResizing ResizeY = MessageQueueResizing.Shown;
		/// <summary>
		/// When set, the stage stays frozen and input disabled from StartNextUpdate until the last
		/// message is dismissed.
		/// </summary>
		public bool FreezeInput = true;

		private ScenePuzzle scene;

		/// <summary>
		/// Parse handles from the description window, one per message, in display order.
		/// </summary>
		private int[] queue;
		private int nowIndex;
		private bool waitingToStart = false, active = false;

		private Vector2 maxDim = Vector2.Zero;

		/// <summary>
		/// Set by outside code when the player dismisses a message; Update consumes it at most once
		/// per frame, and only while the queue is active.
		/// </summary>
		internal bool InputTriggered;

		public MessageQueue(ScenePuzzle scene)
		{
			this.scene = scene;
			// Registers itself for per-frame updates as soon as it is constructed.
			scene.Driver.Updatable.Add(this);
		}

		public void SetMessageIDs(IList<int> ids)
		{
			queue = new int[ids.Count];
			for (int i = 0; i < ids.Count; i++)
				queue[i] = scene.HUD.DescWindow.Parse(scene.DataManager.FancyDescriptions[ids[i]]);
			nowIndex = 0;
		}

		/// <summary>
		/// Freezes straight away but defers Start to the next Update call.
		/// </summary>
		public void StartNextUpdate()
		{
			if (FreezeInput)
			{
				scene.Stage.Frozen = true;
				scene.InputEnabled = false;
			}
			waitingToStart = true;
		}

		public void Update(GameTime gameTime)
		{
			if (waitingToStart)
			{
				Start();
				waitingToStart = false;
			}

			if (active && InputTriggered)
			{
				InputTriggered = false;
				HandleMessageInput();
			}
		}

		public void Start()
		{
			maxDim = Vector2.Zero;
			// Measures every message up front so Largest mode can use the widest and tallest of
			// them.
			for (int i = 0; i < queue.Length; i++)
			{
				var dim = scene.HUD.DescWindow.WindowFitDimensions(queue[i]);
				if (dim.X > maxDim.X)
					maxDim.X = dim.X;
				if (dim.Y > maxDim.Y)
					maxDim.Y = dim.Y;
			}
			Show();
			scene.HUD.DescWindow.Visible = true;
			scene.InteractiveMessage = true;
			if (FreezeInput)
			{
				scene.Stage.Frozen = true;
				scene.InputEnabled = false;
			}
			active = true;
		}

		private void HandleMessageInput()
		{
			nowIndex++;
			// Advancing past the last message ends the queue: the window is hidden, the
			// interactive flag is cleared and the completion event is raised, then input is
			// restored.
			if (nowIndex < queue.Length)
			{
				Show();
			}
			else
			{
				scene.HUD.DescWindow.Visible = false;
				scene.InteractiveMessage = false;
				if (OnQueueComplete != null)
					OnQueueComplete();
				if (FreezeInput)
				{
					scene.Stage.Frozen = false;
					scene.InputEnabled = true;
				}
				active = false;
			}
		}

		private void Show()
		{
			// Starts from the window's current size, so an axis whose mode matches neither case
			// keeps it.
			Vector2 dim = scene.HUD.DescWindow.Dimensions;
			// figure dimensions if we need it
			switch (ResizeX)
			{
				case MessageQueueResizing.Largest: dim.X = maxDim.X; break;
				case MessageQueueResizing.Shown:
					dim.X = scene.HUD.DescWindow.WindowFitDimensions(queue[nowIndex]).X;
					break;
			}
			switch (ResizeY)
			{
				case MessageQueueResizing.Largest: dim.Y = maxDim.Y; break;
				case MessageQueueResizing.Shown:
					dim.Y = scene.HUD.DescWindow.WindowFitDimensions(queue[nowIndex]).Y;
					break;
			}

			// figure center and top left
			var center = scene.ScreenDimensions.SpriteScreenDimensions / 2f;
			// Centres the window: on an 800×600 sprite screen with a 400×200 window, center is
			// (400, 300) and topLeft is (200, 200).
			var topLeft = new Vector2(center.X - dim.X / 2, center.Y - dim.Y / 2);
			// maybe resize, but go somewhere else to keep this one simple
			scene.HUD.DescWindow.Place(topLeft, dim);
			scene.HUD.DescWindow.SetParse(queue[nowIndex]);
		}
	}
}
