namespace BefuddledBears.Options {
  using Common;
  using Dalvaria.Cursor;
  using Dalvaria.Sprites;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using SpriteSheetRuntime;
  using System;
  
  //C* The options selection screen sprites. Has placeholders for player icons.
  internal class SpritesetOptions : DrawGroupBase {
    /// <summary>
    /// Slider index order follows this array: 0 is music and 1 is SFX. The slider methods below
    /// take these indices.
    /// </summary>
    private static readonly string[] SliderTitles = new string[] { "Music Volume:", "SFX Volume:" };
    private static readonly Vector2 SliderDimensions = new Vector2(512f, 52f);
    
    private const float TopInset = 128;
    private const float ExitInset = 64;
    private const float Spacing = 16;
    
    //- Just so that we can make sure this is always the right size.
    private SpriteOptionButton[] playerButtons;
    
    private SpriteOptionButton dataButton;
    private SpriteOptionButton creditsButton;
    private ComponentString compPData;
    private ComponentString compGData;
    private ComponentString compCredits;
    private ComponentString compNoneSignedIn;
    
    private SpritesetOptionsSlider[] sliders;
    
    private SpriteOptionExit exit;
    
    private bool[] playerVisible;
    private int numPlayersVisible;
    
    //- This is awkward, but works. Oh well. Boo hoo!
    private bool cursorInter;
    /// <summary>
    /// Setting this pushes the value to every handle right away, because button activity also
    /// depends on player visibility.
    /// </summary>
    public bool CursorInteractive {
      get { return cursorInter; }
      set {
        cursorInter = value;
        RefreshCursorInteractive();
      }//set
    }//CursorInteractive
    
    //D* Ctor.
    //A* The draw order and the sprite manager and the desired number of PlayerItemButtons and the CursorManager and initial cursor order.
    public SpritesetOptions(int order, GameComponentSprites gcs, int corder, CursorManager cman, int numPlayers) : base(order, gcs) {
      // Reposition reads playerButtons[0], so numPlayers must be at least 1.
      playerButtons = new SpriteOptionButton[numPlayers];
      playerVisible = new bool[numPlayers];
      for (int i = 0; i < playerButtons.Length; ++i) {
        // Player button i uses icon slot i, which covers frames 2i and 2i+1, and cursor unique id
        // i.
        playerButtons[i] = new SpriteOptionButton(corder, cman, OptionButtonType.PlayerData, i, i);
        playerVisible[i] = false;
      }//for i
      numPlayersVisible = 0;
      // Icon slots 4 and 5 come after the player slots, so a player index of 4 or more would share
      // frames with these buttons. A cursor value of -1 keeps them apart from the player ids.
      dataButton = new SpriteOptionButton(corder, cman, OptionButtonType.GlobalData, 4, -1);
      creditsButton = new SpriteOptionButton(corder, cman, OptionButtonType.Credits, 5, -1);
      sliders = new SpritesetOptionsSlider[SliderTitles.Length];
      // One Random shared by all sliders, so they draw from a single sequence instead of from
      // separate instances that could start with the same time-based seed.
      Random rand = new Random();
      for (int i = 0; i < sliders.Length; ++i)
        sliders[i] = new SpritesetOptionsSlider(corder, cman, SliderTitles[i], rand);
      exit = new SpriteOptionExit(corder, cman);
      compPData = new ComponentString() { Color = Color.Black, String = "Reset player data:" };
      compGData = new ComponentString() { Color = Color.Black, String = "Reset high scores and options:" };
      compCredits = new ComponentString() { Color = Color.Black, String = "View credits:" };
      compNoneSignedIn = new ComponentString() { Color = Color.Black, String = "No one signed in!" };
    }//ctor
    
    //D* Load content.
    //A* The scene to load from.
    public void LoadContent(SceneBBBase scene) {
      SpriteSheet btnIcons = scene.Load<SpriteSheet>("Sheets\\Selection\\OptionButtons");
      Texture2D btnFrame = scene.Load<Texture2D>("Textures\\Selection\\optionsframe");
      SpriteSheet sliderSheet = scene.Load<SpriteSheet>("Sheets\\Selection\\StageSlider");
      SpriteSheet arrowSheet = scene.Load<SpriteSheet>("Sheets\\Selection\\ScoreArrows");
      SpriteFont font = scene.Load<SpriteFont>("Fonts\\Komika Display N", true);

      for (int i = 0; i < playerButtons.Length; ++i) {
        playerButtons[i].CompIcon.Sheet = btnIcons;
        playerButtons[i].CompFrame.Texture = btnFrame;
      }//for i
      dataButton.CompIcon.Sheet = btnIcons;
      dataButton.CompFrame.Texture = btnFrame;
      creditsButton.CompIcon.Sheet = btnIcons;
      creditsButton.CompFrame.Texture = btnFrame;
      for (int i = 0; i < sliders.Length; ++i) {
        sliders[i].Slider.Sheet = sliderSheet;
        sliders[i].CompText.Font = font;
        sliders[i].Slider.Dimensions = SliderDimensions;
      }//for i
      exit.CompArrow.Sheet = arrowSheet;
      compPData.Font = font;
      compGData.Font = font;
      compCredits.Font = font;
      compNoneSignedIn.Font = font;
    }//LoadContent
    
