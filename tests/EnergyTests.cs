/*
 * Drives the game scene through SceneTest's helpers and checks energy: what a game costs, refills
 * over time and on resume, the out-of-energy popup, the bar's video and pack offers, the extra
 * moves and time offer, and a hint without enough energy. Screen texts are read from Look's
 * output. The stub store declines every purchase, so pack and time purchases here end in the
 * failure popup. The video's outcome is chosen through AdsManagerScript.instance.result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The energy bar, the energy popups, the video reward and the out-of-moves/time offer.</summary>
public class EnergyTests : SceneTest
{
    /// <summary>
    /// Shorthand for the live energy state in the current player data; the tests both read it and
    /// overwrite it.
    /// </summary>
    private static EnergySystem Energy { get { return GameData.playerData.energySystem; } }

    [Fact]
    public void AGameCostsOneEnergyThatComesBackWithTimeAndAfterAPause()
    {
        Start();
        Assert.Equal("16/16", Text(Look(), "EnergyText"));
        Assert.Equal("Full", Text(Look(), "Time2Text"));
        OpenLevelOne();
        string look = Look();
        Assert.Equal("15/16", Text(look, "EnergyText"));
        Assert.Equal("+1", Text(look, "Time1Text"));
        // After one game the bar counts down to the next point; the pattern allows anything from
        // 04:40 to 04:59.
        Assert.Matches("^in 04:[45][0-9]$", Text(look, "Time2Text"));

        // Backdating the last grant by one fill period plus a second makes a point due; 1.1
        // seconds of simulated play (33 frames) gives the bar the frames to grant it.
        Energy.lastGrantTime = DateTime.Now.AddMinutes(-Energy.energySystemFillRateMin).AddSeconds(-1).ToBinary();
        Run("wait 1.1");
        Assert.Equal("16/16", Text(Look(), "EnergyText"));

        Click("BackButton");
        Run("click -2.75 2.06", "wait 1", "pause");
        // With the last grant 2.5 periods ago and 10 points, resuming grants the two whole
        // periods, giving 12, and the half period left shows as the countdown (02:30 if a period
        // is five minutes).
        Energy.lastGrantTime = DateTime.Now.AddMinutes(-2.5 * Energy.energySystemFillRateMin).ToBinary();
        Energy.currentCount = 10;
        Run("resume");
        Assert.Equal(12u, Energy.currentCount);
        Assert.Matches("^in 02:[23][0-9]$", Text(Look(), "Time2Text"));

        // A destroyed bar no longer hears energy changes.
        Click("BackButton");
        // The short wait lets frames run, since destruction takes effect at the end of a frame;
        // afterwards energy changes must not play the bar's sound.
        UnityEngine.Object.Destroy(GameObject.Find("EnergySystemBox"));
        Run("wait 0.1");
        List<AudioClip> played = Find<AudioSource>("Main Camera").playedClips;
        played.Clear();
        EnergySystemUtilsScript utils = Find<EnergySystemUtilsScript>("GameManager");
        utils.decreaseLives(1);
        utils.increaseLives(1);
        Assert.DoesNotContain(played, clip => clip.name == "sound_openGotEnergy");
    }

    [Fact]
    public void NoEnergyAtALevelStartAsksToWaitOrWatchAVideo()
    {
        Start();
        // With no energy and a grant made just now, a full refill period remains, shown as 4
        // minutes; no level header means the level did not open.
        Energy.currentCount = 0;
        Energy.lastGrantTime = DateTime.Now.ToBinary();
        OpenLevelOne();
        string look = Look();
        Assert.Equal("Out of energy", Text(look, "TitleText"));
        Assert.Equal("Wait 4 minutes, or watch a video to get +7 energy", Text(look, "MessageText"));
        Assert.Contains("[click] NoButton", look);
        Assert.Null(Text(look, "GameHeader"));

        // A watched video gives 7 energy; Next then opens the level, which costs one, leaving 6.
        Click("YesButton", 0.5f);
        Assert.Equal(7u, Energy.currentCount);
        look = Look();
        Assert.Equal("Now you have enough energy to play", Text(look, "MessageText"));
        Assert.DoesNotContain("[click] NoButton", look);
        Click("NextButton", 2);
        Assert.Equal("Level  1", Text(Look(), "GameHeader"));
        Assert.Equal(6u, Energy.currentCount);

        Click("BackButton");
        // Refusing at zero energy closes the popup and leaves the level selection showing its nine
        // boxes.
        Energy.currentCount = 0;
        Run("click -2.75 2.06", "wait 1");
        Click("NoButton");
        look = Look();
        Assert.DoesNotContain("TitleText", look);
        Assert.Equal(9, Count(look, "[click] LevelSelectionBox(Clone)"));
    }

    [Fact]
    public void TheEnergyBarOffersAVideoAndPacks()
    {
        Start();
        Energy.currentCount = 5;
        Click("EnergySystemBox", 0.5f);
        Assert.Equal("(+7 energy)", Text(Look(), "WhatAVideoDetailsText"));
        Click("VideoButton", 0.5f);
        Assert.Equal(12u, Energy.currentCount);
        Assert.DoesNotContain("WhatAVideoDetailsText", Look());

        // Skipped and failed videos each show their own failure text, and the pack buttons are not
        // clickable while that popup is open.
        AdsManagerScript.instance.result = ShowResult.Skipped;
        Click("EnergySystemBox", 0.5f);
        Click("VideoButton", 0.5f);
        Assert.Equal("You skipped the ad :-(", Text(Look(), "FailText"));
        Assert.DoesNotContain("[click] SmallPackButton", Look());
        Click("CloseButton", 0.5f);

        AdsManagerScript.instance.result = ShowResult.Failed;
        Click("EnergySystemBox", 0.5f);
        Click("VideoButton", 0.5f);
        Assert.Equal("Ad show failed", Text(Look(), "FailText"));
        Click("CloseButton", 0.5f);

        Click("EnergySystemBox", 0.5f);
        // The store declines the small pack, so the log records the failure and energy stays at
        // the 12 from the earlier video.
        Click("SmallPackButton", 0.5f);
        Assert.Contains("Purchase failed: sp_small_energy_pack", log.ToString());
        Assert.Equal("Purchase failed :-(", Text(Look(), "FailText"));
        Assert.Equal(12u, Energy.currentCount);
    }

    [Fact]
    public void OutOfMovesOrTimeWithEnergyOffersMore()
    {
        Start();
        // With energy left, running out of moves stops play and offers eight moves for energy;
        // buying costs one point and resumes play with 08 on the counter.
        UseTheLastMove();
        Assert.Equal("+8 moves for:", Text(Look(), "LineText"));
        Assert.Equal("More moves?", Text(Look(), "HeaderText"));
        Assert.False(GameData.gameBoxScript.isPlaying());

        uint energy = Energy.currentCount;
        Click("EnergyBuyButton", 0.5f);
        Assert.Equal(energy - 1, Energy.currentCount);
        Assert.True(GameData.gameBoxScript.isPlaying());
        Assert.Equal("08", Text(Look(), "MovesCounter"));

        // The test expects the time to have run out after 32 seconds (960 frames); the store
        // declines the extra time, and closing the failure popup leaves the out-of-time message.
        Run("wait 32");
        Assert.Equal("+7 sec for:", Text(Look(), "LineText"));
        Click("PurchaseButton", 0.5f);
        Assert.Contains("Purchase failed: sp_extra_time", log.ToString());
        Assert.Equal("Purchase failed :-(", Text(Look(), "FailText"));
        Click("CloseButton");
        Assert.Equal("You ran out of time", Text(Look(), "MessageText"));
    }

    [Fact]
    public void AHintWithoutEnoughEnergyOpensTheEnergyPopup()
    {
        Start();
        OpenLevelOne();
        Play();
        // Two points are too few for a hint here: the energy popup opens instead, no hint is
        // applied and no energy is taken.
        Energy.currentCount = 2;
        Click("HintButton", 0.5f);
        Assert.Equal("(+7 energy)", Text(Look(), "WhatAVideoDetailsText"));
        Assert.False(GameData.gameBoxScript.userAlreadyAppliedHint());
        Assert.Equal(2u, Energy.currentCount);
    }
}
