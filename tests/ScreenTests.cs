/*
 * Checks the screen manager and the menus: which screen opens first, what Start and Exit do, that
 * only the top active screen takes input, when an exiting screen is removed and unloaded, and that
 * buying during play returns to the main menu. CountingScreen is a bare GameScreen that counts its
 * HandleInput calls and records unloading, with a half-second transition off.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RumbleVoice;
using Xunit;
using static TestGame;

public class ScreenTests
{
    class CountingScreen : GameScreen
    {
        public int Inputs;
        public bool Unloaded;

        public CountingScreen(bool popup)
        {
            IsPopup = popup;
            // Half a second off lets the removal test stop halfway with two 0.25 s updates.
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input) => Inputs++;

        public override void UnloadContent() => Unloaded = true;
    }

    [Fact]
    public void TheGameOpensOnTheMainMenu() => Run(game =>
    {
        // Run clears the screens and runs one frame, and that frame alone must put up the main
        // menu.
        Assert.IsType<MainMenuScreen>(game.Screens().GetScreens().Single());
        Assert.True(RumbleVoiceGame.mainMenuShown);
    });

    [Fact]
    public void StartOpensTheGameplayScreenInTheMenusPlace() => Run(game =>
    {
        Press(game.Top(), Keys.Enter);
        Assert.IsType<GameplayScreen>(game.Top());
        // The new gameplay screen is on top while the menu is still transitioning off, and Settle
        // then removes the menu.
        Assert.True(game.Screens().GetScreens().First().IsExiting);

        game.Settle();
        Assert.IsType<GameplayScreen>(game.Screens().GetScreens().Single());
    });

    [Fact]
    public void ExitEndsTheGame() => Run(game =>
    {
        bool exiting = false;
        game.Exiting += (sender, e) => exiting = true;
        // Down then Enter choose Exit, the menu's second entry, and the game raises Exiting on the
        // next frame.
        Press(game.Top(), Keys.Down);
        Press(game.Top(), Keys.Enter);
        game.RunOneFrame();
        Assert.True(exiting);
    });

    [Fact]
    public void OnlyTheTopActiveScreenTakesInput() => Run(game =>
    {
        CountingScreen below = new CountingScreen(false);
        CountingScreen popup = new CountingScreen(true);
        game.Screens().AddScreen(below, null);
        game.Screens().AddScreen(popup, null);

        game.Settle();
        // Only the popup on top took input. The screen below is inactive yet still in the Active
        // state, since a popup does not cover it.
        Assert.Equal((0, 1), (below.Inputs, popup.Inputs));
        Assert.False(below.IsActive);
        Assert.Equal(ScreenState.Active, below.ScreenState);

        popup.ExitScreen();
        game.Settle();
        // Once the popup has gone the lower screen takes input, and the exiting popup took none.
        Assert.Equal((1, 1), (below.Inputs, popup.Inputs));
    });

    [Fact]
    public void AnExitingScreenIsRemovedAndUnloadedOnceItHasTransitionedOff() => Run(game =>
    {
        CountingScreen screen = new CountingScreen(false);
        game.Screens().AddScreen(screen, null);
        game.Settle();
        screen.ExitScreen();

        // After 0.25 s of the 0.5 s transition the screen is still listed and not yet unloaded.
        game.Screens().Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25)));
        Assert.Contains(screen, game.Screens().GetScreens());
        Assert.False(screen.Unloaded);

        // The second 0.25 s completes the transition, so the screen is removed and UnloadContent
        // runs.
        game.Screens().Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25)));
        Assert.DoesNotContain(screen, game.Screens().GetScreens());
        Assert.True(screen.Unloaded);
    });

    [Fact]
    public void BuyingTheGameDuringPlayReturnsToTheMainMenu() => Run(game =>
    {
        game.StartGameplay();
        // Leaving trial mid-game is acted on during the next screen update, which clears
        // mainMenuShown.
        Guide.IsTrialMode = false;
        game.Settle();
        Assert.False(RumbleVoiceGame.mainMenuShown);

        // The following frame puts up the main menu, and Settle lets gameplay finish leaving.
        game.RunOneFrame();
        game.Settle();
        Assert.IsType<MainMenuScreen>(game.Screens().GetScreens().Single());
    });
}