    //D* Position stuff.
    //A* The current screen dimensions.
    public void Reposition(ScreenDimensions screen) {
      
      ResizableRect bounds43i = screen.ImageableRect4_3;
      
      //- Exit button.
      PositionableHelper.Anchor(exit.CompArrow, PositionablePoint.BottomMiddle, bounds43i, PositionablePoint.TopMiddle, new Vector2(0, ExitInset));
      Vector2 ssd = screen.SpriteScreenDimensions;
      // The exit handle's cover spans the whole sprite screen, not just the 4:3 area.
      Rectangle sscover = new Rectangle(0, 0, (int)ssd.X, (int)ssd.Y);
      exit.Chandle.Cover = sscover;
      exit.Chandle.MakeBoundary(bounds43i.Position + new Vector2(ExitInset, ExitInset));
      
      //- Sliders.
      for (int i = 0; i < sliders.Length; ++i) {
        // Slider i's top edge sits at TopInset + 68 * i (128, then 196), and its caption is
        // centred on that top edge.
        PositionableHelper.Anchor(sliders[i].Slider, PositionablePoint.TopMiddle, bounds43i, PositionablePoint.TopMiddle, new Vector2(0, TopInset + (SliderDimensions.Y + Spacing) * i));
        PositionableHelper.Anchor(sliders[i].CompText, PositionablePoint.Middle, sliders[i].Slider, PositionablePoint.TopMiddle);
      }//for i
      // With two sliders, the next section starts at 128 + 68 * 2 = 264.
      float nextY = TopInset + (SliderDimensions.Y + Spacing) * sliders.Length;
      
      //- Player buttons. (Player data likely in a given slot. Or maybe not.)
      PositionableHelper.Anchor(compPData, PositionablePoint.Middle, bounds43i, PositionablePoint.TopMiddle, new Vector2(0, nextY));
      nextY += compPData.Dimensions.Y;
      // Every player frame is assumed to match the first one's width. Each step is that width plus
      // Spacing.
      float sizeButton = playerButtons[0].CompFrame.Dimensions.X + Spacing;
      // Centres the row: its total width is n * step - Spacing. For example 4 frames of width 100
      // give step 116, total 448, and startX -224.
      float startX = -(sizeButton * playerButtons.Length - Spacing) / 2;
      for (int i = 0; i < playerButtons.Length; ++i) {
        PositionableHelper.Anchor(playerButtons[i].CompFrame, PositionablePoint.TopLeft, bounds43i, PositionablePoint.TopMiddle, new Vector2(startX + sizeButton * i, nextY));
        playerButtons[i].SnapToFrame();
      }//for i
      // The "none signed in" text sits at the vertical middle of the button row, where the buttons
      // would be.
      PositionableHelper.Anchor(compNoneSignedIn, PositionablePoint.Middle, bounds43i, PositionablePoint.TopMiddle, new Vector2(0, nextY + playerButtons[0].CompFrame.Dimensions.Y / 2));
      nextY += playerButtons[0].CompFrame.Dimensions.Y + Spacing;
      
      //- Data reset buttons.
      PositionStringAndButton(compGData, dataButton, bounds43i, nextY, Spacing);
      nextY += dataButton.CompFrame.Dimensions.Y + Spacing;
      PositionStringAndButton(compCredits, creditsButton, bounds43i, nextY, Spacing);
    }//Reposition
    
    private void PositionStringAndButton(ComponentString compS, SpriteOptionButton btn, ResizableRect bounds43i, float y, float spacing) {
      // Centres the label and the button together as one row, with spacing between them.
      float startX = -(compS.Dimensions.X + btn.CompFrame.Dimensions.X + spacing) / 2;
      // The label's vertical centre lines up with the middle of the button frame.
      PositionableHelper.Anchor(compS, PositionablePoint.CenterLeft, bounds43i, PositionablePoint.TopMiddle, new Vector2(startX, btn.CompFrame.Dimensions.Y / 2 + y));
      PositionableHelper.Anchor(btn.CompFrame, PositionablePoint.TopLeft, bounds43i, PositionablePoint.TopMiddle, new Vector2(startX + compS.Dimensions.X + spacing, y));
      btn.SnapToFrame();
    }//PositionStringAndButton
    
