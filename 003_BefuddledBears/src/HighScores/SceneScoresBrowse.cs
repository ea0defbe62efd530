/*
 * Shows the high-score lists one page at a time and lets players scroll left or right through
 * every slot, wrapping at both ends. Four SpritesetScoreList pages are reused as a ring.
 * centerSprite picks the page on screen and centerID the slot it shows, and both move by one on
 * each scroll so the page entering beside the centre can be refilled. Initialize builds draw
 * groups, ranks every slot, then positions and fills the pages. Update turns arrow clicks and left
 * or right input into scrolls or an exit, ignoring input while the camera moves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Dalvaria.Sprites;
using Dalvaria.Savefiles;

namespace BefuddledBears.HighScores
{
    class SceneScoresBrowse : SceneScoresBase, Dalvaria.Savefiles.IPlayerEventWatcher
    {

        #region Constants and Members
        /// <summary>
        /// Gap between neighbouring pages; one page step is this plus the 4:3 imageable width.
        /// </summary>
        private const float ScoreSpacing = 64f;

        private HighScoreReader[] rankers;

        private SpritesetScoreList[] spriteLists;
        private SpritesetBrowseArrows arrows;
        
        private Common.Cursors cursors;
        private Common.DrawGroupBackground bgStrata;
        private DrawGroupStrata staticStrata;
        private Common.DrawGroupCamera cameraStrata;

        private int centerID; // center of the screen, which ID number 
        private int centerSprite; // center of the screen, which drawable instance

        /// <summary>
        /// Last seen connection state per input handler, used to switch cursors only when it
        /// changes; all start false, so the first Update activates the cursor of every connected
        /// handler.
        /// </summary>
        private bool[] wasConnected;
        private bool wasScrolling;

        #endregion

        #region Constructors and Initialization
        public SceneScoresBrowse() : base()
        {
            
        }

        public override void Initialize()
        {
            this.bgStrata = new Common.DrawGroupBackground(-1, SpriteManager, ScreenDimensions);
            this.bgStrata.CompScreen.Texture = this.Load<Texture2D>("Textures\\blank", true);
            this.bgStrata.CompScreen.Color = new Color(236, 237, 245);

            this.staticStrata = new DrawGroupStrata(1, SpriteManager);
            this.cameraStrata = new Common.DrawGroupCamera(0, SpriteManager);

            this.cursors = new Common.Cursors(10, this.SpriteManager, this.PlayerManager, this.InputManager);
            this.cursors.SFXChange = this.AudioManager.SFXCursor;
            this.cursors.LoadContent(this);
            this.staticStrata.AddDrawGroup(this.cursors);

            // Four pages: the centre, one on each side, and a spare placed beyond one side so a
            // scroll already has a page in position.
            this.spriteLists = new SpritesetScoreList[4];
            for (int scoreID = 0; scoreID < this.spriteLists.Length; scoreID++)
            {
                this.spriteLists[scoreID] = new SpritesetScoreList(0, this.SpriteManager);
                this.spriteLists[scoreID].LoadContent(this);
                this.cameraStrata.AddDrawGroup(this.spriteLists[scoreID]);
            }
            this.centerSprite = 0;
            this.arrows = new SpritesetBrowseArrows(0, this.SpriteManager, 0, this.cursors.CursorManager);
            this.arrows.LoadContent(this);
            this.staticStrata.AddDrawGroup(this.arrows);

            this.SpriteManager.AddDrawGroup(this.bgStrata);
            this.SpriteManager.AddDrawGroup(this.staticStrata);
            this.SpriteManager.AddDrawGroup(this.cameraStrata);

            // One reader per configured slot, ranked now so NumRanks is ready before any page is
            // filled; each reader's slot comes from TransformID rather than the loop index.
            this.rankers = new HighScoreReader[this.DataManager.HighScoreSettings.Length];
            for (int scoreID = 0; scoreID < this.rankers.Length; scoreID++)
            {
                this.rankers[scoreID] = new HighScoreReader(this.GlobalManager, this.DataManager, TransformID(scoreID));
                this.rankers[scoreID].RankScores();
            }
            this.centerID = 0;

            this.wasConnected = new bool[PlayerManager.MaxPlayers];
            for (int i = 0; i < PlayerManager.MaxPlayers; i++)
            {
                this.wasConnected[i] = false;
            }

            this.PlayerManager.EventWatchers.Add(this);
            // These calls must follow creation of the rankers and sprite pages, because
            // RemakeScoreLists indexes both and wraps with rankers.Length.
            this.FigureGamertags(false);
            this.RefreshSpritePositions();
            this.RemakeScoreLists();
            this.AudioManager.PlayMusicTitle();

            base.Initialize();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unregisters so sign-in events stop reaching this scene once it is gone.
            this.PlayerManager.EventWatchers.Remove(this);
            this.bgStrata.Dispose();
            this.staticStrata.Dispose();
            this.cameraStrata.Dispose();
            this.cursors.Dispose();
            this.SpriteManager.RemoveDrawGroup(this.bgStrata);
            this.SpriteManager.RemoveDrawGroup(this.staticStrata);
            this.SpriteManager.RemoveDrawGroup(this.cameraStrata);
        }

        public override void RefreshSpritePositions()
        {
            // Ends any scroll in progress so pages are laid out around a settled camera.
            this.EndScroll();
            this.bgStrata.DrawTransform = this.ScreenDimensions.SpriteTransformMatrix;
            this.staticStrata.DrawTransform = this.ScreenDimensions.SpriteTransformMatrix;
            this.cameraStrata.ScreenMatrix = this.ScreenDimensions.SpriteTransformMatrix;
            this.cursors.RefreshPositions(this.ScreenDimensions);
            // true places the spare page two steps left of centre.
            this.PositionLists(true);
            this.arrows.Reposition(this.ScreenDimensions);
        }

        void PositionLists(bool extraLeft)
        {
            ResizableRect rect = new ResizableRect(this.ScreenDimensions.ImageableRect4_3);
            // With four pages, extraLeft gives offsets -2, -1, 0, 1 from the centre and false
            // gives -1, 0, 1, 2; for example, centerSprite 0 with extraLeft puts page 2 at -2,
            // page 3 at -1, page 0 at 0 and page 1 at 1.
            int minID = extraLeft ? -2 : -1;
            float scroll = this.ScreenDimensions.ImageableRect4_3.Dimensions.X + ScoreSpacing;
            for (int id = 0; id < this.spriteLists.Length; id++)
            {
                int sprite = this.Cycle(this.centerSprite, minID + id, this.spriteLists.Length);
                rect.Position = this.ScreenDimensions.ImageableRect4_3.Position + new Vector2(scroll * (minID + id), 0f);
                this.spriteLists[sprite].Reposition(rect);
            }
        }
        #endregion

        #region Support Methods

        static int TransformID(int id)
        {
            // Slots 0 to 23 keep their index and higher ones count down, so 24 becomes 35 and 35
            // becomes 24, which browses that part of the range in reverse.
            if (id <= 23) { return id; }
            return 59 - id;
        }
        int Cycle(int start, int dir, int max)
        {
            // Adding max before the modulo keeps a negative step from giving a negative result,
            // e.g. (0 - 1 + 4) % 4 = 3; this holds for steps no lower than -max.
            return (start + dir + max) % max;
        }

        int CycleID(int start, bool left)
        {
            return this.Cycle(start, left ? -1 : 1, this.rankers.Length);
        }
        
        int CycleSprite(int start, bool left)
        {
            return this.Cycle(start, left ? -1 : 1, this.spriteLists.Length);
        }

        void RemakeScoreLists()
        {
            int centerLeftID = this.CycleID(this.centerID, true);
            int centerRightID = this.CycleID(this.centerID, false);
            int centerLeftSprite = this.CycleSprite(this.centerSprite, true);
            int centerRightSprite = this.CycleSprite(this.centerSprite, false);

            // Fills only the centre and its two neighbours; the fourth page is filled by Scroll
            // when it becomes the incoming neighbour.
            this.ShowRankings(this.spriteLists[this.centerSprite], this.rankers[this.centerID]);
            this.ShowRankings(this.spriteLists[centerLeftSprite], this.rankers[centerLeftID]);
            this.ShowRankings(this.spriteLists[centerRightSprite], this.rankers[centerRightID]);
        }
        
        #endregion


        #region Input and Navigation
        public void HandlePlayerEvent(PlayerEvent type, PlayerIndex pindex)
        {
            switch (type)
            {
                // Only sign-ins are handled; other player events leave the pages unchanged.
                case PlayerEvent.PlayerSignIn:
                    this.HandlePlayerSignChange(pindex);
                    break;
            }
        }

        private void HandlePlayerSignChange(PlayerIndex pindex)
        {
            // false includes signed-in players who are not active, so every signed-in tag is
            // marked.
            this.FigureGamertags(false);
            this.RemakeScoreLists();
        }

        void Scroll(bool left)
        {
            // Arrows are hidden and cursor clicks on them are disabled until EndScroll restores
            // them.
            this.arrows.SideVisible = false;
            this.arrows.CursorInteractive = false;
            this.centerID = this.CycleID(this.centerID, left);
            this.centerSprite = this.CycleSprite(this.centerSprite, left);

            // The page now beside the centre on the scroll side is the one that was not showing,
            // so it gets the next slot; scrolling left from slot 0 of N moves the centre to N-1
            // and fills N-2.
            int incomingID = this.CycleID(this.centerID, left);
            int incomingSprite = this.CycleSprite(this.centerSprite, left);

            this.ShowRankings(spriteLists[incomingSprite], rankers[incomingID]);

            // A left scroll lays pages out at -1 to 2, keeping the old centre at +1, and a right
            // scroll at -2 to 1, keeping it at -1, so no page jumps before the camera moves.
            this.PositionLists(!left);

            // The camera starts at the old centre's page offset, +1 page for a left scroll and -1
            // for a right one, and StartScroll is given Vector2.Zero, the new centre's offset.
            this.cameraStrata.Position = new Vector2((ScoreSpacing + this.ScreenDimensions.ImageableRect4_3.Dimensions.X) * (left ? 1 : -1), 0f);
            this.cameraStrata.StartScroll(Vector2.Zero);
            this.wasScrolling = true;
        }

        void EndScroll()
        {
            this.cameraStrata.EndScroll();
            this.wasScrolling = false;
            this.arrows.SideVisible = true;
            this.arrows.CursorInteractive = true;
        }
        #endregion


        #region Updating and Drawing
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Nothing runs while the game is inactive or the system guide is showing.
            if (this.IsGameActive && !Guide.IsVisible)
            {
                this.cursors.UpdatePre();

                for (int i = 0; i < this.InputManager.Handlers.Length; i++)
                {
                    Common.InputHandler handler = this.InputManager.Handlers[i];
                    // A handler that connects or disconnects switches its cursor on or off and
                    // moves it to the screen centre.
                    if (this.wasConnected[i] != handler.Connected)
                    {
                        this.wasConnected[i] = handler.Connected;
                        this.cursors.SetActive(i, this.wasConnected[i]);
                        this.cursors.SetPosition(i, this.ScreenDimensions.SpriteScreenDimensions / 2f);
                    }
                }

                this.cameraStrata.Update(gameTime);

                // Input is only read once the camera has stopped; the first still frame after a
                // scroll calls EndScroll to restore the arrows.
                if (!this.cameraStrata.IsScrolling())
                {
                    if (this.wasScrolling) { this.EndScroll(); }
                    for (int i = 0; i < this.InputManager.Handlers.Length; i++)
                    {
                        Common.InputHandler handler = this.InputManager.Handlers[i];
                        if (this.wasConnected[i])
                        {
                            this.cursors.UpdateLoop();
                            if (handler.IsMenuForwardTriggered())
                            {
                                // A menu-forward press only acts when that handler's cursor is
                                // over a browse arrow: Left and Right scroll, and Exit switches to
                                // the title scene with the high-scores button chosen.
                                Dalvaria.Cursor.CursorHandle cHandle = this.cursors.CursorManager.GetCursorOverTop(i) as Dalvaria.Cursor.CursorHandle;
                                if (cHandle is CHandleBrowseArrow)
                                {
                                    switch (((CHandleBrowseArrow)cHandle).Type)
                                    {
                                        case BrowseArrowType.Left:
                                            this.Scroll(true);
                                            break;

                                        case BrowseArrowType.Right:
                                            this.Scroll(false);
                                            break;

                                        case BrowseArrowType.Exit:
                                            this.TransitionManager.TransitionScreen(gameTime);
                                            this.SceneManager.Scene = new Title.SceneTitle(BefuddledBears.Title.TitleButton.HighScores);
                                            break;
                                    }

                                    this.AudioManager.SFXChoose.Play();
                                    // Leaves the handler loop, so at most one action is taken per
                                    // frame.
                                    break;
                                }
                            }

                            if (handler.IsMenuLeftTriggered())
                            {
                                this.Scroll(true);
                                this.AudioManager.SFXChoose.Play();
                                break;
                            }
                            if (handler.IsMenuRightTriggered())
                            {
                                this.Scroll(false);
                                this.AudioManager.SFXChoose.Play();
                                break;
                            }
                        }
                    }
                }

                this.cursors.UpdatePost();

            }
            
        }
        #endregion
    }
}
