/*
 * Builds and refreshes one player's corner of the puzzle HUD: background, bear portrait, three
 * resource counters with icons, four item icons with cooldown spirals and overlays, four aura
 * icons and a team icon. The constructor creates the components and reads the player's team.
 * LoadContent then assigns sheets, textures and the per-player layout, and must run before
 * Reposition, which reads that layout to anchor everything to a corner of the HUD bounds. Each
 * frame, Update compares the player's state with a cached snapshot and only touches components
 * whose value changed. It also keeps the HUD's count of active spirals in step and times out
 * temporary bear emotes.
 */
using Dalvaria.Sprites;
using Dalvaria.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using BefuddledBears.Puzzle.Players;
using BefuddledBearsSettings;
using Dalvaria;

namespace BefuddledBears.Puzzle.HUD
{
	class SpritesetCorner
	{
		/// <summary>
		/// Each value is used directly as the frame index on the bear sheet.
		/// </summary>
		public enum BearEmote : int
		{
			Normal = 0,
			Happy = 1,
			Sad = 2,
			Excited = 3,
			Surprised = 4
		}

		/// <summary>
		/// Holds the last values pushed into the components. The -1 start values make the first
		/// Update write any non-negative amount or aura ID, whereas cooldowns start at 0, so an
		/// initial zero cooldown is never written.
		/// </summary>
		private struct PlayerSnapshot
		{
			public int[] Powers;
			public float[] ItemCooldowns;
			public int[] AuraIDs;
			public float[] AuraCooldowns;
			public int ActiveItem;

			public PlayerSnapshot(int pindex)
			{
				Powers = new int[] { -1, -1, -1 };
				ItemCooldowns = new float[4];
				AuraIDs = new int[] { -1, -1, -1, -1 };
				AuraCooldowns = new float[4];
				ActiveItem = 0;
			}
		}

		private const string graphicsRoot = "Textures\\HUD\\";
		private const string spriteSheetRoot = "Sheets\\HUD\\";
		private const string iconSheetRoot = "Sheets\\Icons\\";
		private const string bearSheetRoot = "Sheets\\HUD\\Bears\\";

		private static int[] PlayerQuadrants = new int[] { 1, 4, 1, 3};
		/// <summary>
		/// Position j here matches resource index j in Update, so this order must follow the
		/// player's resource order.
		/// </summary>
		private static string[] ResourceIconFrames = new string[] {"munitions", "power", "chroma"};
		/// <summary>
		/// Indexed by the player's TeamID, so only IDs 0 to 3 have a frame.
		/// </summary>
		public static string[] TeamIconFrames = new string[] { "team1", "team2", "team3", "team4" };

		private ScenePuzzle scene;
		private int pindex;

		private PlayerSnapshot snapshot;
		private UIHudPositions positions;

		public ComponentSheetManual Background;
		public ComponentNTSB[] ResourceStrings;
		public SpriteIconCooldown[] ItemIcons;
		public ComponentTexture[] ItemNoUseComps;
		public ComponentTexture[] ItemActiveComps;
		public ComponentSheetManual[] ResourceIcons;
		public ComponentSheetManual TeamIcon;
		public SpriteIconCooldown[] AuraIcons;
		public ComponentSheetManual CompBear;

		/// <summary>
		/// VisibleActive holds the slot of the active item; VisibleNoUse holds one flag per item
		/// slot saying whether its no-use overlay is shown.
		/// </summary>
		public int VisibleActive;
		public bool[] VisibleNoUse;

		/// <summary>
		/// Seconds left before a non-normal emote reverts to Normal; 0 means no countdown is
		/// running.
		/// </summary>
		private double emoteRemaining;

		//############ CONSTRUCTION/DISPOSAL ############

		public SpritesetCorner(int pindex, ScenePuzzle scene)
		{
			this.scene = scene;
			this.pindex = pindex;

			snapshot = new PlayerSnapshot(pindex);

			this.Background = new ComponentSheetManual() { FrameIndex = pindex };
			this.ResourceStrings = new ComponentNTSB[3];
			this.ResourceIcons = new ComponentSheetManual[ResourceStrings.Length];
			for (int j = 0; j < ResourceStrings.Length; ++j)
			{
				this.ResourceStrings[j] = new ComponentNTSB(2);
				this.ResourceIcons[j] = new ComponentSheetManual() { FrameName = ResourceIconFrames[j] };
			}
			this.ItemIcons = new SpriteIconCooldown[4];
			this.ItemNoUseComps = new ComponentTexture[4];
			this.ItemActiveComps = new ComponentTexture[4];
			this.VisibleNoUse = new bool[4];
			for (int i = 0; i < ItemIcons.Length; ++i)
			{
				ItemIcons[i] = new SpriteIconCooldown() { Visible = true };
				ItemNoUseComps[i] = new ComponentTexture();
				ItemActiveComps[i] = new ComponentTexture();
				VisibleNoUse[i] = false;
			}

			this.AuraIcons = new SpriteIconCooldown[4];
			for (int i = 0; i < this.AuraIcons.Length; i++)
			{
				AuraIcons[i] = new SpriteIconCooldown();
			}

			this.CompBear = new ComponentSheetManual() { FrameIndex = 0 };
			// The team is read once, at construction, so a later team change does not alter this
			// icon.
			this.TeamIcon = new ComponentSheetManual() { FrameName = TeamIconFrames [scene.Players [pindex].TeamID] };
		}

