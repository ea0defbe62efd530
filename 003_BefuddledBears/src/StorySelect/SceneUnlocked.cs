/*
 * Shows a one-off screen announcing that a character, item, challenge option or story chapter has
 * been unlocked, then hands over to a preset next scene. UnlockID and UnlockPlayer must be
 * assigned before Initialize runs. Initialize reads the unlock settings, loads the matching icon
 * and label into SpritesetUnlocked, registers the draw groups, and plays the unlock sound instead
 * of music. In trial mode the screen also offers the marketplace, and Update withdraws that offer
 * once the trial ends.
 */
using BefuddledBears.Common;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Dalvaria.States;
using Dalvaria.Audio;
using BefuddledBearsSettings;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.StorySelect
{
    class SceneUnlocked : SceneBBBase
    {
        public PlayerIndex UnlockPlayer;

        private SceneBBBase nextScene;

        private DrawGroupBackground bgStrata;
        private DrawGroupStrata staticStrata;

        private SpritesetUnlocked sprites;

        /// <summary>
        /// Defaults to -1. Initialize uses it as-is as an index into DataManager.UnlockSettings, so
        /// it must be set first.
        /// </summary>
        public int UnlockID = -1;

        /// <summary>
        /// Whether the buy prompt is shown. It is mirrored into sprites.ShowMarketplace so that
        /// input handling and drawing agree.
        /// </summary>
        private bool showMarketplace = false;

        public SceneUnlocked(SceneBBBase nextScene)
        {
            this.nextScene = nextScene;   
        }

        public override void Initialize()
        {
            bgStrata = new DrawGroupBackground(-1, SpriteManager, ScreenDimensions);
            bgStrata.CompScreen.Texture = Load<Texture2D>(@"Textures\blank", true);
            bgStrata.CompScreen.Color = new Color(236, 237, 245);


            staticStrata = new DrawGroupStrata(0, SpriteManager);

            sprites = new SpritesetUnlocked(0, SpriteManager);
            sprites.LoadContent(this);

            // Reads UnlockPlayer, so that field must also be set before Initialize.
            sprites.SetPlayer(UnlockPlayer, PlayerManager);


            SettingsUnlock set = DataManager.UnlockSettings[UnlockID];
            // An OpenType outside these four cases loads no icon, but the message and the screen
            // still appear.
            switch (set.OpenType)
            {
                case SettingsUnlockItem.Character:
                    LoadCharacter(set);
                    break;
                case SettingsUnlockItem.Item:
                    LoadItem(set);
                    break;
                case SettingsUnlockItem.ChallengeKey:
                    LoadChallengeKey(set);
                    break;
                case SettingsUnlockItem.Story:
                    LoadStory(set);
                    break;
            }
            
            sprites.SetMessage(set.Message);

            staticStrata.AddDrawGroup(sprites);


            SpriteManager.AddDrawGroup(bgStrata);
            SpriteManager.AddDrawGroup(staticStrata);
            RefreshSpritePositions();

            AudioManager.MusicPlayer.Stop();
            AudioManager.SFXUnlock.Play();

            base.Initialize();
        }

        private void LoadCharacter(SettingsUnlock set)
        {
            SettingsCharacter sc = DataManager.CharacterSettings[set.OpenID[0]];
            sprites.LoadIcon(this, @"Sheets\Selection\CharFrame",
                "frame",
                @"Sheets\Selection\CharPortraits",
                sc.IconFrame
                );
            sprites.SetUnlockString("unlocked bear"); //unlocked 
            SetTrialIfTrial();
        }
        private void LoadItem(SettingsUnlock set)
        {
            SettingsItem item = DataManager.ItemSettings[set.OpenID[0]];
            sprites.LoadIcon(this, @"Textures\Selection\itemframe",
                @"Sheets\Selection\ItemIcons",
                item.IconFrame
                );
            sprites.SetUnlockString("unlocked item"); //unlocked item

            SetTrialIfTrial();
        }

        private void LoadChallengeKey(SettingsUnlock set)
        {
            // Challenge options take their ID from the second OpenID entry, while characters and
            // items use the first.
            SettingsChallengeOption option = DataManager.ChallengeOptionSettings[set.OpenID[1]];
            sprites.LoadIcon(this, @"Textures\Selection\StageFrame",
                @"Sheets\Selection\StageOptions",
                option.IconFrame
                );
            sprites.SetUnlockString("unlocked option"); //unlocked option

            SetTrialIfTrial();
        }

        private void LoadStory(SettingsUnlock set)
        {
            SettingsStory story = DataManager.StorySettings[set.OpenID[0]];
            // Stories use both entries: the first picks the story and the second picks the act
            // within it.
            SettingsStoryAct act = story.Acts[set.OpenID[1]];
            sprites.LoadIcon(this, @"Textures\Stories\actFrame", 
                story.ActSheet, 
                act.SelectionFrame
                );
            sprites.SetUnlockString("unlocked chapter"); //unlocked chapter

            if (set.OpenID[0] >= 2) //mettle of steel and beyond
            {
                SetTrialIfTrial();
            }
        }

        private void SetTrialIfTrial()
        {
            if (Guide.IsTrialMode)
            {
                showMarketplace = true;
                sprites.ShowMarketplace = true;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            bgStrata.Dispose();
            staticStrata.Dispose();

            // Both groups are disposed and then detached from the shared sprite manager, so it
            // stops drawing them.
            SpriteManager.RemoveDrawGroup(bgStrata);
            SpriteManager.RemoveDrawGroup(staticStrata);

            
        }

        public override void RefreshSpritePositions()
        {
            bgStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;
            staticStrata.DrawTransform = ScreenDimensions.SpriteTransformMatrix;

            sprites.Reposition(ScreenDimensions.ImageableRect4_3);

        
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);


            // If the game is bought while this screen is up, the buy prompt and its button are
            // withdrawn.
            if (showMarketplace && !Guide.IsTrialMode)
            {
                showMarketplace = false;
                sprites.ShowMarketplace = false;
            }

            if (IsGameActive && !Guide.IsVisible)
            {
                for (int i = 0; i < InputManager.Handlers.Length; i++)
                {
                    InputHandler h = InputManager.Handlers[i];
                    // Only connected controllers are polled. The first qualifying press ends the
                    // loop, so no other player acts in the same frame.
                    if (h.Connected)
                    {
                        if (h.IsMenuForwardTriggered())
                        {
                            //on to the next scene

                            TransitionManager.TransitionScreen(gameTime);
                            SceneManager.Scene = nextScene;

                            break;
                        }
                        else if (showMarketplace && h.IsMenuBuyGameTriggered())
                        {
                            Guide.ShowMarketplace(h.PlayerIndex);
                            break;
                        }
                        
                        
                    }
                }
            }
        }


    }
}
