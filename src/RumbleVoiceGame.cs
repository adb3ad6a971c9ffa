using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
namespace RumbleVoice
{
    /// <summary>
    /// The game: holds the state that the screens share, captures the microphone and plays the
    /// voice back.
    /// </summary>
    public class RumbleVoiceGame : Game
    {
        #region Fields

        public static GraphicsDeviceManager graphics;
        public static SpriteFont font;
        public static SpriteFont smallFont;

        /// <summary>
        /// Draws the waveform; its projection is in pixels, 0,0 top left.
        /// </summary>
        public static BasicEffect effect;

        /// <summary>
        /// The viewport's bounds and its title-safe area.
        /// </summary>
        public static Rectangle fullScreen;
        public static Rectangle safeBounds;

        /// <summary>
        /// Milliseconds of the last frame, set each Update.
        /// </summary>
        public static float elapsedTime;

        public static List<MusicNote> musicNotes = new List<MusicNote>();

        /// <summary>
        /// The pads by player; GameplayScreen indexes the pulse arrays through it, so it holds all
        /// four.
        /// </summary>
        public static PlayerIndex[] controllingPlayer = { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };

        /// <summary>
        /// The rumble pulse of each pad: time left and motor strengths.
        /// </summary>
        public static float[] Controller_Counter = new float[InputState.MaxInputs];
        public static float[] Controller_LeftAmt = new float[InputState.MaxInputs];
        public static float[] Controller_RightAmt = new float[InputState.MaxInputs];

        public static SoundEffect soundEffect_Click;
        public static SoundEffect soundEffect_MenuClick;
        public static SoundEffect soundEffect_SliderClick;
        public static SoundEffect soundEffect_SliderCancel;
        public static SoundEffect soundEffect_Cancel;

        public static bool soundON = true;
        public static bool rumbleON = true;
        public static bool playbackON = false;
        public static bool echoON = false;
        public static bool wasRecordingStarted = false;
        public static bool wasJustPaused = false;
        public static bool SellScreenOpen = false;
        public static bool mainMenuShown = false;

        #region Microphone

        /// <summary>
        /// The default microphone, looked for again while there is none.
        /// </summary>
        public static Microphone activeMicrophone;

        /// <summary>
        /// The latest captured samples, 16-bit little-endian mono, one buffer duration long.
        /// </summary>
        public static byte[] echoBuffer;

        /// <summary>
        /// One vertex per sample of echoBuffer.
        /// </summary>
        public static VertexPositionColor[] vertexPosColor;

        /// <summary>
        /// What the microphone hands over on each BufferReady.
        /// </summary>
        static byte[] micBuffer;

        /// <summary>
        /// Plays the captured voice back while playbackON is true.
        /// </summary>
        internal static DynamicSoundEffectInstance playback;

        #endregion

        ScreenManager screenManager;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public RumbleVoiceGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.DoubleTap;
        }

