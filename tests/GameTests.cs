/*
 * Drives the game end to end through Play, which reboots the host with the given preferences and
 * feeds it typed commands. The tests then check the board, the cell objects, the printed screen
 * and sound lines, and the save string in GameConfig.CurrentGameState. Results depend on command
 * order: a click or wait must come before the screen or save it inspects. Solve fills a board by
 * backtracking, and Tolerance compares float pairs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Reads one cell's record from the save string: after two leading fields come 11 numbers per
    /// cell (value, given flag, then nine marker flags), so cell 5 takes fields 57 to 67.
    /// </summary>
    static int[] State(int cell) =>
        GameConfig.CurrentGameState.Split('|').Skip(2 + cell * 11).Take(11).Select(int.Parse).ToArray();

    [Fact]
    public void A_new_game_holds_a_valid_board_emptied_by_the_level_and_saved()
    {
        Play.StartGame("Level=3\n");
        CCell[] cells = Play.Cells;
        int[] v = Play.Values;
        Assert.Equal(81, cells.Length);
        // An empty cell holds 0 and is skipped; a filled one must fit among the other values, and
        // Fits ignores the cell itself when it checks.
        Assert.All(Enumerable.Range(0, 81), i => Assert.True(v[i] == 0 || Play.Fits(v, i, v[i]), $"cell {i} breaks a rule"));
        // Regions are numbered 1 to 9 in blocks of three, row by row: cell 40 (row 4, column 4)
        // gives 1*3 + 1 + 1 = 5. A cell counts as given exactly when it starts filled.
        Assert.All(Enumerable.Range(0, 81), i => Assert.Equal((i / 27 * 3 + i % 9 / 3 + 1, v[i] != 0), (cells[i].elementOf, cells[i].isGiven)));
        // Nine distinct x board coordinates show the cells spread over nine columns.
        Assert.Equal(9, cells.Select(c => c.boardCoord.x).Distinct().Count());
        // Level 3 must leave between 40 and 48 empty cells.
        Assert.InRange(v.Count(x => x == 0), 40, 48);
        Assert.Contains("sound \"new game\"", Play.Output.ToString());
        // The second save field holds the cell count.
        Assert.Equal("81", GameConfig.CurrentGameState.Split('|')[1]);
        Assert.All(Enumerable.Range(0, 81), i => Assert.Equal(new[] { v[i], v[i] != 0 ? 1 : 0 }, State(i).Take(2)));
    }

    [Fact]
    public void The_colour_wheel_sets_a_fitting_colour_refuses_a_rule_breaker_clears_and_cancels()
    {
        Play.StartGame("Level=2\n");
        int[] v = Play.Values;
        int cell = -1, inRow = 0, inColumn = 0, inRegion = 0;
        // Searches for an empty cell where each rule alone refuses a different colour: one from
        // its row, one from its column that is not in the row, and one from its region that is in
        // neither. FirstOrDefault yields 0 when no such value exists, which makes the product
        // zero, so that cell is skipped.
        foreach (int i in Enumerable.Range(0, 81).Where(i => v[i] == 0))
        {
            int[] Seen(Func<int, bool> unit) => Enumerable.Range(0, 81).Where(j => unit(j) && v[j] != 0).Select(j => v[j]).ToArray();
            int[] row = Seen(j => j / 9 == i / 9), column = Seen(j => j % 9 == i % 9), region = Seen(j => Play.SameUnit(i, j));
            inRow = row.FirstOrDefault();
            inColumn = column.Except(row).FirstOrDefault();
            inRegion = region.Except(row).Except(column).FirstOrDefault();
            if (inRow * inColumn * inRegion != 0) { cell = i; break; }
        }
        Assert.NotEqual(-1, cell);
        foreach (int bad in new[] { inRow, inColumn, inRegion })
        {
            // Clearing the output before each try ties the denied sound to this attempt only.
            Play.Output.GetStringBuilder().Clear();
            Play.Colour(cell, bad);
            Assert.Equal(0, Play.Cells[cell].IntValue);
            Assert.Contains("sound \"denied\"", Play.Output.ToString());
        }

        int good = Play.Fitting(cell);
        // The left button opens the colour wheel on the cell; picking a part closes it and writes
        // the colour to both the cell and the save.
        Assert.Contains($"Colour Wheel open on row {cell / 9} column {cell % 9}", Play.Click(0, cell));
        Assert.DoesNotContain("Colour Wheel open", Play.Part(cell, good));
        Assert.Equal(good, Play.Cells[cell].IntValue);
        Assert.Equal(good, State(cell)[0]);
        Assert.Contains("sound \"entered\"", Play.Output.ToString());

        // Clicking the cell again while the wheel is open must leave the wheel closed and the
        // colour unchanged.
        Play.Click(0, cell);
        Assert.DoesNotContain("Colour Wheel open", Play.Click(0, cell));
        Assert.Equal(good, Play.Cells[cell].IntValue);

        // Part 0 of the colour wheel deletes: the cell and its saved value both go back to 0.
        Play.Colour(cell, 0);
        Assert.Equal(0, Play.Cells[cell].IntValue);
        Assert.Equal(0, State(cell)[0]);
    }

    [Fact]
    public void The_marker_wheel_toggles_markers_in_a_box_and_delete_hides_and_saves()
    {
        Play.StartGame("Level=2\n");
        int cell = Array.IndexOf(Play.Values, 0);
        CCell c = Play.Cells[cell];
        // The right button (1) opens the marker wheel; the test reopens it before each pick.
        Assert.Contains("Marker Wheel open", Play.Click(1, cell));
        Play.Part(cell, 3);
        Play.Click(1, cell);
        Play.Part(cell, 7);
        Assert.Contains($"markers on row {cell / 9} column {cell % 9}: 3 7", Play.Do("wait 0.1"));
        // Marker k is stored at position k-1 of the nine flags, so markers 3 and 7 set the third
        // and seventh flags.
        Assert.Equal(new[] { 0, 0, 1, 0, 0, 0, 1, 0, 0 }, State(cell).Skip(2).Take(9));
        Play.Click(1, cell);
        // Picking 3 again turns that marker off, leaving only marker 7 shown.
        Play.Part(cell, 3);
        Assert.Equal(new[] { false, false, false, false, false, false, true, false, false }, c.Markers.Select(m => m.renderer.enabled));
        Vector3 first = c.Markers[0].transform.position, middle = c.Markers[4].transform.position;
        // Markers sit on a 3 by 3 grid a third of a unit apart around the cell centre: marker 1 is
        // up and to the left, and marker 5 is at the centre.
        Assert.Equal((c.transform.position.x - 1 / 3f, c.transform.position.y + 1 / 3f), (first.x, first.y), new Tolerance());
        Assert.Equal((c.transform.position.x, c.transform.position.y), (middle.x, middle.y), new Tolerance());

        Play.Click(1, cell);
        // Part 0 on the marker wheel removes every marker, both shown and saved.
        Play.Part(cell, 0);
        Assert.DoesNotContain(c.Markers, m => m.renderer.enabled);
        Assert.All(State(cell).Skip(2), m => Assert.Equal(0, m));

        Play.Click(1, cell);
        Play.Part(cell, 5);
        // Play.Start sets markersOnColoredCell false, so colouring the cell hides its marker.
        Play.Colour(cell, Play.Fitting(cell));
        Assert.DoesNotContain(c.Markers, m => m.renderer.enabled);
    }

    [Fact]
    public void A_hint_dims_other_colours_and_cells_where_the_colour_cannot_go_then_undims()
    {
        Play.StartGame("Level=2\nShowHint=1\n");
        int[] v = Play.Values;
        int given = Array.FindIndex(v, x => x != 0);
        // A press holds the button down. With ShowHint on, the screen lists the 81 cells after
        // "hint):", and a trailing ~ marks a dimmed cell.
        string screen = Play.Do($"press 0 {Play.X[given % 9]} {Play.Y[given / 9]}");
        string[] shown = screen.Split("hint):\n")[1].Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries).Take(81).ToArray();
        for (int i = 0; i < 81; i++)
            Assert.Equal(v[i] != 0 ? v[i] != v[given] : !Play.Fits(v, i, v[given]), shown[i].EndsWith("~"));
        Play.Do($"release 0 {Play.X[given % 9]} {Play.Y[given / 9]}");
        // Half a second after the release, no cell is dimmed.
        Assert.DoesNotContain("~", Play.Do("wait 0.5").Split("hint):")[1]);

        // Without ShowHint in the preferences, pressing dims nothing.
        Play.StartGame("Level=2\n");
        given = Array.FindIndex(Play.Values, x => x != 0);
        Assert.DoesNotContain("~", Play.Do($"press 0 {Play.X[given % 9]} {Play.Y[given / 9]}").Split("hint):")[1]);
    }

    [Fact]
    public void The_timer_counts_unless_in_relax_mode()
    {
        Play.StartGame("");
        string before = Play.Timer(Play.Do("wait 0.1"));
        // Only the minutes and seconds are pinned, because the last field changes too fast to
        // predict; two more seconds of waiting must move the seconds to 03.
        Assert.Matches("^00:01:\\d\\d$", before);
        Assert.StartsWith("00:03:", Play.Timer(Play.Do("wait 2")));

        Play.StartGame("RelaxMode=1\n");
        // Relax mode shows no timer label, so Timer finds no match and returns an empty string.
        Assert.Equal("", Play.Timer(Play.Do("wait 0.1")));
    }

    [Fact]
    public void Loading_the_Game_scene_again_resumes_values_givens_markers_and_timer()
    {
        Play.StartGame("");
        int cell = Array.IndexOf(Play.Values, 0);
        Play.Colour(cell, Play.Fitting(cell));
        int other = Array.IndexOf(Play.Values, 0);
        Play.Click(1, other);
        Play.Part(other, 2);
        (int, bool, string)[] Shown() => Play.Cells.Select(c => (c.IntValue, c.isGiven, string.Concat(c.Markers.Select(m => m.renderer.enabled ? 1 : 0)))).ToArray();
        var before = Shown();
        string time = Play.Timer(Play.Do("wait 0.1"));

        // Output is cleared so that the check below sees only what the reload prints.
        Play.Output.GetStringBuilder().Clear();
        Play.Do("load Game");
        string screen = Play.Do("wait 0.2");
        Assert.Equal(before, Shown());
        // The times are zero-padded and fixed-width, so ordinal order is time order, and a larger
        // string means the timer resumed and kept counting.
        Assert.True(string.CompareOrdinal(Play.Timer(screen), time) > 0, Play.Timer(screen) + " after " + time);
        Assert.DoesNotContain("new game", Play.Output.ToString());
    }

    [Fact]
    public void Filling_the_last_cell_completes_the_game_and_the_next_Game_scene_is_new()
    {
        Play.StartGame("Level=0\n");
        int[] v = Play.Values;
        int[] empty = Enumerable.Range(0, 81).Where(i => v[i] == 0).ToArray();
        // Play.Values returns a fresh array, so Solve fills this copy in place, and the list of
        // empty cells says which of its values to enter.
        Assert.True(Solve(v, 0));
        foreach (int i in empty) Play.Colour(i, v[i]);
        string screen = Play.Do("wait 0.1");
        Assert.Contains("GAME OVER shown", screen);
        Assert.Contains("sound \"completed\"", Play.Output.ToString());
        Assert.Contains("GAME COMPLETED", Play.Output.ToString());
        // The timer stands still once the game is over.
        Assert.Equal(Play.Timer(screen), Play.Timer(Play.Do("wait 1")));

        Play.Do("load Game");
        Play.Do("wait 0.2");
        Assert.Contains(0, Play.Values);
        // Only the output after the completion line is searched, so the new game sound must come
        // from the reload.
        Assert.Contains("sound \"new game\"", Play.Output.ToString().Split("GAME COMPLETED")[1]);
    }

    /// <summary>
    /// Backtracks in row-major order: filled cells are skipped, and an empty one tries 1 to 9 for
    /// as long as the rest can still be solved. On failure the cell is reset to 0, leaving the
    /// caller's board as it was.
    /// </summary>
    static bool Solve(int[] v, int i)
    {
        if (i == 81) return true;
        if (v[i] != 0) return Solve(v, i + 1);
        for (v[i] = 1; v[i] <= 9; v[i]++)
            if (Play.Fits(v, i, v[i]) && Solve(v, i + 1)) return true;
        v[i] = 0;
        return false;
    }

    [Fact]
    public void TestBench_takes_its_own_settings_and_resumes_a_saved_state()
    {
        // Uses Play.Start alone and then loads TestBench; the checks below expect the scene's own
        // settings, not the saved Level=4.
        Play.Start("Level=4\n");
        Play.Do("load TestBench");
        Play.Do("wait 1.5");
        Assert.InRange(Play.Values.Count(x => x == 0), 10, 18);
        Assert.Equal((false, true, true, 5, 1.5f),
            (GameConfig.showTimer, GameConfig.showHint, GameConfig.markersOnColoredCell, GameConfig.hintLightness, GameConfig.hintTime));
        int cell = Array.IndexOf(Play.Values, 0);
        CCell c = Play.Cells[cell];
        Vector3 marker = c.Markers[8].transform.position - c.transform.position;
        // In this scene marker 9 sits 0.3 units from the cell centre at 70 degrees (7π/18), unlike
        // the grid in the Game scene.
        Assert.Equal((0.3f * MathF.Cos(MathF.PI * 7 / 18), 0.3f * MathF.Sin(MathF.PI * 7 / 18)), (marker.x, marker.y), new Tolerance());
        Play.Click(1, cell);
        Play.Part(cell, 4);
        Play.Colour(cell, Play.Fitting(cell));
        // markersOnColoredCell is on here, so marker 4 stays shown after the colour is set.
        Assert.True(c.Markers[3].renderer.enabled);

        int[] before = Play.Values;
        Play.Do("load TestBench");
        Play.Do("wait 0.2");
        // Reloading the scene resumes the saved board and its markers instead of making a new one.
        Assert.Equal(before, Play.Values);
        Assert.True(Play.Cells[cell].Markers[3].renderer.enabled);
    }

    /// <summary>
    /// Equates float pairs that lie within 1e-4 in each part; GetHashCode returns 0 for every pair,
    /// so only Equals decides.
    /// </summary>
    class Tolerance : System.Collections.Generic.IEqualityComparer<(float, float)>
    {
        public bool Equals((float, float) a, (float, float) b) => Math.Abs(a.Item1 - b.Item1) < 1e-4 && Math.Abs(a.Item2 - b.Item2) < 1e-4;
        public int GetHashCode((float, float) a) => 0;
    }
}
