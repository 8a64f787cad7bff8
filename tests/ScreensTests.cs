/*
 * Checks the start screen, the world carousel and the level grid by rebuilding the scene and
 * reading what look prints. Each test reaches its screen with clicks at fixed points and drags of
 * -4 along x, then counts matching lines or reads their texts.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The start, the menus and the game as PlayByOrder joins them.</summary>
public class ScreensTests : SceneTest
{
    [Fact]
    public void StartShowsTheDifficultiesWithOnlyEasyOpen()
    {
        Start();
        string look = Run("wait 1", "look");
        Assert.Equal(new[] { "Easy", "Medium", "Hard", "Extreme" }, Texts(look, "DifficultyText"));
        // Each of the four difficulty boxes shows 0 out of 162 stars.
        Assert.Equal(4, Regex.Matches(look, @"^StarsText .*: 0/162$", RegexOptions.Multiline).Count);
        Assert.False(Locked("Easy"));
        Assert.True(Locked("Medium") && Locked("Hard") && Locked("Extreme"));
        Assert.Contains("[click] InfoButton", look);
        Assert.DoesNotContain("[click] BackButton", look);
    }

    [Fact]
    public void EasyShowsSixWorldsThatScrollAndALockedOneIgnoresTaps()
    {
        Start();
        Click("DifficultyLevelBoxEasy");
        for (int world = 1; world <= 6; world++)
        {
            string look = Look();
            Assert.Equal("World " + world, Text(look, "WorldNameText"));
            Assert.Equal("0/15", Text(look, "StarsText"));
            // Each drag of -4 along x scrolls one world, so six passes check every world from 1 to
            // 6.
            Run("drag 0 0 -4 0", "wait 1.5");
        }
        // The carousel is already at World 6, which is locked, so a tap on it must open no levels.
        Run("click 0 0", "wait 1.5");
        Assert.Equal("World 6", Text(Look(), "WorldNameText"));
        Assert.DoesNotContain("LevelSelectionBox", Look());
    }

    [Fact]
    public void AWorldShowsNineLevelsWithOnlyTheFirstOpen()
    {
        Start();
        Click("DifficultyLevelBoxEasy");
        Run("click 0 0", "wait 1.5");
        string look = Look();
        Assert.Equal(9, Count(look, "[click] LevelSelectionBox(Clone)"));
        // Only the unlocked first box shows its number.
        Assert.Equal(new[] { "1" }, Texts(look, "LevelNumberText"));
        // A tap on a locked box must leave the level grid as it is.
        Run("click 0 2.06", "wait 1.5");
        Assert.Equal(9, Count(Look(), "[click] LevelSelectionBox(Clone)"));
    }
}