        /// <summary>
        /// Loads the fonts and sounds and sets up the screen bounds and the waveform effect.
        /// </summary>
        protected override void LoadContent()
        {
            font = Content.Load<SpriteFont>("MyFont");
            smallFont = Content.Load<SpriteFont>("SmallFont");
            soundEffect_Click = Content.Load<SoundEffect>("Click");
            soundEffect_MenuClick = Content.Load<SoundEffect>("MenuClick");
            soundEffect_SliderClick = Content.Load<SoundEffect>("SliderClick");
            soundEffect_SliderCancel = Content.Load<SoundEffect>("SliderCancel");
            soundEffect_Cancel = Content.Load<SoundEffect>("Cancel");

            fullScreen = GraphicsDevice.Viewport.Bounds;
            safeBounds = GraphicsDevice.Viewport.TitleSafeArea;

            effect = new BasicEffect(GraphicsDevice);
            effect.VertexColorEnabled = true;
            effect.Projection = Matrix.CreateOrthographicOffCenter(0, fullScreen.Width, fullScreen.Height, 0, 0, 1);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Looks for a microphone, stops the playback once it is turned off, and shows the main
        /// menu whenever it isn't shown.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (activeMicrophone == null)
            {
                FindMicrophone();
            }

            if (!playbackON)
            {
                StopPlayback();
            }

            if (!mainMenuShown)
            {
                screenManager.AddScreen(new MainMenuScreen(), null);
                mainMenuShown = true;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Clears the screen; the screens draw over it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }

        #endregion

        #region Microphone

        /// <summary>
        /// Takes the default microphone, if there is one, with buffers of 100 ms.
        /// </summary>
        static void FindMicrophone()
        {
            try
            {
                activeMicrophone = Microphone.Default;
            }
            catch (NoAudioHardwareException)
            {
                return;
            }
            if (activeMicrophone == null)
            {
                return;
            }

            activeMicrophone.BufferDuration = TimeSpan.FromMilliseconds(100);
            activeMicrophone.BufferReady += OnBufferReady;
            micBuffer = new byte[activeMicrophone.GetSampleSizeInBytes(activeMicrophone.BufferDuration)];
            echoBuffer = new byte[micBuffer.Length];
            vertexPosColor = new VertexPositionColor[echoBuffer.Length / 2];
        }

        /// <summary>
        /// Starts the active microphone.
        /// </summary>
        public static void StartMicrophone()
        {
            if (activeMicrophone != null)
            {
                activeMicrophone.Start();
            }
        }

        /// <summary>
        /// Stops the active microphone and the playback.
        /// </summary>
        public static void StopMicrophone()
        {
            if (activeMicrophone != null)
            {
                activeMicrophone.Stop();
            }
            StopPlayback();
        }

        /// <summary>
        /// Reads what the microphone has queued; it hands over only that much.
        /// </summary>
        static void OnBufferReady(object sender, EventArgs e)
        {
            int count = activeMicrophone.GetData(micBuffer);
            Capture(micBuffer, count);
        }

        /// <summary>
        /// Plays the first count bytes of samples back when playback is on, then moves echoBuffer
        /// on so that it ends with them.
        /// </summary>
        internal static void Capture(byte[] samples, int count)
        {
            if (playbackON)
            {
                Play(samples, count);
            }

            int kept = echoBuffer.Length - count;
            Buffer.BlockCopy(echoBuffer, count, echoBuffer, 0, kept);
            Buffer.BlockCopy(samples, 0, echoBuffer, kept, count);
        }

        /// <summary>
        /// Returns the sample whose first byte is at index.
        /// </summary>
        public static short ReadSample(byte[] buffer, int index)
        {
            return (short)(buffer[index] | (buffer[index + 1] << 8));
        }

        #endregion

        #region Playback

        /// <summary>
        /// Submits the new samples to the playback, with the echo when it is on, raised by the
        /// pitch of GameplayScreen: each step is a tenth of an octave.
        /// </summary>
        static void Play(byte[] samples, int count)
        {
            if (playback == null)
            {
                playback = new DynamicSoundEffectInstance(activeMicrophone.SampleRate, AudioChannels.Mono);
            }

            byte[] voice = new byte[count];
            Buffer.BlockCopy(samples, 0, voice, 0, count);
            if (echoON)
            {
                // echoBuffer still ends just before the new samples, so the echo comes one buffer
                // duration later.
                MixEcho(voice, echoBuffer);
            }

            playback.Pitch = GameplayScreen.pitchAmount / 10;
            playback.SubmitBuffer(voice);
            if (playback.State != SoundState.Playing)
            {
                playback.Play();
            }
        }

        /// <summary>
        /// Mixes earlier into voice, sample by sample from the start, at half level, clamped to 16
        /// bits.
        /// </summary>
        internal static void MixEcho(byte[] voice, byte[] earlier)
        {
            for (int i = 0; i < voice.Length; i += 2)
            {
                int mixed = ReadSample(voice, i) + ReadSample(earlier, i) / 2;
                mixed = Math.Clamp(mixed, short.MinValue, short.MaxValue);
                voice[i] = (byte)mixed;
                voice[i + 1] = (byte)(mixed >> 8);
            }
        }

        /// <summary>
        /// Stops the playback and drops what it still had to play.
        /// </summary>
        static void StopPlayback()
        {
            if (playback != null && playback.State != SoundState.Stopped)
            {
                playback.Stop();
            }
        }

        #endregion
    }
}
