/*
 * Drives a sliding-tile level through SceneTest's typed commands and checks the text that look
 * prints, along with the shared GameData state. Each test rebuilds the scene with Start, reaches a
 * level through OpenLevelOne or the same clicks, then calls Play and moves tiles with Slide,
 * SlideBesideTheGap or Solve. Win adds the wait for the finish panel. Several tests first write
 * GameData fields such as energy, move limits, steps or stars, so that one move or one solve is
 * enough to reach the case under test.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A level from its start to the finish or failed panel, and the buttons around the board.</summary>
public class GameTests : SceneTest
{
    [Fact]
    public void LevelOneCountsDownTeachesScramblesAndPlays()
    {
        Start();
        Click("DifficultyLevelBoxEasy");
        // These are OpenLevelOne's clicks, but the last wait is 1 second instead of 4.5, so the
        // countdown can be read while it runs.
        Run("click 0 0", "wait 1.5", "click -2.75 2.06", "wait 1");
        Assert.Equal("3", Text(Look(), "CounterText"));
        Run("wait 2");
        // Two more seconds take the counter from 3 to 1, so it drops by one each second.
        Assert.Equal("1", Text(Look(), "CounterText"));
        Run("wait 1");
        Assert.Equal("This level has a limit of 33 moves", Text(Look(), "TutorialText"));
        Run("wait 2");
        // The tutorial holds the level after the countdown, and play starts only once Play presses
        // its yes button.
        Assert.False(GameData.gameBoxScript.isPlaying());
        Play();
        Assert.Equal(6, GameData.gameBoxScript.currentLevelData.scrumbleNum);
        // Distance counts open tiles away from their own cell, so any value above zero shows that
        // the scramble moved tiles.
        Assert.True(Distance() > 0);
        GamePicPartScript empty = Empty();

        int emptyX = empty.currentXIndex, emptyY = empty.currentYIndex;
        // Picks the same tile that SlideBesideTheGap moves: the one left of the gap, or the
        // right-hand one when the gap is at x 0. After the slide this tile must sit in the gap's
        // old cell.
        GameObject tile = GameData.picParts[emptyX == 0 ? 1 : emptyX - 1, emptyY];
        SlideBesideTheGap();
        Assert.Same(tile, GameData.picParts[emptyX, emptyY]);
        // The moves counter counts down from the limit of 33, so one slide leaves 32.
        Assert.Equal("32", Text(Look(), "MovesCounter"));
        // Reads the seconds left from the time counter text, after its first three characters.
        int secondsLeft = int.Parse(Text(Look(), "TimeCounter").Substring(3));
        Run("wait 3");
        Assert.Equal(secondsLeft - 3, int.Parse(Text(Look(), "TimeCounter").Substring(3)));
    }

    [Fact]
    public void SolvingTheLevelShowsTheFinishPanelAndItsButtonsWork()
    {
        Start();
        OpenLevelOne();
        Play();
        Solve();
        // The particle effect is checked straight after the last slide, before the 7-second wait
        // for the finish panel.
        Assert.True(GameData.gameBoxScript.GetComponentInChildren<ParticleSystem>().isPlaying);
        Run("wait 7");
        string look = Look();
        Assert.Equal("Level  1", Text(look, "FinishGameHeader"));
        Assert.Equal(3, GameData.playerData.worldsData[0][0].levels[0].numOfStars);
        // Steps must be two digits starting with 0, so the solve used fewer than ten moves.
        Assert.Matches("^0[0-9]$", Text(look, "Steps"));
        Assert.Matches("^00:[0-9][0-9]$", Text(look, "Timer"));
        Assert.False(GameData.playerData.worldsData[0][0].levels[1].isLocked);
        // Unlocking level 2 has to reach the saved file in this test's own data folder, not only
        // the object in memory.
        Assert.Contains("<isLocked>false</isLocked>", System.IO.File.ReadAllText(System.IO.Path.Combine(dataPath, "playerData.xml")));

        Click("FinishScreenNextButton", 5);
        Assert.Equal("Level  2", Text(Look(), "GameHeader"));
        // Level 2's limit is in seconds, where level 1's was in moves.
        Assert.Equal("This level has a limit of 40 seconds", Text(Look(), "TutorialText"));
        Play();
        Win();
        Click("FinishScreenRetryButton", 4);
        Assert.Equal("Level  2", Text(Look(), "GameHeader"));
        Play();
        Win();
        Click("FinishScreenLevelsButton");
        Assert.Equal(new[] { "1", "2", "3" }, Texts(Look(), "LevelNumberText"));
    }

    [Fact]
    public void RunningOutWithNoEnergyShowsTheFailedPanel()
    {
        Start();
        // With energy at 1, the tests below check the failed panel and its retry in a low-energy
        // state.
        GameData.playerData.energySystem.currentCount = 1;
        OpenLevelOne();
        Play();
        // 31 seconds outlasts level 1's timer, so the level fails on time, not on moves.
        Run("wait 31");
        string look = Look();
        Assert.Equal("You ran out of time", Text(look, "MessageText"));
        // The failed panel's header has three spaces where the game header has two.
        Assert.Equal("Level   1", Text(look, "HeaderText"));

        // Energy is set back to 1 so the retry starts from the same state as the first attempt.
        GameData.playerData.energySystem.currentCount = 1;
        Click("FailedScreenRetryButton", 4);
        Assert.Equal("Level  1", Text(Look(), "GameHeader"));
        // A limit of 1 means the single slide below uses up every move.
        GameData.gameBoxScript.currentLevelData.movesLimit = 1;
        Play();
        SlideBesideTheGap();
        Run("wait 1");
        Assert.Equal("You ran out of moves", Text(Look(), "MessageText"));
        Click("FailedScreenLevelsButton");
        Assert.Equal(9, Count(Look(), "[click] LevelSelectionBox(Clone)"));

        // A copy of the panel restarted before its Start has run.
        FailedGameScript copy = UnityEngine.Object.Instantiate(GameObject.Find("FailedGame")).GetComponent<FailedGameScript>();
        // The copy is expected to fill in the header and the message of the last failure by
        // itself.
        copy.restart();
        Run("wait 1");
        Assert.Equal("Level   1", copy.transform.Find("HeaderText").GetComponent<Text>().text);
        Assert.Equal("You ran out of moves", copy.transform.Find("MessageText").GetComponent<Text>().text);
    }

    [Fact]
    public void FinishingAWorldOpensTheNextAndTheLastReturnsToTheDifficulties()
    {
        Start();
        GameData.WorldData world = GameData.playerData.worldsData[0][0];
        // Levels 1 to 4 of the first Easy world get three stars each, so solving level 0 is what
        // completes the world.
        for (int i = 1; i <= 4; i++) world.levels[i].numOfStars = 3;
        OpenLevelOne();
        Play();
        Solve();
        // The wait is longer than Win's 7 seconds, because completing a world moves on to the
        // world screen and shows no finish panel.
        Run("wait 9");
        Assert.False(GameData.playerData.worldsData[0][1].isLocked);
        string look = Look();
        Assert.Equal("World 2", Text(look, "WorldNameText"));
        Assert.DoesNotContain("FinishGameHeader", look);

        // Index 5 is the sixth and last Easy world.
        GameData.WorldData lastWorld = GameData.playerData.worldsData[0][5];
        lastWorld.isLocked = false;
        for (int i = 1; i <= 4; i++) lastWorld.levels[i].numOfStars = 3;
        Click("BackButton");
        Assert.Equal("Easy", Text(Look(), "DifficultyText"));
        Click("DifficultyLevelBoxEasy");
        // Four left drags, one world each as in the scrolling test, bring the last world to the
        // centre before the OpenLevelOne clicks open its first level.
        for (int i = 0; i < 4; i++) Run("drag 0 0 -4 0", "wait 1.5");
        Run("click 0 0", "wait 1.5", "click -2.75 2.06", "wait 4.5");
        Play();
        Solve();
        Run("wait 9");
        // Completing the last world returns to the difficulty screen instead of opening another
        // world.
        Assert.Equal("Easy", Text(Look(), "DifficultyText"));
        Assert.True(GameData.HasUserFinishedThisWorld(0, 5));
    }

    [Fact]
    public void BackGoesOneScreenUpFromTheGameTheLevelsAndTheWorlds()
    {
        Start();
        OpenLevelOne();
        Click("BackButton");
        Assert.Equal(9, Count(Look(), "[click] LevelSelectionBox(Clone)"));
        Click("BackButton");
        Assert.Equal("World 1", Text(Look(), "WorldNameText"));
        Click("BackButton");
        Assert.Equal("Easy", Text(Look(), "DifficultyText"));
        // The difficulty screen is the top, so it offers no Back button.
        Assert.DoesNotContain("[click] BackButton", Look());
    }

    [Fact]
    public void NumbersSoundAndHintButtons()
    {
        Start();
        OpenLevelOne();
        Play();
        Click("NumbersButton", 0.1f);
        Assert.True(GameData.playerData.NumbersEnabled);
        // Turning numbers on is expected to show eight number labels on the board.
        Assert.Equal(8, Count(Look(), "NumberText"));
        Win();
        // Showing numbers costs a star: this solve earns 2 where the same solve earns 3 without
        // them.
        Assert.Equal(2, GameData.playerData.worldsData[0][0].levels[0].numOfStars);

        // The object named "all" holds the music, which the sound button stops and starts again.
        AudioSource music = Find<AudioSource>("all");
        Click("SoundButton", 0.1f);
        Assert.False(music.isPlaying);
        // The clip count is taken while sound is off, so the next press may play no click sound of
        // its own.
        int sounds = Camera.main.GetComponent<AudioSource>().playedClips.Count;
        Click("SoundButton", 0.1f);
        Assert.Equal(sounds, Camera.main.GetComponent<AudioSource>().playedClips.Count);
        Assert.True(music.isPlaying);

        Click("FinishScreenRetryButton", 4);
        Play();
        SlideBesideTheGap();
        uint energy = GameData.playerData.energySystem.currentCount;
        Click("HintButton", 2);
        // A hint costs 3 energy, keeps the level running, and leaves at most 3 tiles out of place.
        Assert.Equal(energy - 3, GameData.playerData.energySystem.currentCount);
        Assert.True(GameData.gameBoxScript.isPlaying());
        Assert.True(GameData.gameBoxScript.userAlreadyAppliedHint());
        Assert.True(Distance() <= 3);
    }

    [Fact]
    public void AShortDragSlidesBackAndATileAwayFromTheGapStays()
    {
        Start();
        OpenLevelOne();
        Play();
        GamePicPartScript empty = Empty();
        int x = empty.currentXIndex == 0 ? 1 : empty.currentXIndex - 1, y = empty.currentYIndex;
        Bounds tile = GameData.picParts[x, y].GetComponent<Renderer>().bounds;
        float toGap = (empty.currentXIndex - x) * tile.size.x;
        // The drag covers only 40% of the way to the gap, so the tile is expected to snap back to
        // its cell and count no step.
        Run(FormattableString.Invariant($"drag {tile.center.x} {tile.center.y} {toGap * 0.4f} 0"), "wait 0.5");
        Assert.Equal(tile.center.x, GameData.picParts[x, y].GetComponent<Renderer>().bounds.center.x, 3);
        Assert.Equal(0, GameData.gameBoxScript.currentLevelData.numOfSteps);

        GameObject farTile = null;
        foreach (GameObject part in GameData.picParts)
        {
            GamePicPartScript p = part.GetComponent<GamePicPartScript>();
            // The loop keeps the last tile found whose row and column distance from the gap, added
            // together, is at least 2. Such a tile has no gap next to it, so it cannot move.
            if (Math.Abs(p.currentXIndex - empty.currentXIndex) + Math.Abs(p.currentYIndex - empty.currentYIndex) >= 2) farTile = part;
        }
        Vector3 farCenter = farTile.GetComponent<Renderer>().bounds.center;
        Run(FormattableString.Invariant($"drag {farCenter.x} {farCenter.y} 2 2"), "wait 0.5");
        Assert.Equal(farCenter, farTile.GetComponent<Renderer>().bounds.center);
        Assert.Equal(0, GameData.gameBoxScript.currentLevelData.numOfSteps);
    }

    [Fact]
    public void MoreThanHalfTheMovesCostsAStar()
    {
        Start();
        OpenLevelOne();
        Play();
        // 20 of the 33 moves are spent before solving, which puts the total above half the limit.
        GameData.gameBoxScript.currentLevelData.numOfSteps = 20;
        Win();
        Assert.Equal(2, GameData.gameBoxScript.currentLevelData.numOfStarsOfLastLevel);
        // Losing a star must still offer the Next button.
        Assert.Contains("[click] FinishScreenNextButton", Look());
    }
}
