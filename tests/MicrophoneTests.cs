/*
 * Checks the microphone-driven gameplay: recording into the echo buffer, rumble pulses from loud
 * samples, the rumble and sensitivity limits, note fading, visualizer order, the talking cat and
 * turtle mouths, and ignored controls without a microphone. Hear writes a fixed sample straight
 * into echoBuffer for tests that only need the game to read it. Speak and Heard go through the
 * system sound server with pacat and parec, feeding the micfeed source and listening on the
 * speaker's monitor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RumbleVoice;
using Xunit;
using static TestGame;

public class MicrophoneTests
{
    /// <summary>
    /// Fills echoBuffer with one sample value.
    /// </summary>
    static void Hear(short sample)
    {
        // echoBuffer holds 16-bit samples, so half its byte length is the sample count, and
        // Samples turns them back into little-endian bytes that fill it exactly.
        Samples(Enumerable.Repeat(sample, RumbleVoiceGame.echoBuffer.Length / 2).ToArray()).CopyTo(RumbleVoiceGame.echoBuffer, 0);
    }

    /// <summary>
    /// A loud square wave, 16-bit mono at 44100 Hz.
    /// </summary>
    static byte[] Loud(int milliseconds)
    {
        // The length is two bytes per sample, so 500 ms gives 44100 * 500 / 1000 = 22050 samples,
        // or 44100 bytes. Multiplying before dividing keeps lengths that are not whole seconds
        // exact.
        byte[] wave = new byte[44100 * milliseconds / 1000 * 2];
        for (int i = 0; i < wave.Length; i += 2)
        {
            // Only the high byte of each little-endian sample is set and the low bytes stay zero.
            // It flips between two values every 200 bytes (100 samples), giving a square wave with
            // a 200-sample period.
            wave[i + 1] = (i / 200 % 2 == 0) ? (byte)0x60 : (byte)0xA0;
        }
        return wave;
    }

    /// <summary>
    /// Speaks a loud square wave into the virtual microphone.
    /// </summary>
    static void Speak(int milliseconds)
    {
        // Plays raw 16-bit little-endian mono at 44100 Hz into the micfeed device, matching the
        // format Loud builds.
        ProcessStartInfo start = new ProcessStartInfo("pacat", "-d micfeed --format=s16le --rate=44100 --channels=1");
        start.RedirectStandardInput = true;
        using Process pacat = Process.Start(start);
        pacat.StandardInput.BaseStream.Write(Loud(milliseconds));
        // Closing standard input tells pacat the data has ended.
        pacat.StandardInput.Close();
    }

    /// <summary>
    /// Whether the game's speaker plays anything loud while the action runs or soon after.
    /// </summary>
    static bool Heard(Action action)
    {
        // Records the speaker's monitor at 8000 Hz in the same sample format, with 50 ms latency
        // so sound shows up soon after it plays.
        ProcessStartInfo start = new ProcessStartInfo("parec", "-d speaker.monitor --format=s16le --rate=8000 --channels=1 --raw --latency-msec=50");
        start.RedirectStandardOutput = true;
        using Process parec = Process.Start(start);
        using MemoryStream heard = new MemoryStream();
        // The first bytes tell that the recording runs.
        parec.StandardOutput.BaseStream.ReadExactly(new byte[2]);
        // The copy runs in the background while the action plays sound on this thread.
        Task copy = parec.StandardOutput.BaseStream.CopyToAsync(heard);
        action();
        // Leaves 700 ms for sound started by the action to reach the monitor and be read.
        Thread.Sleep(700);
        // Killing parec closes its output, which ends the copy, and waiting on the copy makes
        // every byte land in heard before it is read.
        parec.Kill();
        copy.Wait();
        byte[] samples = heard.ToArray();
        // Loud means any sample whose magnitude is over 4000, read with the game's own ReadSample
        // at each two-byte offset.
        return Enumerable.Range(0, samples.Length / 2).Any(i => Math.Abs(RumbleVoiceGame.ReadSample(samples, 2 * i)) > 4000);
    }

    [Fact]
    public void AStartsRecordingTheMicrophoneIntoTheEchoBufferAndBStopsIt() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        // A starts the microphone and sets wasRecordingStarted.
        Press(gameplay, Keys.A);
        Assert.Equal(MicrophoneState.Started, RumbleVoiceGame.activeMicrophone.State);
        Assert.True(RumbleVoiceGame.wasRecordingStarted);

        // The buffer is cleared so any nonzero byte afterwards must come from the spoken wave, and
        // frames then run for up to five seconds until one arrives.
        Array.Clear(RumbleVoiceGame.echoBuffer);
        Speak(1500);
        Stopwatch waited = Stopwatch.StartNew();
        while (RumbleVoiceGame.echoBuffer.All(b => b == 0) && waited.ElapsedMilliseconds < 5000)
        {
            game.RunOneFrame();
        }
        Assert.Contains(RumbleVoiceGame.echoBuffer, b => b != 0);

        // Setting counter 2 lets the check below show that B zeroes every controller's counter,
        // not just the first.
        RumbleVoiceGame.Controller_Counter[2] = 50;
        Press(gameplay, Pad(Vector2.Zero, Vector2.Zero, Buttons.B));
        Assert.Equal(MicrophoneState.Stopped, RumbleVoiceGame.activeMicrophone.State);
        Assert.False(RumbleVoiceGame.wasRecordingStarted);
        Assert.All(RumbleVoiceGame.Controller_Counter, counter => Assert.Equal(0, counter));
    });

    [Fact]
    public void OnlyALoudSampleStartsARumblePulse() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        Press(gameplay, Keys.A);

        // Silence must leave controller 0 with no pulse and no motor amount.
        Hear(0);
        gameplay.Update(new GameTime(), false, false);
        Assert.Equal(0, RumbleVoiceGame.Controller_Counter[0]);
        Assert.Equal(0, RumbleVoiceGame.Controller_LeftAmt[0]);

        // -5462 lands at Y 420 on the 720-high view: yPos 4.2, the waveform's threshold.
        Hear(-5462);
        gameplay.Update(new GameTime(), false, false);
        // The threshold sample itself starts a pulse, so the comparison includes the threshold.
        Assert.Equal(0.05f, RumbleVoiceGame.Controller_Counter[0]);
        Assert.Equal(0.205f, RumbleVoiceGame.Controller_LeftAmt[0], 0.001f);
        Assert.Equal(0.205f, RumbleVoiceGame.Controller_RightAmt[0], 0.001f);
    });

    [Fact]
    public void RumbleAndSensitivityStayWithinTheirRanges() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        // Twelve steps each are more than enough to push rumble and sensitivity to their upper
        // limit of 10.
        for (int i = 0; i < 12; i++)
        {
            Press(gameplay, Pad(Vector2.UnitY, Vector2.Zero));
            Press(gameplay, Pad(Vector2.Zero, Vector2.Zero, Buttons.DPadUp));
        }
        Assert.Equal(10, gameplay.Field<float>("rumbleAmount"));
        Assert.Equal(10, GameplayScreen.sensAmount);
        // At full rumbleAmount this pulse gives 1 on the left motor, while at 0 below the same
        // call gives 0.
        gameplay.RumbleController(0, 0.21f, 0.21f, 0.05f);
        Assert.Equal(1, RumbleVoiceGame.Controller_LeftAmt[0]);

        // Twelve downward steps each take rumble to 0 and sensitivity to 1, their lower limits.
        for (int i = 0; i < 12; i++)
        {
            Press(gameplay, Pad(-Vector2.UnitY, Vector2.Zero));
            Press(gameplay, Pad(Vector2.Zero, Vector2.Zero, Buttons.DPadDown));
        }
        Assert.Equal(0, gameplay.Field<float>("rumbleAmount"));
        Assert.Equal(1, GameplayScreen.sensAmount);
        RumbleVoiceGame.Controller_Counter[0] = 0;
        gameplay.RumbleController(0, 0.21f, 0.21f, 0.05f);
        Assert.Equal(0, RumbleVoiceGame.Controller_LeftAmt[0]);

        // A step past a limit sounds the cancel sound, but not with the sound off.
        SoundEffect cancel = RumbleVoiceGame.soundEffect_SliderCancel;
        // A loud wave replaces the cancel sound so Heard can detect it, and the real sound is put
        // back afterwards.
        RumbleVoiceGame.soundEffect_SliderCancel = new SoundEffect(Loud(500), 44100, AudioChannels.Mono);
        // Rumble is already at 0, so one more step down goes past the limit.
        Assert.True(Heard(() => Press(gameplay, Pad(-Vector2.UnitY, Vector2.Zero))));
        // TestGame.Run sets soundON back to true before every test.
        RumbleVoiceGame.soundON = false;
        Assert.False(Heard(() => Press(gameplay, Pad(-Vector2.UnitY, Vector2.Zero))));
        RumbleVoiceGame.soundEffect_SliderCancel = cancel;
    });

    [Fact]
    public void ANoteFadesWithItsScale() => Run(game =>
    {
        game.StartGameplay();
        RumbleVoiceGame.elapsedTime = 16;
        RumbleVoiceGame.musicNotes.Clear();
        // At the top a note grows toward scale 2, at the bottom it shrinks toward 0, 0.08 a frame.
        MusicNote growing = new MusicNote { texture = GameplayScreen.music_note_1_Texture, position = new Vector2(640, RumbleVoiceGame.safeBounds.Top), scale = 1.5f };
        MusicNote shrinking = new MusicNote { texture = GameplayScreen.music_note_1_Texture, position = new Vector2(640, RumbleVoiceGame.safeBounds.Bottom), scale = 0.7f };
        RumbleVoiceGame.musicNotes.AddRange(new[] { growing, shrinking });

        GameplayScreen.DrawSoundGlobe(game.Screens().SpriteBatch, RumbleVoiceGame.font);
        // The note growing toward scale 2 stays fully opaque, while the one shrinking toward 0 is
        // drawn partly transparent.
        Assert.Equal(255, growing.color.A);
        Assert.Equal(96, shrinking.color.A);
    });

    [Fact]
    public void TheVisualizersGoInOrderAndStopAtTheEnds() => Run(game =>
    {
        // Trial mode is turned off because in trial these controls open the sell screen instead.
        Guide.IsTrialMode = false;
        GameplayScreen gameplay = game.StartGameplay();
        // OemPlus steps up and stops at 3, so the fourth press leaves the visualizer there.
        foreach (int expected in new[] { 1, 2, 3, 3 })
        {
            Press(gameplay, Keys.OemPlus);
            Assert.Equal(expected, gameplay.Field<int>("currentVisualizer"));
        }
        // Left shoulder steps back down and stops at 0.
        foreach (int expected in new[] { 2, 1, 0, 0 })
        {
            Press(gameplay, Pad(Vector2.Zero, Vector2.Zero, Buttons.LeftShoulder));
            Assert.Equal(expected, gameplay.Field<int>("currentVisualizer"));
        }
    });

    [Fact]
    public void TheCatAndTheTurtleOpenTheirMouthsWithTheVoice() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        GraphicsDevice device = game.GraphicsDevice;
        // Solid 1x1 textures give each mouth state its own colour, so the pixel read back tells
        // which texture was drawn.
        Texture2D Solid(Color color)
        {
            Texture2D texture = new Texture2D(device, 1, 1);
            texture.SetData(new[] { color });
            return texture;
        }
        GameplayScreen.talkingCat_MouthClosedTexture = GameplayScreen.talkingTurtle_MouthClosedTexture = Solid(Color.Red);
        GameplayScreen.talkingCat_MouthHalfOpenTexture = GameplayScreen.talkingTurtle_MouthHalfOpenTexture = Solid(Color.Lime);
        GameplayScreen.talkingCat_MouthOpenTexture = GameplayScreen.talkingTurtle_MouthOpenTexture = Solid(Color.Blue);
        GameplayScreen.TimeTillCatNextBlink = GameplayScreen.TimeTillTurtleNextBlink = 10;

        using RenderTarget2D target = new RenderTarget2D(device, 1280, 720);
        Color[] pixel = new Color[1];
        // Fills echoBuffer with the sample, draws the character into an off-screen 1280x720 target
        // cleared to black, and reads back the top-left pixel.
        Color Mouth(Action<SpriteBatch, SpriteFont> draw, short sample)
        {
            Hear(sample);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            draw(game.Screens().SpriteBatch, RumbleVoiceGame.font);
            // The target is unbound before GetData reads from it.
            device.SetRenderTarget(null);
            target.GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        // Silence is yPos 3.6, -1820 is 3.8 and -3641 is 4.0.
        foreach (Action<SpriteBatch, SpriteFont> draw in new Action<SpriteBatch, SpriteFont>[] { GameplayScreen.DrawTalkingCat, GameplayScreen.DrawTalkingTurtle })
        {
            // Both characters share the same steps: mouth closed at silence, half open at yPos 3.8
            // and open at 4.0.
            Assert.Equal(Color.Red, Mouth(draw, 0));
            Assert.Equal(Color.Lime, Mouth(draw, -1820));
            Assert.Equal(Color.Blue, Mouth(draw, -3641));
        }
    });

    [Fact]
    public void WithoutAMicrophoneTheControlsAreIgnored() => Run(game =>
    {
        GameplayScreen gameplay = game.StartGameplay();
        Microphone microphone = RumbleVoiceGame.activeMicrophone;
        // The game's handlers see a null microphone, and the real one is kept so its state can be
        // checked and it can be put back in finally.
        RumbleVoiceGame.activeMicrophone = null;
        try
        {
            // IsConnected is called on null here, so it must accept null and report false without
            // throwing.
            Assert.False(RumbleVoiceGame.activeMicrophone.IsConnected());
            Press(gameplay, Keys.A);
            Press(gameplay, Keys.Y);
            // A and Y are ignored, so the kept microphone never starts and playback stays off.
            Assert.Equal(MicrophoneState.Stopped, microphone.State);
            Assert.False(RumbleVoiceGame.playbackON);
        }
        finally
        {
            RumbleVoiceGame.activeMicrophone = microphone;
        }
    });
}
