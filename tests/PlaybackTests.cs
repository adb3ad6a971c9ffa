/*
 * Checks live playback of captured voice, its pitch and the echo mix by calling the game's Capture
 * and MixEcho directly with synthetic samples, without waiting for the microphone.
 */
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using RumbleVoice;
using Xunit;
using static TestGame;

public class PlaybackTests
{
    /// <summary>
    /// 441 samples of a steady 1000, which is 882 bytes, serve as one small capture buffer.
    /// </summary>
    static readonly byte[] voice = Samples(Enumerable.Repeat((short)1000, 441).ToArray());

    [Fact]
    public void PlaybackPlaysTheCapturedVoiceUntilItOrTheMicrophoneIsTurnedOff() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        // A starts recording and Y turns playback on, so a capture then queues its bytes and plays
        // them.
        Press(gameplay, Keys.A);
        Press(gameplay, Keys.Y);
        RumbleVoiceGame.Capture(voice, voice.Length);
        Assert.Equal(SoundState.Playing, RumbleVoiceGame.playback.State);
        Assert.True(RumbleVoiceGame.playback.PendingBufferCount > 0);

        // B stops the microphone and playback with it.
        Press(gameplay, Keys.B);
        Assert.Equal(SoundState.Stopped, RumbleVoiceGame.playback.State);

        // playbackON stays set across B, so restarting the microphone is enough for the next
        // capture to play.
        Press(gameplay, Keys.A);
        RumbleVoiceGame.Capture(voice, voice.Length);
        Assert.Equal(SoundState.Playing, RumbleVoiceGame.playback.State);

        // Y turns playback off, and after one frame a capture neither plays nor queues anything.
        Press(gameplay, Keys.Y);
        game.RunOneFrame();
        RumbleVoiceGame.Capture(voice, voice.Length);
        Assert.Equal(SoundState.Stopped, RumbleVoiceGame.playback.State);
        Assert.Equal(0, RumbleVoiceGame.playback.PendingBufferCount);
    });

    [Fact]
    public void ThePitchRisesATenthOfAnOctaveAStep() => Run(game =>
    {
        RumbleVoiceGame.playbackON = true;
        // pitchAmount 3 gives a Pitch of 0.3, three tenths of the range that reaches one octave up
        // at 1.
        GameplayScreen.pitchAmount = 3;
        RumbleVoiceGame.Capture(voice, voice.Length);
        Assert.Equal(0.3f, RumbleVoiceGame.playback.Pitch, 0.0001f);
    });

    [Fact]
    public void TheEchoAddsTheEarlierVoiceAtHalfLevelWithin16Bits()
    {
        // Each output is the sample plus half the echo, clamped to 16 bits: 1000+250=1250,
        // 30000+5000=35000 clips to 32767, -30000-5000 clips to -32768, and -7+2=-5. The echo's
        // fifth sample has no partner and is ignored.
        byte[] mixed = Samples(1000, 30000, -30000, -7);
        RumbleVoiceGame.MixEcho(mixed, Samples(500, 10000, -10000, 4, 8000));
        Assert.Equal(Samples(1250, 32767, -32768, -5), mixed);
    }
}