		public void LoadContent()
		{
			SpriteFont font = scene.Load<SpriteFont>(@"Fonts\Komika Display N", true);
			SpriteSheet iconSheet = scene.Load<SpriteSheet>(iconSheetRoot + "Misc", true);
			Texture2D spiralTex = scene.Load<Texture2D>(graphicsRoot + "clock", true);
			Texture2D activeTex = scene.Load<Texture2D>(graphicsRoot + "activeitem", true);
			Texture2D noUseTex = scene.Load<Texture2D>(graphicsRoot + "nouse", true);

			Background.Sheet = scene.Load<SpriteSheet>(spriteSheetRoot + "HUDBack");
			// The bear sheet is chosen by the IconFrame of the character settings for this
			// player's BearID.
			CompBear.Sheet = scene.Load<SpriteSheet>(bearSheetRoot +
				scene.DataManager.CharacterSettings[scene.Players[pindex].BearID].IconFrame);

			for (int i = 0; i < ResourceStrings.Length; ++i)
			{
				ResourceStrings[i].Font = font;
				ResourceStrings[i].Color = Color.Black;
				ResourceIcons[i].Sheet = iconSheet;
			}
			for (int i = 0; i < ItemIcons.Length; ++i)
			{
				ItemIcons[i].CompIcon.Sheet = iconSheet;
				// Item icon frames are set once here from the player's ItemIDs, so item changes
				// after loading are not reflected.
				ItemIcons[i].CompIcon.FrameName = scene.DataManager.ItemSettings [scene.Players [pindex].ItemIDs [i]].IconFrame;
				ItemIcons[i].CompSpiral.Texture = spiralTex;
				ItemNoUseComps[i].Texture = noUseTex;
				ItemActiveComps[i].Texture = activeTex;
			}
			for (int i = 0; i < AuraIcons.Length; ++i)
			{
				AuraIcons[i].CompIcon.Sheet = iconSheet;
				AuraIcons[i].CompSpiral.Texture = spiralTex;
			}
			TeamIcon.Sheet = iconSheet;

			// The HudConstants array needs an entry for every player index. SetEmote runs last,
			// after CompBear.Sheet is assigned, and also resets emoteRemaining to 0.
			positions = scene.Load<UIHudPositions[]>("Data\\HudConstants", true)[pindex];
			SetEmote(BearEmote.Normal);
		}

		//############ POSITIONING/DIMENSIONS ############

		public void Reposition(ResizableRect hudBounds)
		{
			// Quadrant decoding: an even number means left and a number above 2 means bottom. So 1
			// is top right, 2 top left, 3 bottom right and 4 bottom left. Every offset below is
			// measured from the resulting corner point p of hudBounds.
			int quadrantID = positions.Quadrant;
			bool left = (quadrantID % 2 == 0);
			bool bottom = (quadrantID > 2);
			PositionablePoint p = PositionableHelper.MakePoint(!left, !bottom);

			PositionableHelper.Anchor(Background, p, hudBounds, p, positions.BackgroundPos);

			PositionableHelper.Anchor(CompBear, PositionablePoint.Center, hudBounds, p, positions.BearPos);
			for (int i = 0; i < ResourceStrings.Length; ++i)
			{
				// Entry i is placed at the base position plus i steps, e.g. i = 2 sits at
				// ResourceTextPos + 2 * ResourceIncr.
				PositionableHelper.Anchor(ResourceStrings[i], PositionablePoint.Center, hudBounds, p,
					positions.ResourceIncr * i +
					positions.ResourceTextPos);
				PositionableHelper.Anchor(ResourceIcons[i], PositionablePoint.Center, hudBounds, p,
					positions.ResourceIncr * i +
					positions.ResourceIconPos);
			}
			for (int i = 0; i < ItemIcons.Length; ++i)
			{
				PositionableHelper.Anchor(ItemIcons[i].CompIcon, PositionablePoint.Center, hudBounds, p,
					positions.ItemIncr * i +
					positions.ItemPos);

				// The spiral is positioned after the icon is anchored, so it follows the icon's
				// new place.
				ItemIcons[i].PositionCooldown();

				// Both overlays centre on the already-placed icon, so they must come after the
				// icon's anchoring.
				PositionableHelper.Anchor(ItemNoUseComps[i], PositionablePoint.Center, ItemIcons[i].CompIcon, PositionablePoint.Center);
				PositionableHelper.Anchor(ItemActiveComps[i], PositionablePoint.Center, ItemIcons[i].CompIcon, PositionablePoint.Center);
			}
			for (int i = 0; i < AuraIcons.Length; ++i)
			{
				PositionableHelper.Anchor(AuraIcons[i].CompIcon, PositionablePoint.Center, hudBounds, p,
					positions.AuraIncr * i + positions.AuraPos);

				AuraIcons[i].PositionCooldown();
			}
			PositionableHelper.Anchor(TeamIcon, PositionablePoint.Center, hudBounds, p,
				positions.TeamPos);
		}

