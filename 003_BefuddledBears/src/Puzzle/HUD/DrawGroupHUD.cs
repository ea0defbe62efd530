using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Utils;
using Dalvaria.Sprites;
using BefuddledBears.Common;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.HUD {
  /// <summary>
  /// Draws every player's corner HUD in layered passes, then the objectives, cooldown spirals,
  /// floating text and the description window.
  /// </summary>
  class DrawGroupHUD : DrawGroupBase, IUpdateEachFrame {

    private ScenePuzzle scene;

    public readonly ObjectiveManager ObjectiveDisplays;

    private SpritesetCorner[] corners;
    private SpritesetFloating[] floatings;

    public readonly WindowDesc DescWindow;

    private Effect spiralEffect;
    private Texture2D spiralMask;

    /// <summary>
    /// Counts the icons whose cooldown spiral is showing. SpritesetCorner.UpdateCooldown keeps it
    /// current, and Draw uses it to decide whether the spiral pass runs.
    /// </summary>
    public int NumActiveSpirals = 0;

    public readonly FloatyTextAnimator FloatyText;

    public bool Visible = true;

    private bool showTeams;

    public DrawGroupHUD(int order, GameComponentSprites gcs, ScenePuzzle scene)
      : base(order, gcs) {

      this.scene = scene;
      // Sized for the maximum player count. A slot stays null until AddHUDForPlayer fills it, so
      // every loop here skips null corners.
      corners = new SpritesetCorner[scene.PlayerManager.MaxPlayers];
      floatings = new SpritesetFloating[corners.Length];
      ObjectiveDisplays = new ObjectiveManager(scene);
      FloatyText = new FloatyTextAnimator(16, scene.Stage.Coordinates);
      
      DescWindow = new WindowDesc();
    }

    public void SetTeamsVisible(bool vis) {
      showTeams = vis;
      ObjectiveDisplays.ShowTeams = vis;
    }

    /// <summary>
    /// Must be called before LoadContent, which only loads slots that are already filled. The
    /// floating entry is set together with the corner, so a non-null corner implies a non-null
    /// floating.
    /// </summary>
    public void AddHUDForPlayer(int pindex) {
      corners[pindex] = new SpritesetCorner(pindex, scene);
      floatings[pindex] = new SpritesetFloating(pindex, scene);
    }

    public void LoadContent() {
      for (int i = 0; i < corners.Length; i++) {
        if (corners[i] != null) {
          corners[i].LoadContent();
          floatings[i].LoadContent();
        }
      }

      spiralEffect = scene.Load<Effect>("Shaders\\pie");
      spiralMask = scene.Load<Texture2D>("Textures\\HUD\\piemask-16");

      FloatyText.SetContent(scene.Load<SpriteFont>("Fonts\\outlined", true), scene.Load<SpriteSheetRuntime.SpriteSheet>("Sheets\\Icons\\Misc", true));

      DescWindow.Background.Skin(scene.Load<SpriteSheetRuntime.SpriteSheet>("Sheets\\WindowSkin\\Comic", true), 2, true, false, false);
      DescWindow.Padding = 8;
      DescWindow.TextDrawer = FancyTextDrawer.CreateStandardDrawer(scene);
    }

    public void Reposition(ResizableRect hudBounds) {
      for (int i = 0; i < corners.Length; i++) {
        if (corners[i] != null) {
          corners[i].Reposition(hudBounds);
        }
      }
      ObjectiveDisplays.Reposition(hudBounds);
    }

    public void SetEmote(int pindex, SpritesetCorner.BearEmote emote) {
      corners[pindex].SetEmote(emote);
    }

    /// <summary>
    /// Each layer is drawn for every player before the next layer starts, so later layers cover
    /// earlier ones across all corners. Changing the loop order changes the stacking.
    /// </summary>
    public override void Draw() {

      if (Visible) {
        int len = corners.Length;

        for (int i = 0; i < len; i++) {
          if (corners[i] != null) {
            SpriteManager.DrawComponent(corners[i].CompBear);
          }
        }
        for (int i = 0; i < len; i++) {
          if (corners[i] != null) {
            SpriteManager.DrawComponent(corners[i].Background);
          }
        }
        for (int i = 0; i < len; i++) {
          if (corners[i] != null) {
            // VisibleActive indexes the four active-item highlights, so it has to stay in 0..3.
            SpriteManager.DrawComponent(corners[i].ItemActiveComps[corners[i].VisibleActive]);
          }
        }
        for (int i = 0; i < len; i++) {
          if (corners[i] != null) {

            // The counts 4 and 3 match the array sizes built in the SpritesetCorner constructor.
            for (int e = 0; e < 4; e++) {
              SpriteManager.DrawComponent(corners[i].ItemIcons[e].CompIcon);
            }
            for (int e = 0; e < 4; e++) {
              if (corners[i].AuraIcons[e].Visible) {
                SpriteManager.DrawComponent(corners[i].AuraIcons[e].CompIcon);
              }
            }
            if (floatings[i].AuraVisible) {
              SpriteManager.DrawComponent(floatings[i].CompImportantAura);
            }

            for (int e = 0; e < 3; e++) {
              SpriteManager.DrawComponent(corners[i].ResourceIcons[e]);
            }
            if (showTeams) {
              SpriteManager.DrawComponent(corners[i].TeamIcon);
            }
          }
        }

        for (int i = 0; i < len; i++) {
          if (corners[i] != null) {
            for (int e = 0; e < 4; e++) {
              if (corners[i].VisibleNoUse[e]) {
                SpriteManager.DrawComponent(corners[i].ItemNoUseComps[e]);
              }
            }
          }
        }

        ObjectiveDisplays.Draw();

        for (int i = 0; i < len; i++) {
          if (corners[i] != null) {
            for (int e = 0; e < 3; e++) {
              SpriteManager.DrawComponent(corners[i].ResourceStrings[e]);
            }
          }
        }

        // Spirals need the pie effect, so the current batch is ended and a new one is begun with
        // that effect. The pass is skipped when no spiral is active, which avoids two batch
        // restarts every frame.
        if (NumActiveSpirals > 0) {
          SpriteManager.SpriteBatchEnd();
          SpriteManager.SpriteBatchBegin(spiralEffect, scene.ScreenDimensions.SpriteTransformMatrix);

          // The mask goes into texture slot 1 for the effect; slot 0 holds each sprite's own
          // texture.
          SpriteManager.GraphicsDevice.Textures[1] = spiralMask;
          for (int i = 0; i < len; i++) {
            if (corners[i] != null) {
              for (int e = 0; e < 4; e++) {
                if (corners[i].ItemIcons[e].HasCooldown) {
                  SpriteManager.DrawComponent(corners[i].ItemIcons[e].CompSpiral);
                }
              }
              for (int e = 0; e < 4; e++) {
                if (corners[i].AuraIcons[e].Visible && corners[i].AuraIcons[e].HasCooldown) {
                  SpriteManager.DrawComponent(corners[i].AuraIcons[e].CompSpiral);
                }
              }
            }
          }
          SpriteManager.SpriteBatchEnd();

          // The default batch is restored with the same transform so the drawing that follows uses
          // no effect.
          SpriteManager.SpriteBatchBegin(null, scene.ScreenDimensions.SpriteTransformMatrix);
        }
      }

      // Floating text and the description window are drawn even when Visible is false.
      FloatyText.Draw(SpriteManager);
      DescWindow.Draw(SpriteManager);
    }

    public void Update(GameTime gameTime) {
      for (int i = 0; i < corners.Length; i++) {
        if (corners[i] != null) {
          corners[i].Update(gameTime);
          floatings[i].Update(gameTime);
        }
      }
      FloatyText.Update(gameTime);
    }
  }
}
