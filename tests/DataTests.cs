/*
 * Checks GameData's saved progress and level formula, the language strings, the rate-box rule and
 * GeneralUtilsScript's XML value readers. The first test drives the scene through SceneTest's
 * helpers, using strings in the player's command form (click X Y, wait S). The other tests call
 * the game code directly, after either replacing GameData.playerData with a fresh PlayerData or
 * calling GameData.ResetData.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>GameData, the strings, the rate rule and the XML value readers.</summary>
public class DataTests : SceneTest
{
    [Fact]
    public void ProgressSurvivesARestart()
    {
        Start();
        // The test expects that finishing this level, index 8 of world index 5 at difficulty 0,
        // unlocks Medium once Easy's world list has been opened and left again.
        GameData.playerData.worldsData[0][5].levels[8].finished = true;
        Click("DifficultyLevelBoxEasy");
        Click("BackButton");
        Assert.False(Locked("Medium"));
        Click("DifficultyLevelBoxMedium");
        Run("click 0 0", "wait 1.5", "click -2.75 2.06", "wait 4.5");
        Play();
        Win();
        Assert.Equal(4, GameData.picParts.GetLength(0));

        // A second start must read back what the first run saved: difficulty 1, three stars on the
        // won level, the next level unlocked, and one energy spent on the game, shown as 15/16.
        Start();
        GameData.WorldData world = GameData.playerData.worldsData[1][0];
        Assert.Equal(1, GameData.playerData.currentDifficaulty);
        Assert.Equal(3, world.levels[0].numOfStars);
        Assert.False(world.levels[1].isLocked);
        Assert.Equal(15u, GameData.playerData.energySystem.currentCount);
        Assert.Equal("15/16", Text(Look(), "EnergyText"));
    }

    [Fact]
    public void LevelParametersFollowTheFormula()
    {
        GameData.playerData = new PlayerData();
        GameData.LevelData level = new GameData.LevelData { levelIndex = 4 };
        GameData.SetLevelParams(level, 2, 3);
        // (2.1 + 0.3*2) * (4 + 3) + 2*3 = 24.9
        Assert.Equal(24, level.scrumbleNum);
        // Moves are five per scramble plus the third argument, 24 * 5 + 3 = 123, and time is five
        // seconds per scramble, 24 * 5 = 120.
        Assert.Equal(24 * 5 + 3, level.movesLimit);
        Assert.Equal(24 * 5, level.timeLimit);

        // With these factors set, the test expects 12 more moves (mp5 of 4 times 3), no time limit
        // once tp1 is non-zero, and no moves limit when the third argument is 2 or 0.
        LevelsFormulaConfig c = GameData.playerData.levelsFormulaConfig;
        c.offsetWorldMovesFactor = 1;
        c.skipWorldMovesFactor = 2;
        c.mp5 = 4;
        c.tp1 = 5;
        GameData.SetLevelParams(level, 2, 3);
        Assert.Equal(24 * 5 + 3 + 4 * 3, level.movesLimit);
        Assert.Equal(0, level.timeLimit);
        GameData.SetLevelParams(level, 2, 2);
        Assert.Equal(0, level.movesLimit);
        GameData.SetLevelParams(level, 2, 0);
        Assert.Equal(0, level.movesLimit);
    }

    [Fact]
    public void AWorldIsFinishedWhenItsStarsReachItsMinimum()
    {
        GameData.ResetData();
        GameData.WorldData world = GameData.playerData.worldsData[3][2];
        Assert.Equal(15, world.minStars);
        Assert.True(world.isLocked && !world.levels[0].isLocked && world.levels[1].isLocked);
        // Seven levels at two stars make 14, one short of the minimum of 15; one star on the
        // eighth level reaches exactly 15, and that is enough.
        for (int i = 0; i < 7; i++) world.levels[i].numOfStars = 2;
        Assert.False(GameData.HasUserFinishedThisWorld(3, 2));
        world.levels[7].numOfStars = 1;
        Assert.True(GameData.HasUserFinishedThisWorld(3, 2));
    }

    [Fact]
    public void AMissingLanguageFallsBackToEnglishAndTimesAreMinutesAndSeconds()
    {
        // An unknown language name leaves English in place; 75 seconds formats as 01:15 and 600 as
        // 10:00, with both fields two digits.
        LangScript.setLanguage("Klingon");
        Assert.Equal("English", LangScript.getLanguage());
        Assert.Equal("Medium", LangScript.getString("medium"));
        Assert.Equal("01:15", GameData.getTimeText(75));
        Assert.Equal("10:00", GameData.getTimeText(600));
    }

    [Fact]
    public void TheRateRequestNeedsEnablingGamesAndDays()
    {
        GameData.playerData = new PlayerData();
        RateUsSystem rate = GameData.playerData.rateUsSystem;
        // Each condition is checked one at a time: enabled, at least 15 games since the box was
        // last shown (14 fails), more than a day since then (23 hours fails, 25 passes), and the
        // user not having rated yet.
        rate.numOfGamesSinceLastShown = 15;
        Assert.False(RateUsUtilsScript.needToShowRateBox());
        rate.enabled = true;
        Assert.True(RateUsUtilsScript.needToShowRateBox());
        rate.numOfGamesSinceLastShown = 14;
        Assert.False(RateUsUtilsScript.needToShowRateBox());
        rate.numOfGamesSinceLastShown = 15;
        rate.lastTimeShown = DateTime.Now.AddHours(-23).ToBinary();
        Assert.False(RateUsUtilsScript.needToShowRateBox());
        rate.lastTimeShown = DateTime.Now.AddHours(-25).ToBinary();
        Assert.True(RateUsUtilsScript.needToShowRateBox());
        GameData.playerData.userRatedApp = true;
        Assert.False(RateUsUtilsScript.needToShowRateBox());
    }

    [Fact]
    public void XmlValuesAreReadOrDefaulted()
    {
        // Each reader takes an element and a default; present elements are parsed, and root["x"]
        // is null because there is no x child, so every reader gives its default.
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<c><b>true</b><u>7</u><f>0.5</f><l>-9</l></c>");
        XmlElement root = doc.DocumentElement;
        GeneralUtilsScript.setBoolValue(root["b"], out bool b, false);
        GeneralUtilsScript.setUintValue(root["u"], out uint u, 1);
        GeneralUtilsScript.setFloatValue(root["f"], out float f, 1);
        GeneralUtilsScript.setLongValue(root["l"], out long l, 1);
        Assert.Equal((true, 7u, 0.5f, -9L), (b, u, f, l));
        GeneralUtilsScript.setBoolValue(root["x"], out b, true);
        GeneralUtilsScript.setUintValue(root["x"], out u, 3);
        GeneralUtilsScript.setFloatValue(root["x"], out f, 2.5f);
        GeneralUtilsScript.setLongValue(root["x"], out l, 4);
        Assert.Equal((true, 3u, 2.5f, 4L), (b, u, f, l));

        // Under de-DE the decimal separator is a comma, so a culture-dependent parse would not
        // read 0.5; expecting 0.5 checks that the float reader ignores the current culture, and
        // finally restores the culture for other tests.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            GeneralUtilsScript.setFloatValue(root["f"], out f, 1);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(0.5f, f);
    }
}