		private static Vector2 Reflect(Vector2 vector, bool left, bool bottom)
		{
			return PositionableHelper.ReflectVector(vector, !left, !bottom);
		}

		public void SetEmote(BearEmote emote)
		{
			CompBear.FrameIndex = (int)emote;
			PositionableHelper.CenterOrigin(CompBear);
			// Any emote other than Normal lasts 3 seconds, counted down in Update.
			if (emote != BearEmote.Normal)
			{
				emoteRemaining = 3;
			}
			else
			{
				emoteRemaining = 0;
			}
		}


		//############ UPDATE ############

		public void Update(GameTime gameTime)
		{
			PlayerInfo info = scene.Players[pindex];
			for (int i = 0; i < snapshot.Powers.Length; ++i)
			{
				int amt = info.Resources[i].Usable;
				if (amt != snapshot.Powers[i])
				{
					snapshot.Powers[i] = amt;
					// The text is rebuilt only when the amount changes, and the origin is
					// re-centred so the number stays centred as its digit count changes.
					ResourceStrings[i].NTStringBuilder.Clear();
					ResourceStrings[i].NTStringBuilder.AppendNumber(amt);
					PositionableHelper.CenterOrigin(ResourceStrings[i]);
				}
			}
			for (int i = 0; i < snapshot.ItemCooldowns.Length; ++i)
			{
				// The comparison is exact, so any change in the float refreshes the spiral.
				float cooldown = info.ItemCooldowns[i].PercentageLeft;
				if (snapshot.ItemCooldowns[i] != cooldown)
				{
					snapshot.ItemCooldowns[i] = cooldown;
					UpdateCooldown(ItemIcons[i], cooldown);
				}
			}
			for (int i = 0; i < snapshot.AuraIDs.Length; ++i)
			{
				Aura aura = info.Auras[i];
				if (aura != null)
				{
					// A different aura in this slot makes the icon visible and swaps its frame,
					// even if the slot was already showing another aura.
					if (snapshot.AuraIDs[i] != aura.AuraID)
					{
						snapshot.AuraIDs[i] = aura.AuraID;
						AuraIcons[i].Visible = true;
						AuraIcons[i].CompIcon.FrameName = aura.Settings.IconFrame;
					}
					// A persistent aura is reported as 1, a full cooldown, instead of its
					// percentage left.
					float cooldown = aura.Persistent ? 1f : aura.PercentageLeft;
					if (snapshot.AuraCooldowns[i] != cooldown)
					{
						snapshot.AuraCooldowns[i] = cooldown;
						UpdateCooldown(AuraIcons[i], cooldown);
					}
				}
				else
				{
					// An emptied slot is cleared only once. Setting the cooldown to 0 lets
					// UpdateCooldown drop the spiral count if a spiral was showing, and then the
					// icon is hidden.
					if (snapshot.AuraIDs[i] >= 0)
					{
						snapshot.AuraIDs[i] = -1;
						snapshot.AuraCooldowns[i] = 0f;
						UpdateCooldown(AuraIcons[i], 0f);
						AuraIcons[i].Visible = false;
					}
					continue;
				}
			}
			if (snapshot.ActiveItem != info.ActiveItemSlot)
			{
				snapshot.ActiveItem = info.ActiveItemSlot;
				this.VisibleActive = snapshot.ActiveItem;
			}
			for (int i = 0; i < ItemIcons.Length; ++i)
			{
				// The no-use overlay shows only while input is enabled, the scene is in Play and
				// the item manager refuses the item.
				VisibleNoUse[i] = scene.InputEnabled && scene.State == ScenePuzzleState.Play && !scene.ItemManager.CanUseItem(pindex, i, true);
			}
			if (emoteRemaining > 0)
			{
				// Counts down by elapsed game time, so the 3-second emote lasts about 180 frames
				// at 60 frames per second.
				emoteRemaining -= gameTime.ElapsedGameTime.TotalSeconds;
				if (emoteRemaining <= 0)
				{
					SetEmote(BearEmote.Normal);
				}
			}
		}

		/// <summary>
		/// Changes scene.HUD.NumActiveSpirals by one only when HasCooldown flips, e.g. from false
		/// to true adds 1, so repeated updates to an icon that still has a cooldown leave the count
		/// alone.
		/// </summary>
		private void UpdateCooldown(SpriteIconCooldown sicd, float cd)
		{
			bool hadCooldown = sicd.HasCooldown;
			sicd.CooldownPercentageLeft = cd;
			if (hadCooldown != sicd.HasCooldown)
			{
				scene.HUD.NumActiveSpirals += hadCooldown ? -1 : 1;
			}
		}
	}
}
