/*
 * Reads the shared microphone echo buffer each frame and turns its 16-bit samples into screen
 * points. It uses those points both to pulse gamepad rumble and to draw one of four visualizers: a
 * waveform line, drifting music notes, a talking cat or a talking turtle. Update checks the
 * samples against a sensitivity threshold and arms a short per-controller rumble pulse through
 * RumbleController. HandlePlayerInput counts that pulse down and applies the vibration, and also
 * handles recording, playback, echo and the settings controls. Draw renders the chosen visualizer
 * and then a settings overlay, whose alpha rises and falls under a small fade state machine that
 * any input action restarts. LoadContent must run before Draw, because every texture the draw code
 * uses, including the static ones read by the static draw methods, is loaded there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;
namespace RumbleVoice
{
    /// <summary>
    /// This screen shows the voice visualizers and drives the controller
    /// rumble from the microphone input.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Highest visualizer index. currentVisualizer is clamped to 0..visMAX, which matches the
        /// four cases 0 to 3 in the Draw dispatch and in the label switch.
        /// </summary>
        private const int visMAX = 3;
        /// <summary>
        /// States of the overlay fade machine run in Draw. In fadeIN, guiFade rises to 255 and then
        /// guiVisible counts down. In fadeOUT, guiFade falls until it is no longer positive.
        /// </summary>
        enum guiAction
        {
            none,
            fadeIN,
            fadeOUT,
        }

        #region TextureAtlases

        /// <summary>
        /// Static so that the static DrawSoundGlobe can hand them to the notes it spawns;
        /// LoadContent reassigns them each time the screen loads.
        /// </summary>
        public static Texture2D music_note_1_Texture;
        public static Texture2D music_note_2_Texture;
        public static Texture2D music_note_3_Texture;
        public static Texture2D music_note_4_Texture;
        public static Texture2D music_note_background_Texture;

        /// <summary>
        /// Highlight layers drawn over the overlay with the same full-screen 1280x720 placement,
        /// each one only while its matching held flag below is set.
        /// </summary>
        Texture2D PlaybackSelectedTexture;
        Texture2D RumbleArrowUpSelectedTexture;
        Texture2D RumbleArrowDownSelectedTexture;
        Texture2D SensArrowUpSelectedTexture;
        Texture2D SensArrowDownSelectedTexture;
        Texture2D XSelectedTexture;
        Texture2D VisLeftSelectedTexture;
        Texture2D VisRightSelectedTexture;
        Texture2D PitchArrowUpSelectedTexture;
        Texture2D PitchArrowDownSelectedTexture;

        /// <summary>
        /// Held flags, recomputed every HandlePlayerInput from the current input state only, with
        /// no edge test. Draw reads them to pick which highlight layers to show.
        /// </summary>
        bool PlaybackButtonPressed;
        bool RumbleArrowUpPressed;
        bool RumbleArrowDownPressed;
        bool SensArrowUpPressed;
        bool SensArrowDownPressed;
        bool XButtonPressed;
        bool VisLeftPressed;
        bool VisRightPressed;
        bool PitchArrowUpPressed;
        bool PitchArrowDownPressed;

        /// <summary>
        /// Index of the active visualizer, 0 to 3. Besides choosing the draw method and label, a
        /// value of 0 also raises the rumble trigger level in Update.
        /// </summary>
        int currentVisualizer = 0;

        /// <summary>
        /// Static so the static DrawTalkingCat and DrawTalkingTurtle can draw them.
        /// </summary>
        public static Texture2D talkingCat_MouthOpenTexture;
        public static Texture2D talkingCat_MouthHalfOpenTexture;
        public static Texture2D talkingCat_MouthClosedTexture;
        public static Texture2D talkingCat_BlinkTexture;
        public static Texture2D talkingTurtle_BlinkTexture;

        public static Texture2D talkingTurtle_MouthOpenTexture;
        public static Texture2D talkingTurtle_MouthHalfOpenTexture;
        public static Texture2D talkingTurtle_MouthClosedTexture;

        /// <summary>
        /// Blink countdowns in seconds. Update subtracts elapsed seconds from them. A draw method
        /// shows the blink layer once a countdown reaches 0 and reseeds it after it drops below
        /// -0.15, so each blink lasts about 0.15 s.
        /// </summary>
        public static float TimeTillCatNextBlink = 0.5f;
        public static float TimeTillTurtleNextBlink = 0.7f;
        Texture2D playbackDisabledTexture;
        Texture2D playbackEnabledTexture;

        /// <summary>
        /// Overlay alpha. It is stepped by the frame's elapsed milliseconds cast to a byte, e.g. 16
        /// for a 16.7 ms frame, so a full fade takes roughly 16 frames.
        /// </summary>
        int guiFade;
        Texture2D aToBeginTexture;
        Texture2D bToStopTexture;
        Texture2D guiTexture;
        Texture2D gui2Texture;

        // Indicates whether action was taken that shows the Sell screen.
        // This variable helps keep track of a bug where ExitScreen could be
        // called in the middle of the Update loop.
        bool wasSellScreenShown = false;

        #endregion

        #region Updated Input

        /// <summary>
        /// Kept as fields so the end of HandlePlayerInput can copy them into the previous states
        /// for next frame's edge tests.
        /// </summary>
        KeyboardState keyboardState;
        GamePadState gamePadState;

        /// <summary>
        /// The last processed frame's input. Comparing current with previous turns a held button or
        /// stick into a single action on the frame it changes.
        /// </summary>
        KeyboardState previousKeyboardState;
        GamePadState previousGamePadState;
        /// <summary>
        /// Exposes base.IsActive under this class; Update reads it to decide whether to sample
        /// audio and whether to silence the pads.
        /// </summary>
        bool IsActive
        {
            get { return base.IsActive; }
        }
        #endregion

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Texture2D BackgroundTexture;
        /// <summary>
        /// Milliseconds of the last Update. HandlePlayerInput uses it for the rumble countdown and
        /// Draw uses it for the fade steps, so both depend on Update having run first.
        /// </summary>
        float elapsedTime;
        Random random = new Random();
        
        /// <summary>
        /// Starts in fadeIN so the settings overlay appears as soon as the screen opens.
        /// </summary>
        guiAction currentGUIaction = guiAction.fadeIN;

        /// <summary>
        /// Seconds the overlay stays fully opaque before fading out. It starts at 15 and is reset
        /// to 10 by any input action.
        /// </summary>
        float guiVisible = 15.0f;

        /// <summary>
        /// Trial status captured when the screen is created. Update compares it with the live
        /// Guide.IsTrialMode to notice when the game has been unlocked.
        /// </summary>
        private bool inTrialMode = Guide.IsTrialMode;

        /// <summary>
        /// Shared across screen instances because it is static. LoadContent only creates it when it
        /// is still null.
        /// </summary>
        public static ContentManager content;
        public static SpriteFont gameFont;
        /// <summary>
        /// The rumble variables. A way to adjust the rumble amount
        /// via the settings in the game.
        /// </summary>
        float rumbleAmount = 1.0f;
        float high = 0.75f;
        float low = 0.95f;
        /// <summary>
        /// Pitch setting, 0..10, shown as a percentage times 10. The right stick changes it only
        /// while playback is on, and toggling playback resets it to 0.
        /// </summary>
        public static float pitchAmount = 0;
        /// <summary>
        /// Sensitivity, 1..10. The lower clamp of 1 keeps it from reaching 0. It feeds the rumble
        /// trigger level in Update, the base strength in RumbleController, note momentum in
        /// DrawSoundGlobe and the mouth thresholds.
        /// </summary>
        public static float sensAmount = 1;
        /// <summary>
        /// Seconds until DrawSoundGlobe picks a new shared heading for notes that reach the top
        /// band.
        /// </summary>
        public static float timeTillChangeDirection = 1;
        /// <summary>
        /// Shared heading for notes. It is picked as an integer from 0 to 359 and passed straight
        /// to Math.Sin and Math.Cos, which read it as radians.
        /// </summary>
        public static float directionToHead = 0;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(NetworkSession networkSession)
        {
            // Screen-manager transition times. While the screen is in transition, the end of Draw
            // fades the back buffer using TransitionAlpha.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Reuses the static ContentManager on later loads, so every instance of this screen
            // shares one asset cache.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            gameFont = content.Load<SpriteFont>("MyFont");
            // Disposes the textures held by existing notes and empties the shared list.
            // DrawSoundGlobe then rebuilds the list in batches of 100 from the freshly loaded
            // textures.
            foreach(MusicNote musicNote in RumbleVoiceGame.musicNotes)
            {
                if (musicNote.texture != null)
                {
                    musicNote.texture.Dispose();
                }
            }
            RumbleVoiceGame.musicNotes.Clear();
            // Each texture is loaded by its asset name in the Content folder. A missing asset
            // makes Load throw, and LoadContent stops there.
            music_note_1_Texture = content.Load<Texture2D>("music_note_1");
            music_note_2_Texture = content.Load<Texture2D>("music_note_2");
            music_note_3_Texture = content.Load<Texture2D>("music_note_3");
            music_note_4_Texture = content.Load<Texture2D>("music_note_4");
            music_note_background_Texture = content.Load<Texture2D>("music_note_background");

            PlaybackSelectedTexture = content.Load<Texture2D>("PlaybackSelected");
            RumbleArrowUpSelectedTexture = content.Load<Texture2D>("RumbleArrowUpSelected");
            RumbleArrowDownSelectedTexture = content.Load<Texture2D>("RumbleArrowDownSelected");
            SensArrowUpSelectedTexture = content.Load<Texture2D>("SensArrowUpSelected");
            SensArrowDownSelectedTexture = content.Load<Texture2D>("SensArrowDownSelected");
            XSelectedTexture = content.Load<Texture2D>("XButtonSelected");
            VisLeftSelectedTexture = content.Load<Texture2D>("VisLeftSelected");
            VisRightSelectedTexture = content.Load<Texture2D>("VisRightSelected");
            PitchArrowUpSelectedTexture = content.Load<Texture2D>("PitchUpSelected");
            PitchArrowDownSelectedTexture = content.Load<Texture2D>("PitchDownSelected");

            talkingTurtle_BlinkTexture = content.Load<Texture2D>("TalkingTurtle_Blink");

            talkingCat_BlinkTexture = content.Load<Texture2D>("NewTalkingCat_Blink");
            talkingCat_MouthOpenTexture = content.Load<Texture2D>("NewTalkingCat_MouthOpen");
            talkingCat_MouthHalfOpenTexture = content.Load<Texture2D>("NewTalkingCat_MouthHalfOpen");
            talkingCat_MouthClosedTexture = content.Load<Texture2D>("NewTalkingCat_MouthClosed");

            talkingTurtle_MouthOpenTexture = content.Load<Texture2D>("TalkingTurtle_MouthOpen");
            talkingTurtle_MouthHalfOpenTexture = content.Load<Texture2D>("TalkingTurtle_MouthHalfOpen");
            talkingTurtle_MouthClosedTexture = content.Load<Texture2D>("TalkingTurtle_MouthClosed");

            playbackDisabledTexture = content.Load<Texture2D>("PlaybackDisabled");
            playbackEnabledTexture = content.Load<Texture2D>("PlaybackEnabled");

            BackgroundTexture = content.Load<Texture2D>("bgTexture"); 
            guiTexture = content.Load<Texture2D>("GUI");
            gui2Texture = content.Load<Texture2D>("GUI2");

            aToBeginTexture = content.Load<Texture2D>("StartRecording");
            bToStopTexture = content.Load<Texture2D>("StopRecording");


            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            
            // Unloads every asset in the shared ContentManager, including the static textures that
            // the static draw methods reference.
            content.Unload();
        }

        #endregion



        #region Update and Draw

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            

            // If our trial status has changed, because we're running a game 
            // in trial mode in the storefront, consider going completely back
            // to the main menu. This situation will never arise in the 
            // context of a full game.
            if (inTrialMode)
            {
                // When trial mode ends while this screen is open, the flag is cleared first so
                // this branch runs only once. mainMenuShown is reset before the screen exits.
                if (!Guide.IsTrialMode)
                {
                    inTrialMode = false;
                    RumbleVoiceGame.mainMenuShown = false;
                    ExitScreen();
                }
            }

            // If our sell screen has just closed, consider going back to the
            // main menu again. This matches the non-trial case, where when 
            // making a purchase the game restarts itself to reload the full version.
            //
            // The wasSellScreenShown mechanism is needed to work around a bug
            // where when the game is fully purchased, ExitScreen could be called
            // in the middle of a draw operation for another screen.
            if (!RumbleVoiceGame.SellScreenOpen && wasSellScreenShown)
            {
                // Clears the flag before ExitScreen so the exit is requested only once after the
                // sell screen closes.
                wasSellScreenShown = false;
                RumbleVoiceGame.mainMenuShown = false;
                ExitScreen();
            }

            // Get our elapsed milliseconds

            elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Converts milliseconds to seconds, e.g. a 16.7 ms frame takes 0.0167 off each blink
            // countdown.
            TimeTillCatNextBlink -= 1.0f * (elapsedTime / 1000.0f);
            TimeTillTurtleNextBlink -= 1.0f * (elapsedTime / 1000.0f);

            // Lets the base screen advance its transition state before the audio and rumble work
            // below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Captured once here for the vibration shut-off that follows the sampling loop.
            bool currentlyConnected = RumbleVoiceGame.activeMicrophone.IsConnected();

            //detect and get audio data

            if (IsActive && RumbleVoiceGame.activeMicrophone != null && RumbleVoiceGame.activeMicrophone.IsConnected() && RumbleVoiceGame.activeMicrophone.State == MicrophoneState.Started && RumbleVoiceGame.echoBuffer != null)
            {
                // The buffer holds 16-bit samples, two bytes each. The loop advances two bytes at
                // a time and index counts samples, so index runs from 0 to Length/2 - 1.
                int echoSnapshotSamples = RumbleVoiceGame.echoBuffer.Length / 2;
                for (int i = 0; i < RumbleVoiceGame.echoBuffer.Length; i += 2)
                {
                    int index = i / 2;

                    // Map data onto the display, though only the first part if we didn't
                    // fill the entire window.

                    RumbleVoiceGame.vertexPosColor[index].Position.X = index * ((float)RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Width / echoSnapshotSamples);
                    // Y = H/2 - (s/32767)·H/2, so silence sits at mid-screen. For a 720-pixel
                    // viewport, s = 0 gives 360, s = 16383 gives about 180, and s = -32767 gives
                    // 720. H/2 uses integer division.
                    RumbleVoiceGame.vertexPosColor[index].Position.Y = (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2) - (RumbleVoiceGame.ReadSample(RumbleVoiceGame.echoBuffer, i) / 32767.0f) * (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2);

                    // Scales screen Y down by 100. For a 720-pixel viewport, silence gives 3.6, a
                    // full positive sample gives 0 and a full negative sample gives 7.2.
                    float yPos = RumbleVoiceGame.vertexPosColor[index].Position.Y * .01f;
                    if (RumbleVoiceGame.rumbleON)
                    {
                        // Only arms a pulse when the controlling player's counter has run out.
                        // Once RumbleController sets the counter, the later samples in the same
                        // buffer fail this test, so at most one pulse is armed per frame.
                        if (RumbleVoiceGame.Controller_Counter[(int)RumbleVoiceGame.controllingPlayer[0]] <= 0)
                        {
                            // Base trigger level on the yPos scale: 4.2, or 4.3 while the waveform
                            // visualizer is active.
                            float max = 4.2f;
                            if(currentVisualizer == 0)
                                max = 4.3f;//waveform

                            // Sensitivity lowers the trigger level by sens × 0.1, capped at 0.5.
                            // With sens 1 the level is 4.1 (4.2 on the waveform); with sens 5 or
                            // more it is 3.7 (3.8 on the waveform).
                            float newMax = sensAmount * .1f;


                            newMax = MathHelper.Clamp(newMax, 0, .5f);
                            // On a 720-pixel viewport, yPos 4.1 means Y = 410, which is a sample
                            // of about -4551. So only sufficiently negative samples trigger rumble
                            // at low sensitivity.
                            if (yPos >= max - (newMax))
                            {

                                // Raw motor strength before scaling, e.g. yPos 4.2 gives 0.21 for
                                // both motors. RumbleController then scales it by rumbleAmount and
                                // adds a sensitivity offset.
                                float leftMotorAmount = yPos * 0.05f;
                                float rightMotorAmount = yPos * 0.05f;
                                try
                                {
                                    // 0 is an index into controllingPlayer, not a pad number.
                                    // RumbleController looks up the actual pad through that array.
                                    int playerIndex = 0;
                                    // Asks for a 0.05 pulse. Any exception is swallowed, so a
                                    // failed rumble never interrupts the update.
                                    RumbleController(playerIndex, leftMotorAmount, rightMotorAmount, .05f);
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
            }

            // Whenever the screen is inactive or the microphone is unplugged, every pad index is
            // forced to zero vibration on each frame, which also stops any pulse left armed.
            if (!IsActive || !currentlyConnected)
            {
                for (int i = 0; i < InputState.MaxInputs; i++)
                {
                    GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                }
            }

            //detect disconnects

            if (RumbleVoiceGame.activeMicrophone != null)
            {
                // Reacts to a microphone unplugged during recording: it plays the click, stops
                // capture and clears wasRecordingStarted, so the branch runs only once per
                // disconnect.
                if (!RumbleVoiceGame.activeMicrophone.IsConnected() && RumbleVoiceGame.wasRecordingStarted == true)
                {
                    if(RumbleVoiceGame.soundON)
                        RumbleVoiceGame.soundEffect_Click.Play();

                    RumbleVoiceGame.StopMicrophone();
                    RumbleVoiceGame.wasRecordingStarted = false;
                }
            }
            
            
        }

        
        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Rejects a null InputState before any state is read.
            if (input == null)
                throw new ArgumentNullException("input");

            // Only the first controlling player's input drives this screen.
            HandlePlayerInput(input, RumbleVoiceGame.controllingPlayer[0]);
        }


        /// <summary>
        /// Handles input for the specified player. e.g. Player1
        /// </summary>
        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            // Becomes true when a control changes something. At the end of the method it re-shows
            // the overlay.
            bool action = false;

            // Reads this player's slot from the per-player arrays that InputState keeps.
            keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // True only for a pad that was connected before and is not now, so a pad that was
            // never plugged in does not trigger the pause menu.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                           input.GamePadWasConnected[(int)playerIndex];

            // A pause request or an unplugged pad opens the pause menu. The method returns before
            // the previous-state copy at its end, so the previous states keep the last frame's
            // values.
            if ((playerIndex == RumbleVoiceGame.controllingPlayer[0] &&
                 input.IsPauseGame((RumbleVoiceGame.controllingPlayer[0])))//PlayerOne
                || gamePadDisconnected)
            {
                // Pause Screen

                for (int i = 0; i < InputState.MaxInputs; i++)
                {
                    // Stops every pad and zeroes its pulse counter, so no rumble continues under
                    // the pause menu.
                    GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                    RumbleVoiceGame.Controller_Counter[i] = 0.0f;
                }
                if (RumbleVoiceGame.soundON)
                    RumbleVoiceGame.soundEffect_MenuClick.Play();

                ScreenManager.AddScreen(new PauseMenuScreen(null), RumbleVoiceGame.controllingPlayer[0]);//PlayerOne
                return false;
            }

            // All controls and the rumble countdown run only while the microphone is connected.
            // Otherwise only the previous-state copy and the overlay reset happen.
            if (RumbleVoiceGame.activeMicrophone != null && RumbleVoiceGame.activeMicrophone.IsConnected())
            {
                #region Controls

                // Finds the slot of playerIndex in controllingPlayer. The same i is reused as a
                // loop counter further down.
                int i;
                for (i = 0; i < RumbleVoiceGame.controllingPlayer.Length; i++)
                {

                    if (playerIndex == RumbleVoiceGame.controllingPlayer[i])
                        break;
                }

                // A queued touch gesture takes priority: when one is available, the gamepad and
                // keyboard controls in the else branch are skipped for that frame. A tap starts
                // capture and a double tap stops it, without touching wasRecordingStarted.
                if (TouchPanel.IsGestureAvailable)
                {
                    // Deal with the gesture
                    GestureSample gesture = TouchPanel.ReadGesture();

                    // Check for a tap
                    if (gesture.GestureType == GestureType.Tap)
                    {

                        action = true;
                        if(RumbleVoiceGame.soundON)
                            RumbleVoiceGame.soundEffect_Click.Play();

                        RumbleVoiceGame.StartMicrophone();
                    }
                    else if (gesture.GestureType == GestureType.DoubleTap)
                    {
                        action = true;
                        if(RumbleVoiceGame.soundON)
                            RumbleVoiceGame.soundEffect_Click.Play();
                        
                        RumbleVoiceGame.StopMicrophone();
                    }
                }
                else
                {
                    // Acts on the press edge of A or the A key. Capture starts only when the
                    // microphone is stopped and wasJustPaused is clear, and wasRecordingStarted is
                    // set so a later disconnect is noticed.
                    if ((gamePadState.IsButtonDown(Buttons.A) && previousGamePadState.IsButtonUp(Buttons.A)) ||
                        (keyboardState.IsKeyDown(Keys.A) && previousKeyboardState.IsKeyUp(Keys.A)))
                    {
                        
                        if (RumbleVoiceGame.activeMicrophone != null &&
                        RumbleVoiceGame.activeMicrophone.IsConnected() &&
                            RumbleVoiceGame.activeMicrophone.State == MicrophoneState.Stopped &&
                            !RumbleVoiceGame.wasJustPaused)
                        {
                            action = true;
                            if(RumbleVoiceGame.soundON)
                                RumbleVoiceGame.soundEffect_Click.Play();

                            RumbleVoiceGame.StartMicrophone();
                            RumbleVoiceGame.wasRecordingStarted = true;
                        }
                    }

                    // Acts on the press edge of B. It stops capture only when the microphone is
                    // running, then silences every pad and zeroes its counter so no pulse outlives
                    // the recording.
                    if ((gamePadState.IsButtonDown(Buttons.B) && previousGamePadState.IsButtonUp(Buttons.B)) ||
                        (keyboardState.IsKeyDown(Keys.B) && previousKeyboardState.IsKeyUp(Keys.B)))
                    {
                        
                        if (RumbleVoiceGame.activeMicrophone != null &&
                            RumbleVoiceGame.activeMicrophone.IsConnected() &&
                            RumbleVoiceGame.activeMicrophone.State == MicrophoneState.Started &&
                            !RumbleVoiceGame.wasJustPaused)
                        {
                            action = true;
                            if(RumbleVoiceGame.soundON)
                                RumbleVoiceGame.soundEffect_Click.Play();

                            RumbleVoiceGame.StopMicrophone();
                            RumbleVoiceGame.wasRecordingStarted = false;

                            
                            try
                            {
                                for (i = 0; i < InputState.MaxInputs; i++)
                                {
                                    GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                                    RumbleVoiceGame.Controller_Counter[i] = 0;
                                }
                            }
                            catch (Exception) { }
                            
                        }
                    }

                    // Cleared after the A and B checks, so a set flag blocks A and B for exactly
                    // one pass through this branch.
                    if (RumbleVoiceGame.wasJustPaused == true)
                    {
                        RumbleVoiceGame.wasJustPaused = false;
                    }

                    // Y flips playback. Both directions switch echo off and reset pitch to 0, so
                    // playback always resumes from neutral settings.
                    if ((gamePadState.IsButtonDown(Buttons.Y) && previousGamePadState.IsButtonUp(Buttons.Y)) ||
                        (keyboardState.IsKeyDown(Keys.Y) && previousKeyboardState.IsKeyUp(Keys.Y)))
                    {
                        action = true;
                        if(RumbleVoiceGame.soundON)
                            RumbleVoiceGame.soundEffect_Click.Play();

                        // Toggle the different playback states

                        

                        RumbleVoiceGame.playbackON = !RumbleVoiceGame.playbackON;
                        RumbleVoiceGame.echoON = false;
                        pitchAmount = 0;
                    }

                    // Counts a step only on the frame the left stick crosses from 0 or below to
                    // above 0, so holding the stick does not repeat. The sound is chosen from the
                    // value before the change: a slider click below 10, a cancel sound at 10.
                    if (gamePadState.ThumbSticks.Left.Y > 0)
                    {
                        if (previousGamePadState.ThumbSticks.Left.Y <= 0)
                        {
                            if(RumbleVoiceGame.soundON && rumbleAmount < 10)
                                RumbleVoiceGame.soundEffect_SliderClick.Play();
                            else if (RumbleVoiceGame.soundON)
                                RumbleVoiceGame.soundEffect_SliderCancel.Play();

                            action = true;
                            rumbleAmount += 1.0f;
                            rumbleAmount = MathHelper.Clamp(rumbleAmount, 0, 10.0f);
                        }
                    }

                    // Same crossing rule downward. At 0 the cancel sound plays and the clamp keeps
                    // the value at 0.
                    if (gamePadState.ThumbSticks.Left.Y < 0)
                    {
                        if (previousGamePadState.ThumbSticks.Left.Y >= 0)
                        {
                            if (RumbleVoiceGame.soundON && rumbleAmount > 0)
                                RumbleVoiceGame.soundEffect_SliderClick.Play();
                            else if (RumbleVoiceGame.soundON)
                                RumbleVoiceGame.soundEffect_SliderCancel.Play();

                            action = true;
                            rumbleAmount -= 1.0f;
                            rumbleAmount = MathHelper.Clamp(rumbleAmount, 0, 10.0f);

                        }
                    }

                    // D-pad up raises sensitivity on the press edge. The clamp range is 1..10, so
                    // sensitivity can never reach 0.
                    if (gamePadState.DPad.Up == ButtonState.Pressed)
                    {
                        if (previousGamePadState.DPad.Up == ButtonState.Released)
                        {
                            if (RumbleVoiceGame.soundON && sensAmount < 10)
                                RumbleVoiceGame.soundEffect_SliderClick.Play();
                            else if (RumbleVoiceGame.soundON)
                                RumbleVoiceGame.soundEffect_SliderCancel.Play();

                            action = true;
                            sensAmount += 1.0f;
                            sensAmount = MathHelper.Clamp(sensAmount, 1, 10.0f);

                        }
                    }

                    // D-pad down lowers sensitivity. At 1 the cancel sound plays and the clamp
                    // holds the value at 1.
                    if (gamePadState.DPad.Down == ButtonState.Pressed)
                    {
                        if (previousGamePadState.DPad.Down == ButtonState.Released)
                        {
                            if (RumbleVoiceGame.soundON && sensAmount > 1)
                                RumbleVoiceGame.soundEffect_SliderClick.Play();
                            else if (RumbleVoiceGame.soundON)
                                RumbleVoiceGame.soundEffect_SliderCancel.Play();

                            action = true;
                            sensAmount -= 1.0f;
                            sensAmount = MathHelper.Clamp(sensAmount, 1, 10.0f);

                        }

                    }

                    #region VisualizationStuffz
                    //previous
                    if ((gamePadState.IsButtonDown(Buttons.LeftShoulder) && previousGamePadState.IsButtonUp(Buttons.LeftShoulder)) ||
                        (keyboardState.IsKeyDown(Keys.OemMinus) && previousKeyboardState.IsKeyUp(Keys.OemMinus)))
                    {
                        // Left shoulder or the minus key moves to the previous visualizer. At 0
                        // the cancel sound plays and the clamp keeps it at 0.
                        if (RumbleVoiceGame.soundON && currentVisualizer > 0)
                            RumbleVoiceGame.soundEffect_Click.Play();
                        else if (RumbleVoiceGame.soundON)
                            RumbleVoiceGame.soundEffect_Cancel.Play();

                        action = true;
                        currentVisualizer--;
                        currentVisualizer = MathHelper.Clamp(currentVisualizer, 0, visMAX);
                    }

                    //next

                    if ((gamePadState.IsButtonDown(Buttons.RightShoulder) && previousGamePadState.IsButtonUp(Buttons.RightShoulder)) ||
                        (keyboardState.IsKeyDown(Keys.OemPlus) && previousKeyboardState.IsKeyUp(Keys.OemPlus)))
                    {
                        // Right shoulder or the plus key advances the visualizer only outside
                        // trial mode. In trial mode it stops capture, silences the pads and opens
                        // the sell screen. Because currentVisualizer starts at 0, a trial session
                        // stays on the waveform.
                        if (RumbleVoiceGame.soundON && currentVisualizer < visMAX)
                            RumbleVoiceGame.soundEffect_Click.Play();
                        else if (RumbleVoiceGame.soundON)
                            RumbleVoiceGame.soundEffect_Cancel.Play();

                        if (!(Guide.IsTrialMode))
                        {
                            action = true;
                            currentVisualizer++;
                            currentVisualizer = MathHelper.Clamp(currentVisualizer, 0, visMAX);
                        }
                        else
                        {
                            try
                            {
                                RumbleVoiceGame.StopMicrophone();
                                for (i = 0; i < InputState.MaxInputs; i++)
                                {
                                    GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                                    RumbleVoiceGame.Controller_Counter[i] = 0;
                                }
                            }
                            catch (Exception) { }

                            ScreenManager.AddScreen(new SellScreen(), RumbleVoiceGame.controllingPlayer[0]);//PlayerOne
                            
                        }
                    }

                    #endregion

                    // X and the right stick act only while playback is on.
                    if (RumbleVoiceGame.playbackON)
                    {
                        // X toggles echo in the full game. In trial mode it stops capture,
                        // silences the pads and opens the sell screen. The click plays before the
                        // trial check, so it sounds in both cases.
                        if ((gamePadState.IsButtonDown(Buttons.X) && previousGamePadState.IsButtonUp(Buttons.X)) ||
                        (keyboardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X)))
                        {
                            if(RumbleVoiceGame.soundON)
                                RumbleVoiceGame.soundEffect_Click.Play();
                            if (!Guide.IsTrialMode)
                            {
                                action = true;
                                RumbleVoiceGame.echoON = !RumbleVoiceGame.echoON;  
                            }
                            else
                            {
                                try
                                {
                                    RumbleVoiceGame.StopMicrophone();
                                    for (i = 0; i < InputState.MaxInputs; i++)
                                    {
                                        GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                                        RumbleVoiceGame.Controller_Counter[i] = 0;
                                    }
                                }
                                catch (Exception) { }
                                ScreenManager.AddScreen(new SellScreen(), RumbleVoiceGame.controllingPlayer[0]);//PlayerOne
                            }
                            
                            
                        }
                        
                        
                        
                        // Right stick up raises pitch by one step on the crossing frame in the
                        // full game. In trial mode the same motion opens the sell screen instead.
                        if (gamePadState.ThumbSticks.Right.Y > 0)
                        {
                            if (previousGamePadState.ThumbSticks.Right.Y <= 0)
                            {
                                if (RumbleVoiceGame.soundON && pitchAmount < 10)
                                    RumbleVoiceGame.soundEffect_SliderClick.Play();
                                else if (RumbleVoiceGame.soundON)
                                    RumbleVoiceGame.soundEffect_SliderCancel.Play();
                                if (!Guide.IsTrialMode)
                                {
                                    action = true;
                                    pitchAmount += 1.0f;
                                    pitchAmount = MathHelper.Clamp(pitchAmount, 0, 10.0f);
                                }
                                else
                                {
                                    try
                                    {
                                        RumbleVoiceGame.StopMicrophone();
                                        for (i = 0; i < InputState.MaxInputs; i++)
                                        {
                                            GamePad.SetVibration((PlayerIndex)i, 0.0f, 0.0f);
                                            RumbleVoiceGame.Controller_Counter[i] = 0;
                                        }
                                    }
                                    catch (Exception) { }

                                    ScreenManager.AddScreen(new SellScreen(), RumbleVoiceGame.controllingPlayer[0]);//PlayerOne
                                }
                            }
                        }

                        // Right stick down lowers pitch with no trial check, clamped at 0.
                        if (gamePadState.ThumbSticks.Right.Y < 0)
                        {
                            if (previousGamePadState.ThumbSticks.Right.Y >= 0)
                            {
                                if (RumbleVoiceGame.soundON && pitchAmount > 0)
                                    RumbleVoiceGame.soundEffect_SliderClick.Play();
                                else if (RumbleVoiceGame.soundON)
                                    RumbleVoiceGame.soundEffect_SliderCancel.Play();

                                action = true;
                                pitchAmount -= 1.0f;
                                pitchAmount = MathHelper.Clamp(pitchAmount, 0, 10.0f);
                            }
                        }
                    }
                }
                #endregion

                // Held flags for the highlight layers. Y, the shoulders and their keys also count
                // keyboard keys, while the sticks, D-pad and X count only the gamepad.
                if (gamePadState.IsButtonDown(Buttons.Y) ||
                        keyboardState.IsKeyDown(Keys.Y))
                {
                    PlaybackButtonPressed = true;
                }else
                {
                    PlaybackButtonPressed = false;
                }
                if (gamePadState.ThumbSticks.Left.Y > 0)
                {
                    RumbleArrowUpPressed = true;
                }
                else
                {
                    RumbleArrowUpPressed = false;
                }
                if (gamePadState.ThumbSticks.Left.Y < 0)
                {
                    RumbleArrowDownPressed = true;
                }
                else
                {
                    RumbleArrowDownPressed = false;
                }
                if (gamePadState.DPad.Up == ButtonState.Pressed)
                {
                    SensArrowUpPressed = true;
                }else
                {
                    SensArrowUpPressed = false;
                }
                if (gamePadState.DPad.Down == ButtonState.Pressed)
                {
                    SensArrowDownPressed = true;
                }
                else
                {
                    SensArrowDownPressed = false;
                }
                if (gamePadState.IsButtonDown(Buttons.X))
                {
                    XButtonPressed = true;
                }
                else
                {
                    XButtonPressed = false;
                }

                if (gamePadState.IsButtonDown(Buttons.LeftShoulder) ||
                        keyboardState.IsKeyDown(Keys.OemMinus))
                {
                    VisLeftPressed = true;
                }
                else
                {
                    VisLeftPressed = false;
                }
                if (gamePadState.IsButtonDown(Buttons.RightShoulder) ||
                        keyboardState.IsKeyDown(Keys.OemPlus))
                {
                    VisRightPressed = true;
                }
                else
                {
                    VisRightPressed = false;
                }
                if (gamePadState.ThumbSticks.Right.Y > 0)
                {
                    PitchArrowUpPressed = true;
                }
                else
                {
                    PitchArrowUpPressed = false;
                }
                if (gamePadState.ThumbSticks.Right.Y < 0)
                {
                    PitchArrowDownPressed = true;
                }
                else
                {
                    PitchArrowDownPressed = false;
                }
                // Applies armed pulses. For each index it reads controllingPlayer[i], so that
                // array must have at least InputState.MaxInputs entries. The connected check uses
                // pad i, while the vibration goes to pad player.
                for (i = 0; i < InputState.MaxInputs; i++)
                {
                    int player = (int)RumbleVoiceGame.controllingPlayer[i];
                    if (GamePad.GetState((PlayerIndex)i).IsConnected && RumbleVoiceGame.activeMicrophone != null && RumbleVoiceGame.activeMicrophone.IsConnected() && RumbleVoiceGame.activeMicrophone.State == MicrophoneState.Started)
                    {

                        
                        // The counter drops by elapsed milliseconds, e.g. a 0.05 pulse minus 16.7
                        // becomes -16.65. So a pulse vibrates for one pass and is stopped and
                        // zeroed on the next.
                        if (RumbleVoiceGame.Controller_Counter[player] > 0)
                        {
                            RumbleVoiceGame.Controller_Counter[player] -= 1.0f * elapsedTime;
                            GamePad.SetVibration((PlayerIndex)player, RumbleVoiceGame.Controller_LeftAmt[player],
                                                            RumbleVoiceGame.Controller_RightAmt[player]);
                        }
                        else
                        {
                            GamePad.SetVibration((PlayerIndex)player, 0.0f, 0.0f);
                            RumbleVoiceGame.Controller_Counter[player] = 0;
                        }
                    }
                }
            }

            // Copied only at the end, so every edge test above compares against the frame before.
            previousKeyboardState = keyboardState;
            previousGamePadState = gamePadState;

            // Any action shows the overlay for another 10 seconds and restarts its fade-in.
            if (action == true)
            {
                guiVisible = 10;
                currentGUIaction = guiAction.fadeIN;
            }
            return true;
        }

        /// <summary>
        /// Arms a rumble pulse for controllingPlayer[playerIDX] and returns false without changes
        /// while the previous pulse is still counting. It only stores the strengths and duration;
        /// the vibration itself is applied by the countdown loop in HandlePlayerInput.
        /// </summary>
        public bool RumbleController(int playerIDX, float leftAMT, float rightAMT, float Duration)
        {
            #region ControllerRumble
            if (RumbleVoiceGame.Controller_Counter[(int)RumbleVoiceGame.controllingPlayer[playerIDX]] > 0)
            {
                return false;
            }

            float leftamount = 0;
            float rightamount = 0;
            if (rumbleAmount > 0)
            {
                // strength = AMT × rumbleAmount × 0.5 + 0.1 × sens. For example, AMT 0.21 with
                // rumble 1 and sens 1 gives 0.205; with rumble 10 and sens 10 it gives 2.05, which
                // is clamped to 1. With rumbleAmount 0 both strengths stay 0.
                leftamount = leftAMT * ((rumbleAmount) * .5f) + (.1f * sensAmount);
                rightamount = rightAMT * ((rumbleAmount) * .5f) + (.1f * sensAmount);
            }

            Vector2 amount = new Vector2(leftamount, rightamount);
            // Clamps both motors to the 0..1 range that SetVibration accepts.
            amount.X = MathHelper.Clamp(amount.X, 0, 1);
            amount.Y = MathHelper.Clamp(amount.Y, 0, 1);
            // Stores the duration and strengths in the per-pad arrays indexed by pad number. Even
            // a zero-strength pulse sets the counter, which blocks new pulses until it runs out.
            RumbleVoiceGame.Controller_Counter[(int)RumbleVoiceGame.controllingPlayer[playerIDX]] = Duration;
            RumbleVoiceGame.Controller_LeftAmt[(int)RumbleVoiceGame.controllingPlayer[playerIDX]] = amount.X;
            RumbleVoiceGame.Controller_RightAmt[(int)RumbleVoiceGame.controllingPlayer[playerIDX]] = amount.Y;

            #endregion
            return true;

        }

        
        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        /// 
        public override void Draw(GameTime gameTime)
        {

            // Clears to a default colour first; visualizer 0 then covers it with the background
            // and visualizer 1 clears again to black.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                               Color.CornflowerBlue, 0, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // Draws the 1280x720 background centred on screen with origin (640,360) and scale
            // 1.05, so it overhangs each edge slightly.
            if(currentVisualizer == 0)
                spriteBatch.Draw(BackgroundTexture, 
                                new Vector2(RumbleVoiceGame.fullScreen.Width/2, RumbleVoiceGame.fullScreen.Height/2), 
                                new Rectangle(0,0,1280,720), 
                                new Color(255, 255, 255, 255), 
                                0, new Vector2(640, 360),
                                1.05f, SpriteEffects.None, 0);
            if(currentVisualizer == 1)
                ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                               Color.Black, 0, 0);



            // The batch is closed here because each visualizer method opens and closes its own
            // batch.
            spriteBatch.End();
            switch (currentVisualizer)
            {
                case 0:
                    DrawWaveform(spriteBatch, RumbleVoiceGame.font);
                    break;
                case 1:
                    DrawSoundGlobe(spriteBatch, RumbleVoiceGame.font);
                    break;
                case 2:
                    DrawTalkingCat(spriteBatch, RumbleVoiceGame.font);
                    break;
                case 3:
                    DrawTalkingTurtle(spriteBatch, RumbleVoiceGame.font);
                    break;
                default:
                    break;
            }

            // Fixed horizontal shift for the left-column rumble and sensitivity labels.
            const float transitionOffset = 32;

            // The fade advances in Draw using Update's elapsed time. fadeIN adds the truncated
            // milliseconds until guiFade reaches 255, then spends guiVisible seconds opaque before
            // switching to fadeOUT. fadeOUT subtracts until guiFade is no longer positive.
            switch (currentGUIaction)
            {
                case guiAction.fadeIN:
                    if (guiFade < 255)
                    {
                        guiFade += (byte)(1.0f * elapsedTime);
                    }
                    else
                    {
                        

                        guiVisible -= 1.0f * (elapsedTime / 1000.0f);
                        if (guiVisible <= 0)
                        {
                            currentGUIaction = guiAction.fadeOUT;
                        }
                    }
                    break;
                case guiAction.fadeOUT:
                    if (guiFade > 0)
                    {
                        guiFade -= (byte)(1.0f * elapsedTime);
                    }

                    break;
                default:
                    break;
            }
            // With no microphone, a two-line message is drawn at the top-left of the safe area,
            // with a black copy offset by one pixel. guiFade is zeroed so the settings overlay
            // stays hidden.
            if (RumbleVoiceGame.activeMicrophone == null || !RumbleVoiceGame.activeMicrophone.IsConnected())
            {

                spriteBatch.Begin();
                spriteBatch.DrawString(RumbleVoiceGame.font, "Microphone is disconnected,\nplease reconnect to continue.", new Vector2(RumbleVoiceGame.safeBounds.Left,RumbleVoiceGame.safeBounds.Top), Color.White);
                spriteBatch.DrawString(RumbleVoiceGame.font, "Microphone is disconnected,\nplease reconnect to continue.", new Vector2(RumbleVoiceGame.safeBounds.Left, RumbleVoiceGame.safeBounds.Top)+ new Vector2(1,1), Color.Black);
                spriteBatch.End();
                guiFade = 0;
            }

            // Every overlay layer below uses guiFade as its alpha, so they all fade together.
            if (guiFade > 0)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(guiTexture, 
                                 new Vector2(RumbleVoiceGame.fullScreen.Width/2, RumbleVoiceGame.fullScreen.Height/2), 
                                 new Rectangle(0,0,1280,720), 
                                 new Color(255, 255, 255, guiFade), 
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);

                // Vis change

                if (RumbleArrowUpPressed)
                {
                    // The highlight layers share the overlay's full-screen transform, so each
                    // lines up with its control in the GUI image.
                    spriteBatch.Draw(RumbleArrowUpSelectedTexture,
                                 new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                 new Rectangle(0, 0, 1280, 720),
                                 new Color(255, 255, 255, guiFade),
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);
                }
                if (RumbleArrowDownPressed)
                {
                    spriteBatch.Draw(RumbleArrowDownSelectedTexture,
                                 new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                 new Rectangle(0, 0, 1280, 720),
                                 new Color(255, 255, 255, guiFade),
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);
                }
                if (SensArrowUpPressed)
                {
                    spriteBatch.Draw(SensArrowUpSelectedTexture,
                                 new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                 new Rectangle(0, 0, 1280, 720),
                                 new Color(255, 255, 255, guiFade),
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);
                }
                if (SensArrowDownPressed)
                {
                    spriteBatch.Draw(SensArrowDownSelectedTexture,
                                 new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                 new Rectangle(0, 0, 1280, 720),
                                 new Color(255, 255, 255, guiFade),
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);
                }

                if (VisLeftPressed)
                {
                    spriteBatch.Draw(VisLeftSelectedTexture,
                                 new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                 new Rectangle(0, 0, 1280, 720),
                                 new Color(255, 255, 255, guiFade),
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);
                }

                if (VisRightPressed)
                {
                    spriteBatch.Draw(VisRightSelectedTexture,
                                 new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                 new Rectangle(0, 0, 1280, 720),
                                 new Color(255, 255, 255, guiFade),
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);
                }
  
                // The playback panel and its highlights appear only while playback is on.
                if (RumbleVoiceGame.playbackON)
                {
                    //More gui things
                    spriteBatch.Draw(gui2Texture,
                                 new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                 new Rectangle(0, 0, 1280, 720),
                                 new Color(255, 255, 255, guiFade),
                                 0, new Vector2(640, 360),
                                 1, SpriteEffects.None, 0);

                    if (XButtonPressed)
                    {
                        spriteBatch.Draw(XSelectedTexture,
                                     new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                     new Rectangle(0, 0, 1280, 720),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(640, 360),
                                     1, SpriteEffects.None, 0);
                    }
                    if (PitchArrowUpPressed)
                    {
                        spriteBatch.Draw(PitchArrowUpSelectedTexture,
                                     new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                     new Rectangle(0, 0, 1280, 720),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(640, 360),
                                     1, SpriteEffects.None, 0);
                    }
                    if (PitchArrowDownPressed)
                    {
                        spriteBatch.Draw(PitchArrowDownSelectedTexture,
                                     new Vector2(RumbleVoiceGame.fullScreen.Width / 2, RumbleVoiceGame.fullScreen.Height / 2),
                                     new Rectangle(0, 0, 1280, 720),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(640, 360),
                                     1, SpriteEffects.None, 0);
                    }
                }

                // The record prompt shows "start" while the microphone is stopped and "stop" while
                // it is started; any other microphone state shows neither.
                if (RumbleVoiceGame.activeMicrophone != null && RumbleVoiceGame.activeMicrophone.IsConnected())
                {

                    if (RumbleVoiceGame.activeMicrophone.IsConnected() && RumbleVoiceGame.activeMicrophone.State == MicrophoneState.Stopped)
                    {
                        spriteBatch.Draw(aToBeginTexture,
                                     new Vector2(76, 52),
                                     new Rectangle(0, 0, 400, 80),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(0, 0),
                                     1, SpriteEffects.None, 0);
                    }
                    else if (RumbleVoiceGame.activeMicrophone.IsConnected() && RumbleVoiceGame.activeMicrophone.State == MicrophoneState.Started)
                    {
                        

                        spriteBatch.Draw(bToStopTexture,
                                     new Vector2(76, 52),
                                     new Rectangle(0, 0, 400, 80),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(0, 0),
                                     1, SpriteEffects.None, 0);
                    }

                    // The enabled and disabled playback images share one spot, and the Y highlight
                    // is drawn over whichever one is shown.
                    if (RumbleVoiceGame.playbackON)
                    {
                        spriteBatch.Draw(playbackEnabledTexture,
                                     new Vector2(76, 120),
                                     new Rectangle(0, 0, 400, 80),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(0, 0),
                                     1, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(playbackDisabledTexture,
                                     new Vector2(76, 120),
                                     new Rectangle(0, 0, 400, 80),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(0, 0),
                                     1, SpriteEffects.None, 0);
                    }

                    if(PlaybackButtonPressed)
                    {

                        spriteBatch.Draw(PlaybackSelectedTexture,
                                     new Vector2(76, 120),
                                     new Rectangle(0, 0, 400, 80),
                                     new Color(255, 255, 255, guiFade),
                                     0, new Vector2(0, 0),
                                     1, SpriteEffects.None, 0);
                    }



                }

                // Counters

                spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Rumble : {0}%",((rumbleAmount) * 10f)),
                                       new Vector2(145f + transitionOffset, 285) + new Vector2(-3, -3), Color.Black);
                // Percent is the setting times 10, e.g. rumble 3 shows "30%". A black copy offset
                // by (-3,-3) is drawn first as a shadow.
                spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Rumble : {0}%", ((rumbleAmount) * 10f)),
                                       new Vector2(145f + transitionOffset, 285), Color.White);

                

                // The hint sits one small-font line plus 32 pixels below the value.
                spriteBatch.DrawString(RumbleVoiceGame.smallFont, string.Format("(How strong the controller rumble is)"),
                                       new Vector2(145f + transitionOffset, 285 + RumbleVoiceGame.smallFont.LineSpacing + 32) + new Vector2(-3, -3), Color.Black);
                spriteBatch.DrawString(RumbleVoiceGame.smallFont, string.Format("(How strong the controller rumble is)"),
                                       new Vector2(145f + transitionOffset, 285 + RumbleVoiceGame.smallFont.LineSpacing + 32), Color.White);

                // Sens 

                spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Sound sensitivity : {0}%", ((sensAmount) * 10f)),
                                       new Vector2(145f + transitionOffset, 500) + new Vector2(-3, -3), Color.Black);
                // Sensitivity shows 10% to 100%, since it ranges from 1 to 10.
                spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Sound sensitivity : {0}%", ((sensAmount) * 10f)),
                                       new Vector2(145f + transitionOffset, 500), Color.White);

               

                spriteBatch.DrawString(RumbleVoiceGame.smallFont, string.Format("(How sensitive the microphone is)"),
                                       new Vector2(145f + transitionOffset, 500 + RumbleVoiceGame.smallFont.LineSpacing + 32) + new Vector2(-3, -3), Color.Black);
                spriteBatch.DrawString(RumbleVoiceGame.smallFont, string.Format("(How sensitive the microphone is)"),
                                       new Vector2(145f + transitionOffset, 500 + RumbleVoiceGame.smallFont.LineSpacing + 32), Color.White);

                // PBStuff Area

                if (RumbleVoiceGame.playbackON)
                {
                    // The echo line uses a white shadow with black text on top, the reverse of the
                    // other labels.
                    spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Echo : {0}", RumbleVoiceGame.echoON),
                                       new Vector2(915, 160) + new Vector2(-3, -3), Color.White);
                    spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Echo : {0}", RumbleVoiceGame.echoON),
                                           new Vector2(915, 160), Color.Black);

                    // Pitch

                    spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Pitch : {0} %", ((pitchAmount) * 10f)),
                                           new Vector2(940f, 285) + new Vector2(-3, -3), Color.Black);
                    // Pitch shows 0% to 100% in steps of 10.
                    spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Pitch : {0} %", ((pitchAmount) * 10f)),
                                           new Vector2(940f, 285), Color.White);


                    
                    spriteBatch.DrawString(RumbleVoiceGame.smallFont, string.Format("(Change your voice)"),
                                           new Vector2(940f, 285 + RumbleVoiceGame.smallFont.LineSpacing + 32) + new Vector2(-3, -3), Color.Black);
                    spriteBatch.DrawString(RumbleVoiceGame.smallFont, string.Format("(Change your voice)"),
                                           new Vector2(940f, 285 + RumbleVoiceGame.smallFont.LineSpacing + 32), Color.White);
                    
                }
                
                // The labels follow the Draw dispatch order; index 1, drawn by DrawSoundGlobe, is
                // labelled "Musical notes".
                string vtext = "Visualizer Text";
                switch (currentVisualizer)
                {
                    case 0:
                        vtext = "Waveform";
                        break;
                    case 1:
                        vtext = "Musical notes";
                        break;
                    case 2:
                        vtext = "Talking Cat";
                        break;
                    case 3:
                        vtext = "Talking Turtle";
                        break;
                    default:
                        break;
                }

                

                // Half the text size is used to centre the label horizontally, 32 pixels above the
                // bottom of the safe area.
                Vector2 stringSize = RumbleVoiceGame.font.MeasureString(
                        string.Format("Visualization : {0}",vtext)) * 0.5f;

                spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Visualization : {0}",
                            vtext),
                            new Vector2(RumbleVoiceGame.fullScreen.Width / 2 - stringSize.X, RumbleVoiceGame.safeBounds.Bottom - 32) + new Vector2(-3, -3),
                            Color.White);
                spriteBatch.DrawString(RumbleVoiceGame.font, string.Format("Visualization : {0}",
                    vtext),
                    new Vector2(RumbleVoiceGame.fullScreen.Width / 2 - stringSize.X, RumbleVoiceGame.safeBounds.Bottom - 32),
                    Color.Black);

                spriteBatch.End();
            }
                

            // While the screen is transitioning, the finished frame is darkened so it fades in and
            // out.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Recomputes every vertex from the echo buffer and draws them as one line strip.
        /// vertexPosColor must hold at least echoBuffer.Length/2 entries, and the strip uses Length
        /// - 1 segments.
        /// </summary>
        public static void DrawWaveform(SpriteBatch spriteBatch, SpriteFont font)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            if (RumbleVoiceGame.echoBuffer != null)
            {
                int echoSnapshotSamples = RumbleVoiceGame.echoBuffer.Length / 2;
                for (int i = 0; i < RumbleVoiceGame.echoBuffer.Length; i += 2)
                {
                    int index = i / 2;

                    // Map data onto the display, though only the first part if we didn't
                    // fill the entire window.

                    RumbleVoiceGame.vertexPosColor[index].Position.X = index * ((float)RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Width / echoSnapshotSamples);
                    RumbleVoiceGame.vertexPosColor[index].Position.Y = (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2) - (RumbleVoiceGame.ReadSample(RumbleVoiceGame.echoBuffer, i) / 32767.0f) * (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2);

                    float yPos = RumbleVoiceGame.vertexPosColor[index].Position.Y * .01f;

                    Color myColor = Color.White;
                    // The colour bands are symmetric about 3.5 on the yPos scale: red below 2,
                    // orange to 2.5, green to 3, blue from 3 to 4, green to 4.5, orange to 5, red
                    // beyond. Silence on a 720-pixel viewport (3.6) is blue.
                    if (Math.Abs(yPos) < 2)
                    {
                        myColor = Color.Red;
                    }
                    if (Math.Abs(yPos) >= 2 && Math.Abs(yPos) < 2.5)
                    {
                        myColor = Color.Orange;
                    }
                    if (Math.Abs(yPos) >= 2.5 && Math.Abs(yPos) < 3)
                    {
                        myColor = Color.Green;
                    }
                    if (Math.Abs(yPos) >= 3 && Math.Abs(yPos) < 3.5)
                    {
                        myColor = Color.Blue;
                    }
                    if (Math.Abs(yPos) >= 3.5 && Math.Abs(yPos) < 4)
                    {
                        myColor = Color.Blue;
                    }
                    if (Math.Abs(yPos) >= 4 && Math.Abs(yPos) < 4.5)
                    {
                        myColor = Color.Green;
                    }
                    if (Math.Abs(yPos) >= 4.5 && Math.Abs(yPos) < 5)
                    {
                        myColor = Color.Orange;
                    }
                    if (Math.Abs(yPos) >= 5)
                    {
                        myColor = Color.Red;
                    }

                    RumbleVoiceGame.vertexPosColor[index].Color = myColor;


                }

                // Display this waveform.

                RumbleVoiceGame.effect.VertexColorEnabled = true;
                // The effect's first pass is applied with vertex colours on, so the per-vertex
                // band colours reach the screen.
                RumbleVoiceGame.effect.CurrentTechnique.Passes[0].Apply();
                RumbleVoiceGame.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, RumbleVoiceGame.vertexPosColor, 0, RumbleVoiceGame.vertexPosColor.Length - 1);
            }

            spriteBatch.End();

        }
        /// <summary>
        /// While the shared list holds fewer than 500 notes, each call adds 100, so it fills in
        /// five calls. It then moves and draws every note once, using only the first sample of the
        /// buffer.
        /// </summary>
        public static void DrawSoundGlobe(SpriteBatch spriteBatch, SpriteFont font)
        {
            Random random = new Random();
            if (RumbleVoiceGame.musicNotes.Count < 500)
            {
                for (int i = 0; i < 100; i++)
                {
                    MusicNote musicnote = new MusicNote();
                    // A random start heading from 0 to 359, which Math.Sin and Math.Cos later read
                    // as radians.
                    musicnote.direction = random.Next(0, 360);

                    float massADD = 1;
                    if (i < 25)
                    {
                        musicnote.color = Color.Green;
                        musicnote.position = new Vector2(random.Next(RumbleVoiceGame.fullScreen.Width), random.Next(RumbleVoiceGame.fullScreen.Height));
                        musicnote.texture = music_note_1_Texture;

                        // Random.Next excludes its upper bound, so Next(3,4) is always 3. The mass
                        // is 1 + 3 minus a value from 0 to 1, giving 3 to 4. The clamp makes the
                        // subtraction exactly 1 about half the time.
                        musicnote.Mass = massADD + random.Next(3, 4);
                        musicnote.Mass -= MathHelper.Clamp((float)random.NextDouble() * 2f, 0, 1);
                    }
                    if (i >= 25 && i < 50)
                    {
                        musicnote.color = Color.Blue;
                        musicnote.position = new Vector2(random.Next(RumbleVoiceGame.fullScreen.Width), random.Next(RumbleVoiceGame.fullScreen.Height));
                        musicnote.texture = music_note_2_Texture;

                        musicnote.Mass = massADD + random.Next(3, 4);
                        musicnote.Mass -= MathHelper.Clamp((float)random.NextDouble() * 2f, 0, 1);
                    }
                    if (i >= 50 && i < 75)
                    {
                        musicnote.color = Color.Orange;
                        musicnote.position = new Vector2(random.Next(RumbleVoiceGame.fullScreen.Width), random.Next(RumbleVoiceGame.fullScreen.Height));
                        musicnote.texture = music_note_3_Texture;

                        // Next(2,3) is always 2, so orange notes get mass 2 to 3, lighter than the
                        // other groups.
                        musicnote.Mass = massADD + random.Next(2, 3);
                        musicnote.Mass -= MathHelper.Clamp((float)random.NextDouble() * 2f, 0, 1);
                    }
                    if (i >= 75)
                    {
                        musicnote.color = Color.Red;
                        musicnote.position = new Vector2(random.Next(RumbleVoiceGame.fullScreen.Width), random.Next(RumbleVoiceGame.fullScreen.Height));
                        musicnote.texture = music_note_4_Texture;

                        // Next(3,3) returns 3 because equal bounds return the lower one, giving
                        // the same 3 to 4 range as the green and blue notes.
                        musicnote.Mass = massADD + random.Next(3, 3);
                        musicnote.Mass -= MathHelper.Clamp((float)random.NextDouble() * 2f, 0, 1);
                    }

                    // The mass is kept within 0..4. It sets the constant downward drift applied
                    // further down.
                    musicnote.Mass = MathHelper.Clamp(musicnote.Mass, 0, 4);

                    RumbleVoiceGame.musicNotes.Add(musicnote);
                }
            }

            // directionToHead

            if (timeTillChangeDirection > 0)
            {
                // Counts down in seconds using the game's own elapsedTime, not this screen's
                // field. When it expires, the next call picks a new 0..3 second wait and a new
                // shared heading.
                timeTillChangeDirection -= 1.0f * (RumbleVoiceGame.elapsedTime / 1000);
            }
            else
            {
                timeTillChangeDirection = random.Next(0, 4);
                directionToHead = random.Next(0, 360);
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // The background is drawn at the top-left at its natural size, under the notes.
            spriteBatch.Draw(music_note_background_Texture, new Vector2(0, 0), Color.White);




            if (RumbleVoiceGame.echoBuffer != null)
            {
                int echoSnapshotSamples = RumbleVoiceGame.echoBuffer.Length / 2;
                for (int i = 0; i < RumbleVoiceGame.echoBuffer.Length; i += 2)
                {
                    int index = i / 2;

                    // Map data onto the display, though only the first part if we didn't
                    // fill the entire window.

                    RumbleVoiceGame.vertexPosColor[index].Position.X = index * ((float)RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Width / echoSnapshotSamples);
                    RumbleVoiceGame.vertexPosColor[index].Position.Y = (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2) - (RumbleVoiceGame.ReadSample(RumbleVoiceGame.echoBuffer, i) / 32767.0f) * (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2);

                    float yPos = RumbleVoiceGame.vertexPosColor[index].Position.Y * .01f;

                    float newMass = 0;
                    // Bands on the yPos scale give a push strength: 0 near 3 to 4, where silence
                    // sits on a 720-pixel viewport, rising to 3 at the extremes. Louder samples
                    // push notes harder.
                    if (Math.Abs(yPos) < 2)
                    {
                        newMass = 3;
                    }
                    if (Math.Abs(yPos) >= 2 && Math.Abs(yPos) < 2.5)
                    {
                        newMass = 2;
                    }
                    if (Math.Abs(yPos) >= 2.5 && Math.Abs(yPos) < 3)
                    {
                        newMass = 1;
                    }
                    if (Math.Abs(yPos) >= 3 && Math.Abs(yPos) < 3.5)
                    {
                        newMass = 0;
                    }
                    if (Math.Abs(yPos) >= 3.5 && Math.Abs(yPos) < 4)
                    {
                        newMass = 0;
                    }
                    if (Math.Abs(yPos) >= 4 && Math.Abs(yPos) < 4.5)
                    {
                        newMass = 1;
                    }
                    if (Math.Abs(yPos) >= 4.5 && Math.Abs(yPos) < 5)
                    {
                        newMass = 2;
                    }
                    if (Math.Abs(yPos) >= 5)
                    {
                        newMass = 3;
                    }


                    for (int i2 = 0; i2 < RumbleVoiceGame.musicNotes.Count; i2++)
                    {
                        // The target scale grows with height above the safe-area bottom: 0 at the
                        // bottom and 1 at 360 pixels above it, up to 2 at 720 pixels.
                        float wantedScale = MathHelper.Lerp(0, 2, ((RumbleVoiceGame.safeBounds.Bottom) - RumbleVoiceGame.musicNotes[i2].position.Y) / 720.0f);



                        // Scale moves toward the target by 0.005 per millisecond. Alpha follows
                        // the clamped scale: growing notes get 127 to 255, shrinking notes get 127
                        // down to 0, so a shrinking note near scale 1 is almost invisible.
                        if (RumbleVoiceGame.musicNotes[i2].scale < wantedScale)
                        {
                            RumbleVoiceGame.musicNotes[i2].scale += 0.005f * (RumbleVoiceGame.elapsedTime);
                            float transparency = MathHelper.Lerp(0, 255, MathHelper.Clamp(RumbleVoiceGame.musicNotes[i2].scale, 0.5f, 1));
                            RumbleVoiceGame.musicNotes[i2].color.A = (byte)transparency;
                        }
                        if (RumbleVoiceGame.musicNotes[i2].scale > wantedScale)
                        {
                            RumbleVoiceGame.musicNotes[i2].scale -= 0.005f * (RumbleVoiceGame.elapsedTime);
                            float transparency = MathHelper.Lerp(255, 0, MathHelper.Clamp(RumbleVoiceGame.musicNotes[i2].scale, 0.5f, 1f));
                            RumbleVoiceGame.musicNotes[i2].color.A = (byte)transparency;
                        }

                        // Notes are pushed only while the microphone is recording; otherwise they
                        // only drift down.
                        if (RumbleVoiceGame.activeMicrophone.IsConnected() && RumbleVoiceGame.activeMicrophone.State == MicrophoneState.Started)
                        {
                            // Momentum gains (newMass × 0.55 + sens × 0.05) per ms and loses 0.001
                            // per ms. For example, newMass 0 and sens 1 over 16.7 ms add about
                            // 0.82. It is clamped to 0..10 afterwards.
                            RumbleVoiceGame.musicNotes[i2].momentum += (newMass * .55f + sensAmount * .05f) * RumbleVoiceGame.elapsedTime;
                            RumbleVoiceGame.musicNotes[i2].momentum -= .001f * RumbleVoiceGame.elapsedTime;

                            // A note in the top 64-pixel band stops and takes the shared heading,
                            // so notes there regroup in one direction. Notes touching the bottom
                            // band or a side pick a random new heading.
                            if (RumbleVoiceGame.musicNotes[i2].position.Y <= RumbleVoiceGame.safeBounds.Top + 64)
                            {
                                RumbleVoiceGame.musicNotes[i2].momentum = 0;
                                RumbleVoiceGame.musicNotes[i2].direction = directionToHead;

                            }
                            if (RumbleVoiceGame.musicNotes[i2].position.Y >= RumbleVoiceGame.safeBounds.Bottom - 64)
                            {
                                RumbleVoiceGame.musicNotes[i2].direction = random.Next(0, 360);
                            }
                            if (RumbleVoiceGame.musicNotes[i2].position.X <= RumbleVoiceGame.safeBounds.Left)
                            {
                                RumbleVoiceGame.musicNotes[i2].direction = random.Next(0, 360);
                            }
                            if (RumbleVoiceGame.musicNotes[i2].position.X >= RumbleVoiceGame.safeBounds.Right - 45)
                            {
                                RumbleVoiceGame.musicNotes[i2].direction = random.Next(0, 360);
                            }

                            RumbleVoiceGame.musicNotes[i2].momentum = MathHelper.Clamp(RumbleVoiceGame.musicNotes[i2].momentum, 0, 10);
                            Vector2 myPosition = RumbleVoiceGame.musicNotes[i2].position;
                            float myMomentum = RumbleVoiceGame.musicNotes[i2].momentum;
                            // Moves along the heading: X grows with sin and Y shrinks with cos, so
                            // a heading of 0 points straight up.
                            myPosition.X += (float)(Math.Sin(RumbleVoiceGame.musicNotes[i2].direction) * myMomentum);
                            myPosition.Y -= (float)(Math.Cos(RumbleVoiceGame.musicNotes[i2].direction) * myMomentum);
                            RumbleVoiceGame.musicNotes[i2].position = myPosition;
                        }


                        // Constant fall of mass × 0.025 per ms, e.g. mass 3 over 16.7 ms moves
                        // about 1.25 pixels down. It applies whether or not the microphone is
                        // recording.
                        float massToAdd = (RumbleVoiceGame.musicNotes[i2].Mass * .025f) * RumbleVoiceGame.elapsedTime;
                        RumbleVoiceGame.musicNotes[i2].position.Y += massToAdd;
                        // Notes spin only above the bottom 64-pixel band, so notes resting at the
                        // bottom stop rotating.
                        if (RumbleVoiceGame.musicNotes[i2].position.Y < RumbleVoiceGame.safeBounds.Bottom - 64)
                        {
                            RumbleVoiceGame.musicNotes[i2].rotation += 0.005f * (RumbleVoiceGame.elapsedTime);
                        }


                        // Keeps every note inside the safe area after all moves.
                        RumbleVoiceGame.musicNotes[i2].position = Vector2.Clamp(RumbleVoiceGame.musicNotes[i2].position, new Vector2(RumbleVoiceGame.safeBounds.Left, RumbleVoiceGame.safeBounds.Top), new Vector2(RumbleVoiceGame.safeBounds.Right, RumbleVoiceGame.safeBounds.Bottom));


                        // Draws the 64x64 source rotated and scaled about its centre.
                        spriteBatch.Draw(RumbleVoiceGame.musicNotes[i2].texture, RumbleVoiceGame.musicNotes[i2].position, new Rectangle(0, 0, 64, 64), RumbleVoiceGame.musicNotes[i2].color, RumbleVoiceGame.musicNotes[i2].rotation, new Vector2(64 / 2, 64 / 2), RumbleVoiceGame.musicNotes[i2].scale, SpriteEffects.None, 0);
                    }
                    // Ends the sample loop after its first pass, so only the first sample of the
                    // buffer drives the notes.
                    break;
                }
            }


            spriteBatch.End();
        }
        /// <summary>
        /// Draws one mouth layer chosen from the first sample of the buffer, plus a blink layer
        /// when due. It also writes a band colour into the first shared vertex but draws no line.
        /// </summary>
        public static void DrawTalkingCat(SpriteBatch spriteBatch, SpriteFont font)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            if (RumbleVoiceGame.echoBuffer != null)
            {
                int echoSnapshotSamples = RumbleVoiceGame.echoBuffer.Length / 2;
                for (int i = 0; i < RumbleVoiceGame.echoBuffer.Length; i += 2)
                {
                    int index = i / 2;

                    // Map data onto the display, though only the first part if we didn't
                    // fill the entire window.

                    RumbleVoiceGame.vertexPosColor[index].Position.X = index * ((float)RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Width / echoSnapshotSamples);
                    RumbleVoiceGame.vertexPosColor[index].Position.Y = (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2) - (RumbleVoiceGame.ReadSample(RumbleVoiceGame.echoBuffer, i) / 32767.0f) * (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2);

                    float yPos = RumbleVoiceGame.vertexPosColor[index].Position.Y * .01f;

                    Color myColor = Color.White;
                    if (Math.Abs(yPos) < 2)
                    {
                        myColor = Color.Red;
                    }
                    if (Math.Abs(yPos) >= 2 && Math.Abs(yPos) < 2.5)
                    {
                        myColor = Color.Orange;
                    }
                    if (Math.Abs(yPos) >= 2.5 && Math.Abs(yPos) < 3)
                    {
                        myColor = Color.Green;
                    }
                    if (Math.Abs(yPos) >= 3 && Math.Abs(yPos) < 3.5)
                    {
                        myColor = Color.Blue;
                    }
                    if (Math.Abs(yPos) >= 3.5 && Math.Abs(yPos) < 4)
                    {
                        myColor = Color.Blue;
                    }
                    if (Math.Abs(yPos) >= 4 && Math.Abs(yPos) < 4.5)
                    {
                        myColor = Color.Green;
                    }
                    if (Math.Abs(yPos) >= 4.5 && Math.Abs(yPos) < 5)
                    {
                        myColor = Color.Orange;
                    }
                    if (Math.Abs(yPos) >= 5)
                    {
                        myColor = Color.Red;
                    }


                    RumbleVoiceGame.vertexPosColor[index].Color = myColor;

                    // Higher sensitivity shifts the mouth bands down by 0.01 × sens, e.g. 0.1 at
                    // sens 10.
                    float threshold = 0.01f * sensAmount;

                    // With sens 1 the mouth is closed for yPos between 3.49 and 3.69, half open
                    // from 3.69 to 3.89, and open otherwise. Silence on a 720-pixel viewport (3.6)
                    // therefore shows a closed mouth.
                    if (yPos > 3.5 - threshold && yPos < 3.7 - threshold)
                    {
                        spriteBatch.Draw(talkingCat_MouthClosedTexture, new Vector2(0, 0), Color.White);
                    }
                    else if (yPos >= 3.7 - threshold && yPos < 3.9 - threshold)
                    {
                        spriteBatch.Draw(talkingCat_MouthHalfOpenTexture, new Vector2(0, 0), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(talkingCat_MouthOpenTexture, new Vector2(0, 0), Color.White);
                    }
                    // The blink layer stays up from when the countdown reaches 0 until it passes
                    // -0.15. Then it is reseeded to a whole number of seconds from 1 to 9.
                    if (TimeTillCatNextBlink <= 0)
                    {
                        spriteBatch.Draw(talkingCat_BlinkTexture, new Vector2(0, 0), Color.White);
                        if (TimeTillCatNextBlink < -.15f)
                        {
                            Random random = new Random();
                            TimeTillCatNextBlink = (random.Next(1, 10));
                        }
                    }
                    // Only the first sample is used, and only one mouth layer is drawn per call.
                    break;
                }
            }

            spriteBatch.End();

        }

        /// <summary>
        /// Same flow as the cat with the turtle's textures: one mouth layer chosen from the first
        /// sample, and a blink when due.
        /// </summary>
        public static void DrawTalkingTurtle(SpriteBatch spriteBatch, SpriteFont font)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            if (RumbleVoiceGame.echoBuffer != null)
            {
                int echoSnapshotSamples = RumbleVoiceGame.echoBuffer.Length / 2;
                for (int i = 0; i < RumbleVoiceGame.echoBuffer.Length; i += 2)
                {
                    int index = i / 2;

                    // Map data onto the display, though only the first part if we didn't
                    // fill the entire window.

                    RumbleVoiceGame.vertexPosColor[index].Position.X = index * ((float)RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Width / echoSnapshotSamples);
                    RumbleVoiceGame.vertexPosColor[index].Position.Y = (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2) - (RumbleVoiceGame.ReadSample(RumbleVoiceGame.echoBuffer, i) / 32767.0f) * (RumbleVoiceGame.graphics.GraphicsDevice.Viewport.Height / 2);

                    float yPos = RumbleVoiceGame.vertexPosColor[index].Position.Y * .01f;

                    Color myColor = Color.White;
                    if (Math.Abs(yPos) < 2)
                    {
                        myColor = Color.Red;
                    }
                    if (Math.Abs(yPos) >= 2 && Math.Abs(yPos) < 2.5)
                    {
                        myColor = Color.Orange;
                    }
                    if (Math.Abs(yPos) >= 2.5 && Math.Abs(yPos) < 3)
                    {
                        myColor = Color.Green;
                    }
                    if (Math.Abs(yPos) >= 3 && Math.Abs(yPos) < 3.5)
                    {
                        myColor = Color.Blue;
                    }
                    if (Math.Abs(yPos) >= 3.5 && Math.Abs(yPos) < 4)
                    {
                        myColor = Color.Blue;
                    }
                    if (Math.Abs(yPos) >= 4 && Math.Abs(yPos) < 4.5)
                    {
                        myColor = Color.Green;
                    }
                    if (Math.Abs(yPos) >= 4.5 && Math.Abs(yPos) < 5)
                    {
                        myColor = Color.Orange;
                    }
                    if (Math.Abs(yPos) >= 5)
                    {
                        myColor = Color.Red;
                    }


                    RumbleVoiceGame.vertexPosColor[index].Color = myColor;

                    float threshold = 0.01f * sensAmount;

                    // Uses the same mouth bands as the cat, shifted by 0.01 × sens.
                    if (yPos > 3.5 - threshold && yPos < 3.7 - threshold)
                    {
                        spriteBatch.Draw(talkingTurtle_MouthClosedTexture, new Vector2(0, 0), Color.White);
                    }
                    else if (yPos >= 3.7 - threshold && yPos < 3.9 - threshold)
                    {
                        spriteBatch.Draw(talkingTurtle_MouthHalfOpenTexture, new Vector2(0, 0), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(talkingTurtle_MouthOpenTexture, new Vector2(0, 0), Color.White);
                    }

                    // The turtle's blink wait is reseeded to 3 to 9 seconds, longer at the low end
                    // than the cat's 1 to 9.
                    if (TimeTillTurtleNextBlink <= 0)
                    {
                        spriteBatch.Draw(talkingTurtle_BlinkTexture, new Vector2(0, 0), Color.White);
                        if (TimeTillTurtleNextBlink < -.15f)
                        {
                            Random random = new Random();
                            TimeTillTurtleNextBlink = (random.Next(3, 10));
                        }
                    }

                    // Leaves the loop after the first sample, as in the cat.
                    break;
                }
            }

            spriteBatch.End();
        }
        #endregion
    }
}
