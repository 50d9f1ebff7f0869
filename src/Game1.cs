using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using AvatarParty.MainMenu;
using AvatarParty.Misc;
using AvatarParty.Network;
using AvatarParty.Avatars;
using AvatarParty.Audio;

namespace AvatarParty
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public const bool debugMode = false; //When this is on, certain key bindings may be enabled. Always set to false when release candidate
        public const bool debugCameraControl = false;//When this overrides the game and allows the game camera to be controlled using the arrow keys WASD. Always set to false when release candidate
        public const int screenWidth = 1280;
        public const int screenHeight = 720;


        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Any code can set this. Update exits on the following frame.
        /// </summary>
        public static bool shouldExit;

        /// <summary>
        /// Constructor
        /// </summary>
        public Game1()
        {
            //Set up graphicsDeviceManager and initialize the content directory for XNA Game Studio (it treats this as the root)
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            //Add the GamerServices component that lets us play with online (note that this also has an AcceptInvite function which does not seem to work, so otherwise we use our own)
            this.Components.Add(new GamerServicesComponent(this));

            //Reset the TitleScreen when initializing, and attach the acceptance of the network invite event handler
            TitleScreen.reset();
            // A static event, so the handler keeps this game instance referenced for the life of
            // the process.
            NetworkSession.InviteAccepted += this.NetworkSession_InviteAccepted;

        }

        //Whenever a network session invite is accepted
        void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            //Force the current state of the game to be the main menu and to tell the TitleScreen to handle a network invite
            GameFlowHandler.currentState = GameFlowHandler.State.MAIN_MENU;
            TitleScreen.networkInvite = true;
        }

        /// <summary>
        /// Perform a soft reset
        /// </summary>
        public static void softReset()
        {
            //Stop the main bg song (with music soon off)
            MusicHandler.stopBackgroundSong(false);

            //Shut down all online management networks: leave/end game session, destroy wevClient or webServer, shut out message foundry threads
            OnlineMessageManager.shutDown();

            //Reset the fade to titlescreen handler and title screen
            FadeToTitleScreenHandler.reset();
            TitleScreen.networkInvite = false;
     
            
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            //Set the properties of the graphicsDeviceManager before it executes
            graphics.PreferredBackBufferHeight = screenHeight;
            // The back buffer matches screenWidth and screenHeight, which other code uses directly
            // as screen bounds.
            graphics.PreferredBackBufferWidth = screenWidth;
            graphics.IsFullScreen = false;
            // Applied before base.Initialize, which calls LoadContent, so content is created
            // against the final buffer size.
            graphics.ApplyChanges();


            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //WorldSpriteHashtable.LoadAllContent contains all the WorldSprite asset ids for the main game, so we'll call it here
            WorldSpriteHashtable.LoadAllContent(Content);
            //Content for names and message list
            FontHandler.Initialize(Content);

            //Set up the piePath texture
            Game.UIPieCountdown.Initialize(GraphicsDevice, Content);

            //Load custom animations
            CustomAnimationsList.Initialize(Content);

            //Load all the audio content
            MusicHandler.Initialize();
            
            //Create the model for the spinning earth background
            EarthSpin.CreateModel(GraphicsDevice);
            
            //Create the 4 bouncing avatars
            TitleScreen.createTitleAvatars();

            


        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Components, including GamerServicesComponent, update before any game logic.
            base.Update(gameTime);
            if(shouldExit) 
            { //Exit the game immediately when we should instead we fade to title screen from game exit state
                // Returns so no game logic runs on the frame the game exits.
                Exit();
                return;
            }


            //Whenever the game updates, we also update the MusicHandler (guaranteed to update once per frame)
            MusicHandler.Update(gameTime);
            //Update the static game flow controller for states and transition effects such as pie wipes
            GameFlowHandler.Update(gameTime);
            //Update the fade to title screen handler to check for transitions
            FadeToTitleScreenHandler.Update(gameTime);
            //Update the controller handler to update player input
            ControllerHandler.Update(gameTime);
            //Update the network syncronisation (server network, or client network, whatever we're connected in the particular game to)
            PlayersData.Update(gameTime);
        }

        /// <summary>
        /// Responsible for redrawing and rendering everything needed on-screen
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime)
        {
            // Comes before Clear because Clear affects whichever render target preDraw leaves
            // bound.
            GameFlowHandler.preDraw(spriteBatch); //This pre-draw method takes into account whether or not we're using some midway rendertarget to get the effect of a masked transition instead

            GraphicsDevice.Clear(Color.Black);

            // One batch wraps the whole flow draw. Objects that end and restart the batch, such as
            // the heat sparks, rely on it being open.
            spriteBatch.Begin();
            GameFlowHandler.Draw(spriteBatch);
            spriteBatch.End();
            // Components draw after the batch has ended.
            base.Draw(gameTime);
        }
    }
}
