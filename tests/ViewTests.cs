/*
 * xUnit tests that drive the game through Play's static harness with text commands (wait seconds,
 * click a named button with an argument, hold a key for seconds), then assert on the text it
 * returns. Play.Lines and Play.View pick out lines or the view line from that text, and Play.Audio
 * exposes ambient source volumes. Play keeps state between calls, so each test calls Play.Begin
 * first and then steps through time in order.
 */
using UnityEngine;
using Xunit;

public class ViewTests
{
    [Fact]
    public void OpeningClearsTheBlackScreenThenShowsTheStartUI()
    {
        string shown = Play.Begin();
        Assert.Contains("fade 1.00", Play.Lines(shown));
        Assert.Contains("ui: introObject", Play.Lines(shown));

        // At 3.2 seconds the fade is nearly clear, but the start text must not appear until it
        // finishes.
        shown = Play.Do("wait 3.2");
        Assert.Contains("fade 0.04", Play.Lines(shown));
        Assert.DoesNotContain("Begin!", shown);

        // By 3.4 seconds the fade line is gone, "Begin!" is shown and the view 8 UI is added.
        shown = Play.Do("wait 0.2");
        Assert.Contains("Begin!", Play.Lines(shown));
        Assert.Contains("ui: UI 8, introObject", Play.Lines(shown));
        Assert.DoesNotContain("fade", shown);
        Assert.Equal(0.1f, Play.Audio.ambientSources[0].volume);
    }

    [Fact]
    public void SwitchingViewsFadesShowsOneViewAndChangesTheAmbience()
    {
        Play.Begin();
        Play.Do("wait 4");
        // Right after clicking, view 8 is still current while the fade runs, and the new view
        // shows only once it ends.
        string shown = Play.Do("click initSwitchCam 0", "wait 0.3");
        Assert.StartsWith("view 8,", Play.View(shown));
        Assert.Contains(Play.Lines(shown), l => l.StartsWith("fade"));

        shown = Play.Do("wait 0.6");
        Assert.Contains("Changed view!", Play.Lines(shown));
        Assert.StartsWith("view 0,", Play.View(shown));
        Assert.Contains("ui: UI 0, introObject", Play.Lines(shown));
        // Leaving the intro view for view 0 plays no door sound, unlike the later switches between
        // views 0 and 1.
        Assert.DoesNotContain("door", shown);
        Assert.Equal(0.05f, Play.Audio.ambientSources[0].volume);

        shown = Play.Do("click initSwitchCam 1", "wait 1");
        Assert.Contains("sound OneShots: door", Play.Lines(shown));
        Assert.Contains("ui: UI 1", Play.Lines(shown));
        Assert.Equal(0.2f, Play.Audio.ambientSources[2].volume);

        Assert.Contains("sound OneShots: door", Play.Do("click initSwitchCam 0", "wait 1"));
        Assert.DoesNotContain("door", Play.Do("click initSwitchCam 4", "wait 1"));
        Assert.Equal(0.08f, Play.Audio.ambientSources[2].volume);
        Play.Do("click initSwitchCam 7", "wait 1");
        Assert.Equal(0f, Play.Audio.ambientSources[2].volume);

        // The view 0 ambience target is 0.05, so a reading between 0.06 and 0.09 after 0.05
        // seconds shows the volume is still easing toward the new view's level.
        Play.Do("wait 2", "click initSwitchCam 0", "wait 0.05");
        Assert.InRange(Play.Audio.ambientSources[0].volume, 0.06f, 0.09f);
    }

    /// <summary>
    /// Each row gives a starting view and the view that Escape should lead back to.
    /// </summary>
    [Theory]
    [InlineData(0, 7)]
    [InlineData(1, 0)]
    [InlineData(2, 1)]
    [InlineData(3, 1)]
    [InlineData(4, 1)]
    [InlineData(5, 2)]
    [InlineData(6, 2)]
    [InlineData(7, 8)]
    public void EscapeGoesBackAView(int from, int to)
    {
        Play.Begin();
        Play.Do("wait 4", "click initSwitchCam " + from, "wait 1");
        Assert.StartsWith("view " + to + ",", Play.View(Play.Do("hold Escape 0.1", "wait 1")));
    }