    //D* Sets one of the PlayerItemButtons to be visible and cursor-selectable or not.
    //A* The player index. Is visible, or is not.
    public void SetPlayerButtonActive(int pindex, bool active) {
      // The counter only changes when the state really flips, so repeated calls with the same
      // value cannot push numPlayersVisible out of step.
      if (active != playerVisible[pindex]) {
        if (active)
          numPlayersVisible++;
        else
          numPlayersVisible--;
        playerVisible[pindex] = active;
        RefreshCursorInteractive();
      }//if
    }//SetPlayerButtonActive
    
    private void RefreshCursorInteractive() {
      for (int i = 0; i < sliders.Length; ++i)
        sliders[i].Slider.CursorInteractive = cursorInter;
      for (int i = 0; i < playerButtons.Length; ++i)
        playerButtons[i].Chandle.Active = playerVisible[i] && cursorInter;
      exit.Chandle.Active = cursorInter;
      dataButton.Chandle.Active = cursorInter;
      creditsButton.Chandle.Active = cursorInter;
    }//RefreshCursorInteractive
    
    //D* Draws all contained objects, assuming in a SpriteBatch already.
    public override void Draw() {
      // Icons are drawn before their frames, and hidden players draw neither.
      for (int i = 0; i < sliders.Length; ++i)
        sliders[i].Slider.Draw(SpriteManager);
      for (int i = 0; i < playerButtons.Length; ++i)
        if (playerVisible[i])
          SpriteManager.DrawComponent(playerButtons[i].CompIcon);
      SpriteManager.DrawComponent(dataButton.CompIcon);
      SpriteManager.DrawComponent(creditsButton.CompIcon);
      for (int i = 0; i < playerButtons.Length; ++i)
        if (playerVisible[i])
          SpriteManager.DrawComponent(playerButtons[i].CompFrame);
      SpriteManager.DrawComponent(dataButton.CompFrame);
      SpriteManager.DrawComponent(creditsButton.CompFrame);
      SpriteManager.DrawComponent(exit.CompArrow);
      for (int i = 0; i < sliders.Length; ++i)
        SpriteManager.DrawComponent(sliders[i].CompText);
      SpriteManager.DrawComponent(compPData);
      SpriteManager.DrawComponent(compGData);
      SpriteManager.DrawComponent(compCredits);
      // Placeholder shown only when no player button is visible.
      if (numPlayersVisible == 0)
        SpriteManager.DrawComponent(compNoneSignedIn);
    }//Draw
    
    //D* Tells you which index sprite a given slider is, or -1.
    //A* The slider.
    internal int FigureSlider(CHandleSpriteSlider chss) {
      for (int i = 0; i < sliders.Length; ++i) {
        if (sliders[i].Slider == chss.Slider)
          return i;
      }//for i
      return -1;
    }//FigureSlider
    
    //D* Tells a SpriteSlider to nudge left. Updates the text too.
    //A* The slider index (not a CSS object index.) (Assume 0 if only one slider exists.)
    internal bool SliderNudgeLeft(int slider) {
      // The caption is refreshed even when the nudge reports false.
      bool result = sliders[slider].Slider.NudgeChosenLeft();
      sliders[slider].RefreshString();
      return result;
    }//SliderNudgeLeft
    
    //D* Tells a SpriteSlider to nudge right. Updates the text too.
    //A* The slider index (not a CSS object index.)
    internal bool SliderNudgeRight(int slider) {
      bool result = sliders[slider].Slider.NudgeChosenRight();
      sliders[slider].RefreshString();
      return result;
    }//SliderNudgeRight
    
    //D* Tells a SpriteSlider to to try to go to where the cursor is. Updates the text too.
    //A* The slider index (not a CSS object index.) and the cursor position.
    internal bool SliderSeekCursor(int slider, Vector2 cursor) {
      bool result = sliders[slider].Slider.SeekCursorChosen(cursor.X);
      sliders[slider].RefreshString();
      return result;
    }//SliderSeekCursor
    
    //D* Gets the current chosen slot of one of the sliders.
    //A* The slider index (not a CSS object index.)
    internal int GetSliderChosen(int slider) {
      return sliders[slider].Slider.ChosenSlot;
    }//GetSliderChosen
    
