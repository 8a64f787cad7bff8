/*
 * Checks store products, the info box, the rate request, the blocked screen and the drifting
 * clouds. Purchases run through UnityPurchasing.PayForTest, and each test then waits so the game
 * can handle the purchase. A store opened without payment logs a failed purchase, which the tests
 * find in the captured error log. Some tests first set fields on GameData.playerData to reach a
 * state directly, such as the games-played count, a blocked user or an unlocked level.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The store, remove-ads, the info box, the rate request, the blocked user and the clouds.</summary>
public class StoreAndInfoTests : SceneTest
{
    [Fact]
    public void ALockedDifficultyOpensTheStoreAndUnlocksOncePaid()
    {
        Start();
        Click("DifficultyLevelBoxMedium");
        // Tapping a locked difficulty opens the store. With no payment the purchase fails, and the
        // box stays locked.
        Assert.Contains("Purchase failed: sp_medium_level", log.ToString());
        Assert.True(Locked("Medium"));
        // No world name shows, so the world screen did not open.
        Assert.Null(Text(Look(), "WorldNameText"));

        // Paying for Hard unlocks only Hard, even though Medium before it stays locked.
        UnityPurchasing.PayForTest("sp_hard_level");
        Run("wait 1");
        Assert.False(Locked("Hard"));
        Assert.True(Locked("Medium"));
        Click("DifficultyLevelBoxHard");
        // Hard is index 2 in the Easy, Medium, Hard, Extreme order.
        Assert.Equal(2, GameData.playerData.currentDifficaulty);
        Assert.Equal("World 1", Text(Look(), "WorldNameText"));
    }

    [Fact]
    public void EveryPaidProductTakesEffect()
    {
        Start();
        Energy(() => UnityPurchasing.PayForTest("sp_small_energy_pack"), 50);
        Energy(() => UnityPurchasing.PayForTest("sp_medium_energy_pack"), 120);
        Energy(() => UnityPurchasing.PayForTest("sp_huge_energy_pack"), 300);

        UnityPurchasing.PayForTest("sp_remove_ads");
        Run("wait 1");
        Assert.DoesNotContain("Remove ads", Look());

        // The 33rd and last move ends level 1 on moves, so the extra-moves offer appears.
        UseTheLastMove();
        Assert.Equal("+8 moves for:", Text(Look(), "LineText"));
        UnityPurchasing.PayForTest("sp_extra_moves");
        Run("wait 0.5");
        Assert.True(GameData.gameBoxScript.isPlaying());
        // Buying extra moves resumes play with 8 moves left.
        Assert.Equal("08", Text(Look(), "MovesCounter"));
        Assert.Null(Text(Look(), "LineText"));
        // The 30-second wait lets the timer run out, which brings up the extra-time offer.
        Run("wait 30");
        Assert.Equal("+7 sec for:", Text(Look(), "LineText"));
        UnityPurchasing.PayForTest("sp_extra_time");
        Run("wait 0.5");
        Assert.True(GameData.gameBoxScript.isPlaying());
        Assert.Null(Text(Look(), "LineText"));
    }

    /// <summary>
    /// Checks that a purchase adds exactly the pack size to energy. For example, 5 before the small
    /// pack gives 55.
    /// </summary>
    private void Energy(System.Action pay, uint pack)
    {
        uint before = GameData.playerData.energySystem.currentCount;
        pay();
        Run("wait 0.5");
        Assert.Equal(before + pack, GameData.playerData.energySystem.currentCount);
    }

    [Fact]
    public void RemoveAdsFadesInOnTheMenusAndOpensTheStore()
    {
        Start();
        Assert.Equal("Remove ads", Text(Look(), "RemoveAdsText"));
        Click("RemoveAdsButton");
        Assert.Contains("Purchase failed: sp_remove_ads", log.ToString());
        OpenLevelOne();
        // The remove-ads text is hidden while a level is open and comes back on the menus.
        Assert.Null(Text(Look(), "RemoveAdsText"));
        Click("BackButton");
        Assert.Equal("Remove ads", Text(Look(), "RemoveAdsText"));
    }

    [Fact]
    public void TheInfoBoxResetsRatesRestoresAndCloses()
    {
        Start();
        // Level 4 is unlocked here so the reset below can be seen to lock it again.
        GameData.playerData.worldsData[0][0].levels[4].isLocked = false;
        Click("InfoButton");
        string look = Look();
        Assert.Equal("Slide the tiles back into the picture", Text(look, "AboutUsText"));
        Assert.Equal("Reset progress", Text(look, "ResetGameDataText"));
        Assert.Equal("Rate us", Text(look, "RateUsText"));
        Assert.Equal("Developed by the tile game team", Text(look, "DevelopedByText"));

        // Click returns what the command printed, and opening a link prints its address.
        Assert.Contains("open URL: https://play.google.com/store/apps/details?id=com.example.tilegame", Click("RateUsButton"));
        Assert.True(GameData.playerData.userRatedApp);

        Click("RestorePurchaseButton");
        Assert.Contains("Transactions restored: True", log.ToString());
        // Restoring purchases leaves the difficulty screen in place.
        Assert.Equal(4, Count(Look(), "DifficultyText"));

        Click("ResetGameDataButton");
        Assert.True(GameData.playerData.worldsData[0][0].levels[4].isLocked);
        Assert.False(GameData.playerData.userRatedApp);
        // Reset closes the info box at once, without going through its close button.
        Assert.Null(GameObject.Find("InfoBox(Clone)"));
        Assert.Equal(4, Count(Look(), "DifficultyText"));

        Click("InfoButton");
        // With only 0.3 seconds to settle, the box is still there, and it is destroyed about a
        // second later.
        Click("CloseButton", 0.3f);
        Assert.NotNull(GameObject.Find("InfoBox(Clone)"));
        Run("wait 1");
        Assert.Null(GameObject.Find("InfoBox(Clone)"));
        Assert.Null(Text(Look(), "AboutUsText"));
    }

    [Fact]
    public void TheRateRequestComesBeforeALevelOnceEnoughGamesWerePlayed()
    {
        Start();
        GameData.playerData.rateUsSystem.enabled = true;
        // Fifteen games since the last request is enough for the request to show before the next
        // level.
        GameData.playerData.rateUsSystem.numOfGamesSinceLastShown = 15;
        OpenLevelOne();
        Assert.Contains("[click] RateYesButton", Look());
        Assert.Null(Text(Look(), "GameHeader"));
        // Showing the request sets the games counter back to zero.
        Assert.Equal(0, GameData.playerData.rateUsSystem.numOfGamesSinceLastShown);

        Assert.Contains("open URL: https://play.google.com/", Click("RateYesButton"));
        Assert.True(GameData.playerData.rateUsSystem.userPressedYesOnRate);
        Click("CloseButton", 2);
        Assert.Equal("Level  1", Text(Look(), "GameHeader"));
    }

    [Fact]
    public void ABlockedUserSeesOnlyTheMessage()
    {
        Start();
        GameData.playerData.userControl.isUserBlocked = true;
        GameData.playerData.userControl.blockedMessage = "This account is blocked";
        GameData.SaveData();
        // Start runs a second time so the scene is rebuilt from the saved, blocked data.
        Start();
        string look = Look();
        // The blocked screen shows one line only. Carriage returns are removed so the check works
        // with any line ending.
        Assert.Equal("BlockedText (0.00, 0.00): This account is blocked\n", look.Replace("\r", ""));
    }

    [Fact]
    public void CloudsDriftLeftAndAreDestroyedPastTheEdge()
    {
        Start();
        GameObject cloud = GameObject.Find("cloud(Clone)");
        Assert.NotNull(cloud);
        float x = cloud.transform.position.x;
        Run("wait 1");
        Assert.True(cloud.transform.position.x < x);
        Run("wait 30");
        // After 30 more seconds the cloud has drifted past the edge and been destroyed, while a
        // new cloud has been created.
        Assert.True(cloud == null);
        Assert.NotNull(GameObject.Find("cloud(Clone)"));
    }
}
