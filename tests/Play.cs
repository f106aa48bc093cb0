using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the program as a player does: the example's start, saved preferences and typed commands.</summary>
static class Play
{
    public static readonly int[] X = { 148, 208, 268, 340, 400, 460, 532, 592, 652 };
    public static readonly int[] Y = { 552, 492, 432, 360, 300, 240, 168, 108, 48 };
    public static StringWriter Output;

    /// <summary>A fresh start of the program with these saved preferences; the web goes to 127.0.0.1 on the port.</summary>
    public static void Start(string prefs, int port = 0)
    {
        File.WriteAllText(PlayerPrefs.path = Path.GetTempFileName(), prefs);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + (port == 0 ? ClosedPort() : port));
        GUISettings.startNewGame = true;
        GameConfig.CurrentGameState = "|";
        GameConfig.markersOnColoredCell = false;
        Console.SetOut(Output = new StringWriter());
        Host.Boot();
    }

    /// <summary>Starts and waits past the intro and until the new board's colours have settled.</summary>
    public static void StartGame(string prefs)
    {
        Start(prefs);
        Do("wait 5.5");
        Assert.Equal("Game", Engine.Scene);
    }

    static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static string Do(string command) => Host.Execute(command);

    public static CCell[] Cells => Engine.Objects.First(o => o.name == "Sudoku").GetComponent<CSudoku>().Cells;

    public static int[] Values => Cells.Select(c => c.IntValue).ToArray();

    public static string Click(int button, int cell) => Do($"click {button} {X[cell % 9]} {Y[cell / 9]}");

    /// <summary>Clicks the wheel part over a cell: part k is centred at 90 + 36k degrees, 42 pixels out.</summary>
    public static string Part(int cell, int part)
    {
        double a = (90 + 36 * part) * Math.PI / 180;
        return Do($"click 0 {X[cell % 9] + Math.Round(42 * Math.Cos(a))} {Y[cell / 9] + Math.Round(42 * Math.Sin(a))}");
    }

    /// <summary>Opens the colour wheel on a cell and picks a colour (0 deletes).</summary>
    public static string Colour(int cell, int value)
    {
        Click(0, cell);
        return Part(cell, value);
    }

    public static bool SameUnit(int a, int b) =>
        a / 9 == b / 9 || a % 9 == b % 9 || (a / 27 == b / 27 && a % 9 / 3 == b % 9 / 3);

    /// <summary>The values a cell may take under the row, column and region rules.</summary>
    public static bool Fits(int[] board, int cell, int value) =>
        Enumerable.Range(0, 81).All(j => j == cell || !SameUnit(cell, j) || board[j] != value);

    /// <summary>The first colour the cell may take on the board as it is.</summary>
    public static int Fitting(int cell) => Enumerable.Range(1, 9).First(x => Fits(Values, cell, x));

    public static string Timer(string screen) => Regex.Match(screen, "label \"(\\d\\d:\\d\\d:\\d\\d)\"").Groups[1].Value;
}