    //D* Sets the current chosen slot of one of the sliders.
    //A* The slider index (not a CSS object index.) to set. The value.
    internal void SetSliderChosen(int slider, int value) {
      // RefreshString indexes the 21 captions by ChosenSlot, so the resulting slot must be in
      // 0..20.
      sliders[slider].Slider.ForceChosenSlot(value);
      sliders[slider].RefreshString();
    }//SetSliderChosen
  }//SpritesetOptions
  
  //C* Exit button sprite.
  internal class SpriteOptionExit {
    public ComponentHighlight CompArrow;
    public CHandleOptionExit Chandle;
    //D* Ctor.
    public SpriteOptionExit(int corder, CursorManager cman) {
      //- ctor the components
      CompArrow = new ComponentHighlight() { NormalIndex = 4, HighlitIndex = 5 };
      // Starts inactive. CursorInteractive switches it on.
      Chandle = new CHandleOptionExit(cman) {
        CursorOrder = corder,
        Active = false,
        Highlightable = CompArrow,
        Direction = CursorBoundaryDirection.Top
      };//corder
    }//ctor
  }//SpriteOptionExit
  
  //C* The cursor handle for the exit data.
  internal class CHandleOptionExit : CursorBoundary {
    //D* Ctor, composition based.
    public CHandleOptionExit(CursorManager cman) : base(cman) {
    }//ctor
  }//CHandleOptionExit
  
  //C* Player button sprite.
  internal class SpriteOptionButton {
    public ComponentHighlight CompIcon;
    public ComponentTexture CompFrame;
    public CHandleOptionButton Chandle;
    //D* Ctor.
    public SpriteOptionButton(int corder, CursorManager cman, OptionButtonType type, int index, int cursor) {
      //- ctor the components.
      CompFrame = new ComponentTexture();
      // Icon slot index covers frames 2 * index (normal) and 2 * index + 1 (highlighted).
      CompIcon = new ComponentHighlight() { NormalIndex = index * 2, HighlitIndex = index * 2 + 1 };
      // The cursor argument doubles as the handle's Index and its CursorUnique id.
      Chandle = new CHandleOptionButton(cman) { CursorOrder = corder, Active = false, Type = type, Index = cursor, CursorUnique = cursor, Highlightable = CompIcon };
    }//ctor
    
    //D* Handles the matter of anchoring the icon to the frame and snapping the handle to the icon.
    internal void SnapToFrame() {
      PositionableHelper.Anchor(CompIcon, PositionablePoint.Middle, CompFrame, PositionablePoint.Middle);
      Chandle.WrapToPositionable(CompIcon);
    }//SnapToFrame
  }//SpriteOptionButton
  
  //C* The cursor handle for player and reset data.
  internal class CHandleOptionButton : CursorHandle {
    public OptionButtonType Type;
    public int Index;
    //D* Ctor.
    public CHandleOptionButton(CursorManager cman) : base(cman) {
    }//ctor
  }//CHandleOptionButton
  
  //C* Pairing up a text and a slider.
  internal class SpritesetOptionsSlider {
    public ComponentString CompText;
    public SpriteSlider Slider;
    
    //- Optimize time to create by just creating all the strings beforehand.
    //   Why not? No one else uses them, really.
    private string[] Strings;
    
    //D* Ctor.
    //A* The initial draw order, a cursor manager, a title for the slider, and a Random to create the slots.
    public SpritesetOptionsSlider(int corder, CursorManager cman, string title, Random rand) {
      CompText = new ComponentString() {
        Color = Color.Black
      };
      // 21 slots map to 0% to 100% in 5% steps. Slot j shows j * 5, so slot 20 shows 100%.
      Slider = new SpriteSlider(21, corder, cman) {
        CursorInteractive = false
      };//Slider
      Slider.FigureSlots(21, rand);
      
      // Captions are built once here, so changing the slider does no string work. The array length
      // must match the slot count.
      Strings = new string[21];
      for (int j = 0; j < Strings.Length; ++j)
        Strings[j] = title + " " + (j * 5) + "%";
    }//ctor
    //D* Refreshes the text to the value of the slot.
    public void RefreshString() {
      // Re-snapped because the caption width changes with the percentage.
      CompText.String = Strings[Slider.ChosenSlot];
      PositionableHelper.SnapOrigin(CompText, PositionablePoint.TopMiddle);
    }//RefreshString
  }//SpritesetOptionsSlider
}//namespace
