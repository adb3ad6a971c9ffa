using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RumbleVoice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each test on one RumbleVoiceGame, started again: no screens, the shared state at its
/// starting values, then one frame. The game is never disposed, since MonoGame's sound doesn't
/// come back within the process, and every test runs on the one thread that MonoGame lets draw.
/// The virtual microphone must be running (stubs/vmic.sh).
/// </summary>
static class TestGame
{
    static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    static RumbleVoiceGame game;

    static TestGame()
    {
        Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
        thread.IsBackground = true;
        thread.Start();
    }

    public static void Run(Action<RumbleVoiceGame> test)
    {
        ExceptionDispatchInfo failure = null;
        using ManualResetEventSlim done = new ManualResetEventSlim();
        work.Add(() =>
        {
            try
            {
                RumbleVoiceGame.mainMenuShown = RumbleVoiceGame.playbackON = RumbleVoiceGame.echoON = false;
                RumbleVoiceGame.wasJustPaused = RumbleVoiceGame.wasRecordingStarted = RumbleVoiceGame.SellScreenOpen = false;
                Array.Clear(RumbleVoiceGame.Controller_Counter);
                Array.Clear(RumbleVoiceGame.Controller_LeftAmt);
                RumbleVoiceGame.soundON = true;
                GameplayScreen.pitchAmount = 0;
                GameplayScreen.sensAmount = 1;
                Guide.IsTrialMode = true;
                game ??= new RumbleVoiceGame();
                foreach (GameScreen screen in game.Screens().GetScreens())
                {
                    game.Screens().RemoveScreen(screen);
                }
                game.RunOneFrame();
                try { test(game); }
                finally { RumbleVoiceGame.StopMicrophone(); }
            }
            catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
            finally { done.Set(); }
        });
        done.Wait();
        failure?.Throw();
    }

    public static ScreenManager Screens(this Game game) => game.Components.OfType<ScreenManager>().Single();

    public static GameScreen Top(this Game game) => game.Screens().GetScreens().Last();

    /// <summary>
    /// Updates the screens as if a second had passed, so that every transition ends.
    /// </summary>
    public static void Settle(this Game game) => game.Screens().Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));

    /// <summary>
    /// Chooses Start on the main menu and gives the gameplay screen the frame that it takes the
    /// key up on.
    /// </summary>
    public static GameplayScreen StartGameplay(this Game game)
    {
        Press(game.Top(), Keys.Enter);
        game.Settle();
        GameplayScreen gameplay = Assert.IsType<GameplayScreen>(game.Screens().GetScreens().Single());
        gameplay.HandleInput(new InputState());
        return gameplay;
    }

    public static InputState Input(GamePadState pad, params Keys[] keys)
    {
        InputState input = new InputState();
        input.CurrentKeyboardStates[0] = new KeyboardState(keys);
        input.CurrentGamePadStates[0] = pad;
        return input;
    }

    /// <summary>
    /// Presses the keys on one frame and lets them go on the next.
    /// </summary>
    public static void Press(GameScreen screen, params Keys[] keys)
    {
        screen.HandleInput(Input(default, keys));
        screen.HandleInput(new InputState());
    }

    public static void Press(GameScreen screen, GamePadState pad)
    {
        screen.HandleInput(Input(pad));
        screen.HandleInput(new InputState());
    }

    /// <summary>
    /// The samples as 16-bit little-endian bytes, the way the microphone hands them over.
    /// </summary>
    public static byte[] Samples(params short[] samples) =>
        samples.SelectMany(sample => new[] { (byte)sample, (byte)(sample >> 8) }).ToArray();

    public static GamePadState Pad(Vector2 leftStick, Vector2 rightStick, params Buttons[] buttons) =>
        new GamePadState(leftStick, rightStick, 0, 0, buttons);

    public static T Field<T>(this GameplayScreen screen, string name) =>
        (T)typeof(GameplayScreen).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
}