    [Fact]
    public void EscapeDoesNothingWhileFading()
    {
        Play.Begin();
        Play.Do("wait 4", "click initSwitchCam 0", "wait 1");
        // Escape is pressed 0.1 seconds into the fade from view 0 to view 1. If it were handled,
        // the table above would send view 1 back to view 0, so ending on view 1 shows it was
        // ignored.
        Assert.StartsWith("view 1,", Play.View(Play.Do("click initSwitchCam 1", "wait 0.1", "hold Escape 0.1", "wait 1")));
    }

    [Fact]
    public void NarrationPlaysWithItsSubtitlesTheFirstTimeOnly()
    {
        Play.Begin();
        Play.Do("wait 4");
        string shown = Play.Do("click initSwitchCam 7", "wait 1");
        Assert.Contains("sound Narrator: narration1", Play.Lines(shown));
        Assert.Contains("subtitles: The year is 2078. Homo Sapiens can now cheaply produce goods on alien planets and beam them to Terra.", Play.Lines(shown));
        // The second subtitle follows eight seconds later, and after six more seconds no subtitle
        // remains.
        Assert.Contains("subtitles: Activate the teleportation device to receive the soups ordered by the humans upstairs.", Play.Lines(Play.Do("wait 8")));
        Assert.DoesNotContain("subtitles", Play.Do("wait 6"));

        // Going to view 8 and back to view 7 must neither replay the narration nor show its
        // subtitles again.
        shown = Play.Do("click initSwitchCam 8", "wait 1", "click initSwitchCam 7", "wait 1");
        Assert.DoesNotContain("narration1", shown);
        Assert.DoesNotContain("subtitles", shown);
    }

    [Fact]
    public void InstructionsShowAndHideWithTheirSounds()
    {
        Play.Begin();
        Play.Do("wait 4");
        string shown = Play.Do("click Instructions");
        Assert.Contains("sound OneShots: instructionsOpen", Play.Lines(shown));
        Assert.Contains("ui: UI 8, introObject, instructionsCanvas", Play.Lines(shown));

        shown = Play.Do("click Instructions");
        Assert.Contains("sound OneShots: instructionsClose", Play.Lines(shown));
        Assert.Contains("ui: UI 8, introObject", Play.Lines(shown));
    }

    [Fact]
    public void EndFadesToTheRestartButtonAndRestartBuildsTheSceneAnew()
    {
        Play.Begin();
        Play.Do("wait 4", "click initSwitchCam 0", "wait 1");
        // The end leaves the fade at full black with the restart button added to view 0's UI.
        string shown = Play.Do("click initRestart", "wait 1");
        Assert.Contains("fade 1.00", Play.Lines(shown));
        Assert.Contains("ui: UI 0, introObject, restartButton", Play.Lines(shown));

        shown = Play.Do("click RestartGame");
        Assert.Contains("sound Ambience: ohNo", Play.Lines(shown));
        Assert.StartsWith("view 8,", Play.View(shown));
        Assert.Contains("ui: introObject", Play.Lines(shown));
        // The rebuilt scene repeats the opening timing, so the start text is back after 3.4
        // seconds.
        Assert.Contains("Begin!", Play.Do("wait 3.4"));
    }

    [Fact]
    public void EveryViewIsLetterboxedToFourByThree()
    {
        Play.Begin();
        // At 1280x720 a 4:3 area is 960 pixels wide, giving a width of 960/1280 = 0.75 and an x of
        // 0.125 on each side.
        Assert.StartsWith("view 8, rect x 0.125 y 0 width 0.75 height 1", Play.View(Play.Do("wait 0.1")));
        Assert.StartsWith("view 5, rect x 0.125 y 0 width 0.75 height 1", Play.View(Play.Do("wait 4", "click initSwitchCam 5", "wait 1")));
        try
        {
            // A square 960x960 screen gives a 4:3 height of 720, so the bars move to the top and
            // bottom: height 0.75 and y 0.125.
            Screen.width = Screen.height = 960;
            Assert.StartsWith("view 5, rect x 0 y 0.125 width 1 height 0.75", Play.View(Play.Do("wait 0.1")));
        }
        finally
        {
            Screen.width = 1280;
            Screen.height = 720;
        }
    }
}
