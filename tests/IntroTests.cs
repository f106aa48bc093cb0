/*
 * Drives the intro scene through the Play harness. Each test starts it with saved preference text,
 * advances simulated time with wait commands, then checks the GUI dump, Engine.Scene and static
 * fields the intro sets. Globals such as PATH and Host.IntroLength are restored in finally blocks
 * so later tests see defaults.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class IntroTests
{
    [Fact]
    public void Intro_reads_the_saved_preferences_and_loads_the_Game_scene_when_movie_and_sound_end()
    {
        // Preferences are newline-separated key=value pairs, and 1 is read as true.
        Play.Start("VolumeFX=0.3\nVolumeBG=0.2\nLevel=4\nShowHint=1\nRelaxMode=1\n");
        Play.Do("wait 0.1");
        Assert.Equal((0.3f, 0.2f, 4, true, true),
            (GUISettings.volumeFX, GUISettings.volumeBG, GUISettings.selectionLevel, GUISettings.showHint, GUISettings.relaxMode));
        // The intro is still running at 3.9 s and has switched to Game by 4.1 s.
        Play.Do("wait 3.8");
        Assert.Equal("Intro", Engine.Scene);
        Play.Do("wait 0.2");
        Assert.Equal("Game", Engine.Scene);
        Assert.False(GUIAbout.unlocked);

        float length = Host.IntroLength;
        try
        {
            // Even with a 30-second intro, the switch is expected between 14.9 and 15.1 s.
            Host.IntroLength = 30;
            Play.Start("");
            Play.Do("wait 14.9");
            Assert.Equal("Intro", Engine.Scene);
            Play.Do("wait 0.2");
            Assert.Equal("Game", Engine.Scene);
        }
        finally
        {
            Host.IntroLength = length;
        }
    }

    [Fact]
    public void A_wrong_key_code_is_refused_and_no_email_leaves_the_game_locked()
    {
        Play.Start("Email=player@example.com\nKeyCode=0000-0000-0000-0000-0000\n");
        // A key code that does not match the email shows the error label and stays locked after
        // Game loads.
        Assert.Contains("label \"Email or KeyCode is not correct.\"", Play.Do("wait 1.5"));
        Assert.False(GUIAbout.unlocked);
        Play.Do("wait 15");
        Assert.Equal("Game", Engine.Scene);
        Assert.False(GUIAbout.unlocked);

        Play.Start("");
        // With nothing saved, the status label is empty.
        Assert.Contains("label \"\"", Play.Do("wait 1.5"));
        Assert.False(GUIAbout.unlocked);
    }

    [Fact]
    public void A_new_major_version_shows_the_download_button_which_opens_the_Linux_download()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "ColorSudoku/downloads"));
        File.WriteAllText(Path.Combine(folder, "ColorSudoku/downloads/version.txt"), "11.1.0.0");
        File.WriteAllText(Path.Combine(folder, "ColorSudoku/downloads/mayorversion.txt"), "34");
        // A fake xdg-open placed first on PATH writes its argument to a file, so the opened URL
        // can be checked. Mode 0b111_101_101 makes it executable.
        File.WriteAllText(Path.Combine(folder, "xdg-open"), $"#!/bin/sh\necho \"$@\" > {folder}/opened\n");
        File.SetUnixFileMode(Path.Combine(folder, "xdg-open"), (UnixFileMode)0b111_101_101);
        string path = Environment.GetEnvironmentVariable("PATH");
        try
        {
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            Play.Start("", UpdateServer.Start(folder, 0));
            Assert.Contains("button \"Download New Version\" at x 306-494, y 16-63", Play.Do("wait 1.5"));
            Play.Do("click 0 400 40");
            // Polls for the recorded URL for up to 100 × 50 ms = 5 s.
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(folder, "opened")); i++) System.Threading.Thread.Sleep(50);
            Assert.Equal("http://www.quabetix.example/ColorSudoku/downloads/Linux/ColorSudoku.zip\n", File.ReadAllText(Path.Combine(folder, "opened")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }

        // Without the update server, no download button appears.
        Play.Start("");
        Assert.DoesNotContain("Download New Version", Play.Do("wait 1.5"));
        Play.Do("wait 3");
        Assert.Equal("Game", Engine.Scene);
    }

    [Fact]
    public void The_preference_dialog_hands_in_the_email_and_key_code()
    {
        Play.Start("");
        Play.Do("wait 1.1");
        // These commands send the Intro object the dialog's callback messages.
        Play.Do("send Intro _EmailCallback player@example.com");
        Play.Do("send Intro _KeyCodeCallback ABCD-EFGH");
        Assert.Equal(("player@example.com", "ABCD-EFGH"), (PlayIntroSound.theemail, PlayIntroSound.thecode));
    }
}
