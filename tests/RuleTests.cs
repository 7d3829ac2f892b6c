/*
 * Checks the game's refusals and limits through the same scene: too little gold, the wrong phase,
 * a full bench, the top level, merge chains, lost health, enemy counts and banner sizing. Most
 * tests count gold through rewards of one each and compare texts, offers and cells before and
 * after a press that must change nothing.
 */
using System.Collections.Generic;
using System.Linq;
using AutoChess;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, through the start's scene.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Scans all 64 cells, using x = i / 8 and y = i % 8, so i = 13 reads Cell_1_5, and keeps only
    /// enemy units.
    /// </summary>
    private static List<UnitBase> Enemies() =>
        Enumerable.Range(0, 64).Select(i => UnitAt($"Cell_{i / 8}_{i % 8}")).Where(x => x != null && x.IsEnemy()).ToList();

    [Fact]
    public void ShortGoldRefusesRollBuyAndExperience()
    {
        // With 1 gold, the 2-gold roll and the 5-gold experience change nothing. The first buy
        // spends the 1 gold; the second is refused, its offer stays shown and only one slot is
        // used.
        Start();
        var offers = S.ShopItems.Select(x => x.GetDef()).ToList();
        Press("roll");
        Press("exp");
        Assert.Equal(1, Gold);
        Assert.Equal(offers, S.ShopItems.Select(x => x.GetDef()));
        Assert.Equal("Level: 1", S.Level.text);
        Press("buy0");
        Press("buy1");
        Assert.Equal(0, Gold);
        Assert.True(S.ShopItems[1].gameObject.activeSelf);
        Assert.Single(S.Slots, x => S.Field.GetUnitByCell(x) != null);
    }

    [Fact]
    public void OutsidePrepareRollAndBuyAreRefusedAndEachPrepareRollsFree()
    {
        // After the buy, gold is 0; in Ready five rewards give 5. The roll and buy presses are
        // taken but change neither gold nor offers. Nine seconds later the next prepare has rolled
        // every offer anew at no cost, including the one bought earlier, and gold is 6.
        Start();
        Press("buy0");
        Scene.Run(240);
        Assert.Equal("Ready", S.Status.text);
        Reward(5);
        var offers = S.ShopItems.Select(x => x.GetDef()).ToList();
        Assert.True(Press("roll"));
        Assert.True(Press("buy1"));
        Assert.Equal(5, Gold);
        Assert.Equal(offers, S.ShopItems.Select(x => x.GetDef()));
        Assert.True(S.ShopItems[1].gameObject.activeSelf);
        Scene.Run(9);
        Assert.Equal("Prepare", S.Status.text);
        Assert.Equal(6, Gold);
        Assert.All(S.ShopItems, x => Assert.True(x.gameObject.activeSelf));
    }

    [Fact]
    public void AFullBenchRefusesTheNextUnit()
    {
        // Any stops at the first offer that buys, so each pass buys at most one unit or else
        // rolls, until all eight slots are filled. After that, a further buy must keep both the
        // gold and the offer.
        Start();
        while (S.Field.GetEmptySlots().Count > 0)
        {
            Reward(2);
            if (!Enumerable.Range(0, 3).Any(i => Press("buy" + i)))
            {
                Press("roll");
            }
        }
        Reward(3);
        Press("roll");
        int gold = Gold;
        Press("buy0");
        Assert.Equal(gold, Gold);
        Assert.True(S.ShopItems[0].gameObject.activeSelf);
    }

    [Fact]
    public void ExperienceIsRefusedAtTheTopLevel()
    {
        // Each pass adds 5 and spends 5 on experience, so gold stays at 1 until level 10. The last
        // five rewards leave 6 because experience is refused, and the limit stays at 10.
        Start();
        while (S.Level.text != "Level: 10")
        {
            Reward(5);
            Assert.True(Press("exp"));
        }
        Reward(5);
        Press("exp");
        Assert.Equal(6, Gold);
        Assert.Equal("0/10", S.Chess.text);
    }

    [Fact]
    public void MergesChainToLevelTwoFromBoardUnitsOnlyAndSellForNine()
    {
        // The first knight stays on the bench, and with two knights on the board cell 1_0 is still
        // level 0, so the bench knight does not join the merge. The next three merge at 0_0 and
        // three more at 0_1. The last three make a third level-1 unit, and the three level-1 units
        // then chain into 0_0 at level 2, shown as Level: 3.
        Start();
        Buy("knight");
        Buy("knight", "Cell_0_0");
        Buy("knight", "Cell_1_0");
        Assert.Equal(0, UnitAt("Cell_1_0").GetLevel());
        Buy("knight", "Cell_2_0");
        Buy("knight", "Cell_0_1");
        Buy("knight", "Cell_1_1");
        Buy("knight", "Cell_2_1");
        Assert.Equal(1, UnitAt("Cell_0_1").GetLevel());
        Buy("knight", "Cell_0_2");
        Buy("knight", "Cell_1_2");
        Buy("knight", "Cell_2_2");
        Assert.Equal(2, UnitAt("Cell_0_0").GetLevel());
        Assert.Equal("1/1", S.Chess.text);
        Assert.Equal("Level: 3", S.Level.text);

        // With a level-2 unit on the board, at least one enemy is level 1 or higher. After the
        // round and five more seconds, the level-2 knight sells for 9, one gold for each of the
        // nine level-0 knights that made it.
        Assert.True(Press("start"));
        Assert.Contains(Enemies(), x => x.GetLevel() >= 1);
        FightRound();
        Scene.Run(5);
        Scene.Click("Cell_0_0");
        int gold = Gold;
        Press("sell");
        Assert.Equal(gold + 9, Gold);
        Assert.Null(UnitAt("Cell_0_0"));
    }

    [Fact]
    public void LostRoundsCostOneHealthPerEnemyUntilTheGameIsOver()
    {
        // With nothing on the board each round ends at once: round 1 costs 1 health and pays 1
        // gold, round 2 costs 2 and pays 2. Rounds repeat until the game-over panel shows at 0
        // health, and 30 seconds later the status reads Game over.
        Start();
        Press("start");
        Assert.Equal("Round over", S.Status.text);
        Assert.Equal("Health: 99", S.Health.text);
        Assert.Equal(2, Gold);
        Scene.Run(5);
        Press("start");
        Assert.Equal("Health: 97", S.Health.text);
        Assert.Equal(4, Gold);
        for (int i = 0; i < 60 && !S.GameOverPanel.activeSelf; i++)
        {
            Scene.Run(5);
            Press("start");
        }
        Assert.True(S.GameOverPanel.activeSelf);
        Assert.Equal("Health: 0", S.Health.text);
        Scene.Run(30);
        Assert.Equal("Game over", S.Status.text);
    }

    [Fact]
    public void EnemiesMatchTheBoardLimitAndAreNoKripsPastLevelOne()
    {
        // Gold 1 plus 14 is 15, which pays for three experience steps of 5. The limit becomes 4,
        // and the first round then brings four enemies, none of them krips.
        Start();
        Reward(14);
        Press("exp");
        Press("exp");
        Press("exp");
        Assert.Equal("0/4", S.Chess.text);
        Buy("knight", "Cell_3_1");
        Press("start");
        var enemies = Enemies();
        Assert.Equal(4, enemies.Count);
        Assert.DoesNotContain(enemies, x => x.GetDef().unitId == "krip");
    }

    [Fact]
    public void BannerHeightStepsWithTheScreenAndTheCanvasScale()
    {
        // At 1080 by 1920 and dpi 0 the banner is 90 high. Each banner-on recomputes it from the
        // current screen: 50 at 400 by 700, and 11 at 200 by 300 with the canvas scale set to 3.
        // The main panel is shortened by the same amount.
        Start();
        Assert.Equal(90, S.BannerPanel.sizeDelta.y);
        Screen.height = 700;
        Screen.width = 400;
        Press("banner-on");
        Assert.Equal(50, S.BannerPanel.sizeDelta.y);
        Screen.height = 300;
        Screen.width = 200;
        Object.FindObjectOfType<Canvas>().scaleFactor = 3;
        Press("banner-on");
        Assert.Equal(11, S.BannerPanel.sizeDelta.y);
        Assert.Equal(-11, S.MainPanel.sizeDelta.y);
    }

    [Fact]
    public void TurningTheScreenReloadsTheBannerAndSwitchesItsSprite()
    {
        // Swapping width and height and running a frame switches the offline banner to the
        // landscape sprite and reloads the banner exactly once; swapping back restores the
        // portrait sprite.
        Start();
        Assert.Same(S.PortraitBanner, S.OfflineBanner.GetComponent<UnityEngine.UI.Image>().sprite);
        AdsController.Calls.Clear();
        Screen.width = 1920;
        Screen.height = 1080;
        Scene.Run(0.1f);
        Assert.Same(S.LandscapeBanner, S.OfflineBanner.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Equal(new[] { "ReloadBanner" }, AdsController.Calls.Where(x => x == "ReloadBanner"));
        Screen.width = 1080;
        Screen.height = 1920;
        Scene.Run(0.1f);
        Assert.Same(S.PortraitBanner, S.OfflineBanner.GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void OffAndroidTheSdkIsSkipped()
    {
        // Off Android, a reward press adds no gold and the log gets no video or interstitial call.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Start();
        AndroidSdk.Calls.Clear();
        Press("reward");
        Press("interstitial");
        Assert.Equal(1, Gold);
        Assert.DoesNotContain(AndroidSdk.Calls, x => x.Contains("video") || x.Contains("interstitialAds"));
    }
}
