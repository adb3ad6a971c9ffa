/*
 * Drives the pause menu and the trial sell screen through the gameplay screen with the TestGame
 * helpers. Each test starts on the main menu, presses a key or pad button for one frame and
 * releases it on the next, then checks the top screen, the microphone state and the shared static
 * flags. Settle lets transitions finish before the screen stack is inspected.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RumbleVoice;
using Xunit;
using static TestGame;

public class MenuTests
{
    [Fact]
    public void TheAThatResumesDoesNotStartRecording() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        // Escape opens the pause menu over gameplay, and Settle ends its transition so gameplay
        // reports inactive beneath it.
        Press(gameplay, Keys.Escape);
        GameScreen pause = Assert.IsType<PauseMenuScreen>(game.Top());
        game.Settle();
        Assert.False(gameplay.IsActive);

        // The A of one frame goes first to the pause menu, which closes on it, and then to
        // gameplay as the same held key. The release frame after it must not count as a fresh
        // press, so the microphone stays stopped.
        InputState a = Input(default, Keys.A);
        pause.HandleInput(a);
        gameplay.HandleInput(a);
        gameplay.HandleInput(new InputState());
        Assert.True(pause.IsExiting);
        Assert.Equal(MicrophoneState.Stopped, RumbleVoiceGame.activeMicrophone.State);

        // A new press after the release does start recording, which shows the earlier A was
        // swallowed and the control still works.
        Press(gameplay, Keys.A);
        Assert.Equal(MicrophoneState.Started, RumbleVoiceGame.activeMicrophone.State);
    });

    [Fact]
    public void QuitReturnsToTheMainMenu() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        Press(gameplay, Keys.A);
        // Start on the pad pauses, then Down and Enter choose the pause menu's second entry, which
        // quits.
        Press(gameplay, Pad(Vector2.Zero, Vector2.Zero, Buttons.Start));
        Press(game.Top(), Keys.Down);
        Press(game.Top(), Keys.Enter);
        game.Settle();
        // Quitting leaves the stack empty and stops the microphone, and the main menu appears only
        // on the following frame.
        Assert.Empty(game.Screens().GetScreens());
        Assert.Equal(MicrophoneState.Stopped, RumbleVoiceGame.activeMicrophone.State);

        game.RunOneFrame();
        Assert.IsType<MainMenuScreen>(game.Screens().GetScreens().Single());
    });

    [Fact]
    public void InTrialTheFullVersionControlsStopEverythingAndOpenTheSellScreen() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        Press(gameplay, Keys.Y);
        // The three full-version controls are tried in turn: right shoulder, X, and the right
        // stick pushed up.
        foreach (GamePadState control in new[] { Pad(Vector2.Zero, Vector2.Zero, Buttons.RightShoulder),
                                                 Pad(Vector2.Zero, Vector2.Zero, Buttons.X),
                                                 Pad(Vector2.Zero, Vector2.UnitY) })
        {
            // A restarts recording each round, because opening the sell screen stops the
            // microphone.
            Press(gameplay, Keys.A);
            // A nonzero rumble counter lets the check below show that opening the sell screen
            // zeroes rumble too.
            RumbleVoiceGame.Controller_Counter[1] = 50;
            Press(gameplay, control);
            Assert.IsType<SellScreen>(game.Top());
            Assert.True(RumbleVoiceGame.SellScreenOpen);
            Assert.Equal(MicrophoneState.Stopped, RumbleVoiceGame.activeMicrophone.State);
            Assert.Equal(0, RumbleVoiceGame.Controller_Counter[1]);

            // Down then Enter picks Back, the second sell-screen entry, which exits the screen and
            // clears SellScreenOpen when it unloads.
            Press(game.Top(), Keys.Down);
            Press(game.Top(), Keys.Enter);
            game.Settle();
            Assert.False(RumbleVoiceGame.SellScreenOpen);
            Assert.Same(gameplay, game.Top());
        }
        // In trial none of the controls took effect, so visualizer, echo and pitch keep their
        // reset values.
        Assert.Equal(0, gameplay.Field<int>("currentVisualizer"));
        Assert.False(RumbleVoiceGame.echoON);
        Assert.Equal(0, GameplayScreen.pitchAmount);
    });

    [Fact]
    public void TheFullVersionControlsActWithoutTheSellScreen() => Run(game =>
    {
        // With trial off the same controls act directly, each setting moving one step and no sell
        // screen opening.
        Guide.IsTrialMode = false;
        GameplayScreen gameplay = game.StartGameplay();
        Press(gameplay, Keys.Y);
        Press(gameplay, Pad(Vector2.Zero, Vector2.Zero, Buttons.RightShoulder));
        Press(gameplay, Keys.X);
        Press(gameplay, Pad(Vector2.Zero, Vector2.UnitY));
        Assert.Same(gameplay, game.Top());
        Assert.Equal(1, gameplay.Field<int>("currentVisualizer"));
        Assert.True(RumbleVoiceGame.echoON);
        Assert.Equal(1, GameplayScreen.pitchAmount);
    });
}
