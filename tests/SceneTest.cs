using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scene by typed commands, each test in a save folder of its own. Every
/// command fails the test if the game logged an error or an exception.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "tilegame-" + Guid.NewGuid());
    protected readonly StringWriter log = new StringWriter();
    private readonly TextWriter mError = Console.Error;

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Console.SetError(log);
    }

    public void Dispose()
    {
        Console.SetError(mError);
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    protected void Start()
    {
        Scene.Build();
        Run("wait 1");
    }

    protected string Run(params string[] commands)
    {
        TextWriter stdout = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string command in commands) Player.Execute(command);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Empty(Player.errors);
        return output.ToString();
    }

    protected string Look()
    {
        return Run("look");
    }

    /// <summary>Clicks the named object where `look` shows it, lets the screen settle and returns what was printed.</summary>
    protected string Click(string name, float settle = 1.5f)
    {
        Match m = Regex.Match(Look(), @"^\[click\] " + Regex.Escape(name) + @" \((\S+), (\S+)\)$", RegexOptions.Multiline);
        Assert.True(m.Success, name + " is not on screen:\n" + Look());
        return Run("click " + m.Groups[1].Value + " " + m.Groups[2].Value, "wait " + settle.ToString(CultureInfo.InvariantCulture));
    }

    protected static string Text(string look, string name)
    {
        string[] texts = Texts(look, name);
        return texts.Length > 0 ? texts[0] : null;
    }

    protected static string[] Texts(string look, string name)
    {
        MatchCollection matches = Regex.Matches(look, "^" + Regex.Escape(name) + @" \(\S+, \S+\): (.*)$", RegexOptions.Multiline);
        string[] texts = new string[matches.Count];
        for (int i = 0; i < texts.Length; i++) texts[i] = matches[i].Groups[1].Value;
        return texts;
    }

    protected static int Count(string look, string name)
    {
        return Regex.Matches(look, "^" + Regex.Escape(name) + " ", RegexOptions.Multiline).Count;
    }

    /// <summary>Whether the difficulty box shows its lock.</summary>
    protected static bool Locked(string difficulty)
    {
        return GameObject.Find("DifficultyLevelBox" + difficulty).transform.Find("LockImage").GetComponent<SpriteRenderer>().enabled;
    }

    protected static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>Easy, the first world and its first level, to the first countdown.</summary>
    protected void OpenLevelOne()
    {
        Click("DifficultyLevelBoxEasy");
        Run("click 0 0", "wait 1.5");
        Run("click -2.75 2.06", "wait 4.5");
    }

    /// <summary>From the tutorial or the countdown to play.</summary>
    protected void Play()
    {
        for (int i = 0; i < 20 && !GameData.gameBoxScript.isPlaying(); i++)
        {
            if (Look().Contains("[click] TutorialYesButton")) Click("TutorialYesButton", 0.1f);
            Run("wait 0.5");
        }
        Assert.True(GameData.gameBoxScript.isPlaying());
    }

    /// <summary>Drags the tile at board cell (x, y) into the empty cell beside it.</summary>
    protected void Slide(int x, int y)
    {
        Bounds tile = GameData.picParts[x, y].GetComponent<Renderer>().bounds;
        GamePicPartScript empty = Empty();
        float cell = tile.size.x / 0.99f;
        Run(FormattableString.Invariant($"drag {tile.center.x} {tile.center.y} {(empty.currentXIndex - x) * cell} {(empty.currentYIndex - y) * cell}"), "wait 0.3");
    }

    /// <summary>Slides the tile left of the gap, or right of it at the left edge, into the gap.</summary>
    protected void SlideBesideTheGap()
    {
        GamePicPartScript empty = Empty();
        Slide(empty.currentXIndex == 0 ? 1 : empty.currentXIndex - 1, empty.currentYIndex);
    }

    /// <summary>Starts level 1 (33 moves) and plays its last move.</summary>
    protected void UseTheLastMove()
    {
        OpenLevelOne();
        Play();
        GameData.gameBoxScript.currentLevelData.numOfSteps = 32;
        SlideBesideTheGap();
    }

    protected static GamePicPartScript Empty()
    {
        foreach (GameObject part in GameData.picParts)
        {
            if (!part.GetComponent<GamePicPartScript>().isOpen) return part.GetComponent<GamePicPartScript>();
        }
        return null;
    }

    /// <summary>Finds the shortest way back to the picture and slides the tiles along it.</summary>
    protected void Solve()
    {
        int n = GameData.picParts.GetLength(0);
        int[] board = new int[n * n];
        foreach (GameObject part in GameData.picParts)
        {
            GamePicPartScript p = part.GetComponent<GamePicPartScript>();
            board[p.currentXIndex + p.currentYIndex * n] = p.originalXIndex + p.originalYIndex * n;
        }
        GamePicPartScript empty = Empty();
        int emptyCell = empty.currentXIndex + empty.currentYIndex * n;
        List<int> path = new List<int>();
        for (int depth = 0; !Search(board, n, emptyCell, -1, depth, path); depth++) Assert.True(depth < 30);
        foreach (int cell in path) Slide(cell % n, cell / n);
    }

    /// <summary>Solves the board, then waits for the finish panel to show its stars.</summary>
    protected void Win()
    {
        Solve();
        Run("wait 7");
    }

    private static bool Search(int[] board, int n, int emptyCell, int lastEmpty, int depth, List<int> path)
    {
        int distance = 0;
        for (int i = 0; i < board.Length; i++)
        {
            if (i != emptyCell) distance += Math.Abs(i % n - board[i] % n) + Math.Abs(i / n - board[i] / n);
        }
        if (distance == 0) return true;
        if (distance > depth) return false;
        foreach (int next in new[] { emptyCell - 1, emptyCell + 1, emptyCell - n, emptyCell + n })
        {
            bool sameRow = next / n == emptyCell / n;
            if (next < 0 || next >= board.Length || next == lastEmpty || (Math.Abs(next - emptyCell) == 1 && !sameRow)) continue;
            (board[next], board[emptyCell]) = (board[emptyCell], board[next]);
            path.Add(next);
            if (Search(board, n, next, emptyCell, depth - 1, path)) return true;
            path.RemoveAt(path.Count - 1);
            (board[next], board[emptyCell]) = (board[emptyCell], board[next]);
        }
        return false;
    }

    /// <summary>How many tiles are away from their place.</summary>
    protected static int Distance()
    {
        int away = 0;
        foreach (GameObject part in GameData.picParts)
        {
            GamePicPartScript p = part.GetComponent<GamePicPartScript>();
            if (p.isOpen && (p.currentXIndex != p.originalXIndex || p.currentYIndex != p.originalYIndex)) away++;
        }
        return away;
    }
}
