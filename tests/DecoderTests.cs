/*
 * Drives the decoder minigame through Play's command strings and checks what it prints, shows and
 * leaves in the scene: the transcoder start-up on view three, the cursor's movement and sounds,
 * spikes that raise the corruption rate, and the won, lost and abandoned rounds. Each test starts
 * a new seeded game through Play.Begin or Play.StartRound, and checks mostly compare whole lines
 * from Play.Lines, so a line must match exactly rather than merely contain the phrase.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DecoderTests
{
    [Fact]
    public void DecoderInitializesThenReceivesOnUpArrowOnViewThree()
    {
        Play.Begin();
        Play.Do("wait 4", "click initSwitchCam 3", "wait 1");
        // Before the transcoder is started, UpArrow on view three must not start the game; the
        // same press is tried again while it is still initializing.
        Assert.DoesNotContain("Game started!", Play.Do("hold UpArrow 0.1"));

        // Clicking initTranscoder plays the switch one-shot and turns the decoder switch to 30
        // degrees about x.
        Assert.Contains("sound OneShots: switch", Play.Lines(Play.Do("click initTranscoder")));
        Assert.Equal(30, Play.Manager.decoderSwitch.transform.localRotation.eulerAngles.x);
        // The initializing text grows over time: plain after 1.2 s, with one dot 0.6 s later, and
        // the prompt to press UP 4.5 s after that.
        Assert.Contains("decoderText: Initializing", Play.Lines(Play.Do("wait 1.2")));
        Assert.Contains("decoderText: Initializing.", Play.Lines(Play.Do("wait 0.6")));
        Assert.DoesNotContain("Game started!", Play.Do("hold UpArrow 0.1"));
        Assert.Contains("decoderText: >UP to receive data", Play.Lines(Play.Do("wait 4.5")));
        // A press made while another view is shown does not count, even with the prompt up, so the
        // test returns to view three before the real press.
        Assert.DoesNotContain("Game started!", Play.Do("click initSwitchCam 1", "wait 1", "hold UpArrow 0.1", "click initSwitchCam 3", "wait 1"));

        // The press that starts the round prints Game started!, an empty ui line and decoder text
        // reading Re.
        string shown = Play.Do("hold UpArrow 0.1");
        Assert.Contains("Game started!", Play.Lines(shown));
        Assert.Contains("ui: ", Play.Lines(shown));
        Assert.Contains("decoderText: Re", Play.Lines(shown));

        // Six seconds in, the decoder shows Data Corruption at 0%; ten seconds later the bar is
        // exactly three dashes and some percentage is shown.
        shown = Play.Do("wait 6");
        Assert.Contains("decoderText: Data Corruption", Play.Lines(shown));
        Assert.Contains("decoderRate: 0%", Play.Lines(shown));
        shown = Play.Do("wait 10");
        Assert.Contains("decoderBar: ---", Play.Lines(shown));
        Assert.Matches("decoderRate: [0-9]+%", shown);
    }

    [Fact]
    public void CursorHeldOnASpikeStopsItAndALetGoOnItStepsTheSound()
    {
        Play.StartRound();
        // A one-second hold reaches 4.83 and a second without keys brings the cursor back to 0.00.
        Assert.Contains("cursor 4.83", Play.Do("hold UpArrow 1"));
        Assert.Contains("cursor 0.00", Play.Do("wait 1"));

        Play.WaitForSpike();
        // WaitForSpike waits until the point just before the cursor is raised; Track then steers
        // the cursor onto the line until that point and the one under the cursor are both flat, so
        // the spike was met at the cursor.
        string shown = Play.Track(() => Play.Height(0) == 0 && Play.Height(-1) == 0);
        Assert.Contains("sound Player: cursor2", Play.Lines(shown));
        Assert.All(Enumerable.Range(1, 6), i => Assert.Equal(0, Play.Height(i)));
        Assert.Equal(0, Play.Manager.decoderScript.corruptionRate);

        Transform cursor = GameObject.FindWithTag("Player").transform;
        // Half a second later a short press plays cursor1 and scales the cursor to 1.05 in x, back
        // to 1 within 0.2 s; the 3 is the number of decimals compared.
        Assert.Contains("sound Player: cursor1", Play.Lines(Play.Do("wait 0.5", "hold UpArrow 0.1")));
        Assert.Equal(1.05f, cursor.localScale.x, 3);
        Play.Do("wait 0.2");
        Assert.Equal(1f, cursor.localScale.x, 3);
    }

    [Fact]
    public void DownArrowAndTheMouseButtonsMoveTheCursorWithinFive()
    {
        Play.StartRound();
        // Mouse0 moves like UpArrow and Mouse1 like DownArrow, each reaching the same ±4.83 after
        // a one-second hold.
        Assert.Contains("cursor -4.83", Play.Do("hold DownArrow 1"));
        Assert.Contains("cursor 0.00", Play.Do("wait 1"));
        Assert.Contains("cursor 4.83", Play.Do("hold Mouse0 1"));
        Assert.Contains("cursor -4.83", Play.Do("wait 1", "hold Mouse1 1"));
    }

    /// <summary>
    /// Seed 1 gives a spike taller than 2 units and seed 3 a lower one, so both sides of the alarm
    /// are covered.
    /// </summary>
    [Theory]
    [InlineData(1, true)]
    [InlineData(3, false)]
    public void ASpikeThatGetsPastRaisesTheCorruptionAndAHighOneSoundsTheAlarm(int seed, bool high)
    {
        Play.StartRound(seed);
        LineRenderer afterCursor = Play.Manager.decoderScript.afterLine;
        string shown = string.Empty;
        // Point 3 of afterLine is polled in 0.05 s steps, at most 400 (20 s), until the spike
        // reaches it, then its greatest absolute height is kept until it has passed; all printed
        // text is gathered so the alarm can be searched for.
        for (int i = 0; i < 400 && afterCursor.GetPosition(3).y == 0; i++)
        {
            shown += Play.Do("wait 0.05");
        }
        float highest = 0;
        for (int i = 0; i < 400 && afterCursor.GetPosition(3).y != 0; i++)
        {
            highest = System.Math.Max(highest, Mathf.Abs(afterCursor.GetPosition(3).y));
            shown += Play.Do("wait 0.05");
        }
        // The cursor is never moved, so the passing spike must raise corruptionRate, and the alarm
        // must sound exactly when the spike was high.
        Assert.True(Play.Manager.decoderScript.corruptionRate > 0);
        Assert.Equal(high, highest > 2);
        Assert.Equal(high, shown.Contains("sound DecoderGame: alarm"));
    }

    [Fact]
    public void AWonRoundStartsTheTeleporterAndBeamsTheSoupsIn()
    {
        Play.StartRound();
        // Tracking until isFinished wins the round: success plays and the bar is full at 20
        // dashes.
        string shown = Play.WinRound();
        Assert.Contains("sound OneShots: success", Play.Lines(shown));
        Assert.Contains("decoderText: Transmission completed", Play.Lines(shown));
        Assert.Contains("decoderBar: --------------------", Play.Lines(shown));
        // 1.2 s later the line is flattened and the decoder text is off the screen, returning half
        // a second after.
        shown = Play.Do("wait 1.2");
        Assert.Contains("Line flattened", Play.Lines(shown));
        Assert.DoesNotContain("decoderText", shown);
        Assert.Contains("decoderText: Transmission completed", Play.Lines(Play.Do("wait 0.5")));

        // About 4.6 s on, the teleporter starts: the switch is back at 0 degrees and the on lights
        // replace the off lights.
        shown = Play.Do("wait 4.6");
        Assert.Contains("sound Teleporter: teleporterStart", Play.Lines(shown));
        Assert.Equal(0, Play.Manager.decoderSwitch.transform.localRotation.eulerAngles.x);
        Assert.True(Play.Manager.teleporterLights_On.activeSelf);
        Assert.False(Play.Manager.teleporterLights_Off.activeSelf);

        shown = Play.Do("wait 3");
        Assert.Contains("sound Teleporter: teleporterHum", Play.Lines(shown));
        Assert.Contains("sound OneShots: beamIn", Play.Lines(shown));
        Assert.Contains(Play.Lines(shown), l => l.StartsWith("dish base_"));

        shown = Play.Do("wait 3");
        Assert.Contains("sound Narrator: narration2", Play.Lines(shown));
        Assert.Contains("subtitles: The soups have been beamed in, but... aliens often misunderstand what we ask them to produce.", Play.Lines(shown));
        Assert.Contains("subtitles: Which of these items can be served as soup to the hungry humans upstairs?", Play.Lines(Play.Do("wait 6")));

        // After the narration the game prints Success! with UI 3, and Escape on view 4 leaves the
        // screen on view 4.
        shown = Play.Do("wait 6");
        Assert.Contains("Success!", Play.Lines(shown));
        Assert.Contains("ui: UI 3", Play.Lines(shown));
        Assert.StartsWith("view 4,", Play.View(Play.Do("click initSwitchCam 4", "wait 1", "hold Escape 0.1", "wait 1")));
    }

    [Fact]
    public void ALostRoundShowsTheFailureResetsAndCanStartAgain()
    {
        Play.StartRound();
        // Without input the corruption rises; isFinished is polled every 0.5 s for at most 100 s,
        // then the rate reads 100% and the failure text and a dash bar follow.
        for (int i = 0; i < 200 && !Play.Manager.isFinished; i++)
        {
            Play.Do("wait 0.5");
        }
        Assert.Contains("decoderRate: 100%", Play.Lines(Play.Do("wait 0.5")));
        string shown = Play.Do("wait 1");
        Assert.Contains("decoderText: Transmission failed :(", Play.Lines(shown));
        Assert.Matches("decoderBar: -+\\n", shown);

        // Six seconds later Fail! prints with the back button, the switch is back at 0, and
        // starting the transcoder again leads to a new round.
        shown = Play.Do("wait 6");
        Assert.Contains("Fail!", Play.Lines(shown));
        Assert.Contains("ui: UI 3, backButtonDecoder", Play.Lines(shown));
        Assert.Equal(0, Play.Manager.decoderSwitch.transform.localRotation.eulerAngles.x);
        Assert.Contains("Game started!", Play.Do("click initTranscoder", "wait 6", "hold UpArrow 0.1"));
    }

    [Fact]
    public void EscapeDuringTheRoundTurnsTheDecoderOff()
    {
        Play.StartRound();
        // Escape ten seconds into the round flattens the line, prints Ragequit!, stays on view 3
        // with the back button and no cursor line, and turns the switch back so the decoder can be
        // restarted.
        string shown = Play.Do("wait 10", "hold Escape 0.1", "wait 1");
        Assert.Contains("Line flattened", Play.Lines(shown));
        Assert.Contains("Ragequit!", Play.Lines(shown));
        Assert.StartsWith("view 3,", Play.View(shown));
        Assert.Contains("ui: UI 3, backButtonDecoder", Play.Lines(shown));
        Assert.DoesNotContain("cursor", shown);
        Assert.Equal(0, Play.Manager.decoderSwitch.transform.localRotation.eulerAngles.x);
        Assert.Contains("Game started!", Play.Do("click initTranscoder", "wait 6", "hold UpArrow 0.1"));
    }
}
