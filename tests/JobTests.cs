/*
 * Drives the loaded scene through button presses, clicks and timed frame runs, one test per
 * player-facing feature, and checks the visible texts, objects and logged SDK or ads-controller
 * calls that result. Each test begins with the base class's fixed seed, its own prefs file and
 * Android settings. It then calls Start, which marks the tutorial as seen unless asked not to, and
 * acts only through the scene. Prices that show across tests: one reward gives one gold, a paid
 * roll costs two, experience costs five and a knight sells for one. Scene.Run advances simulated
 * seconds, so timers and unit movement finish without real waiting.
 */
using System.Linq;
using AutoChess;
using AutoChess.UI;
using Managers.Localization;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the design, through the start's scene.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartingAMatchSetsUpBoardShopAndCounters()
    {
        // A fresh match has an 8 by 8 board of cells named Cell_x_y, eight free bench slots that
        // are all among the scene's slots, one gold, round 1, full health, a 240 second timer and
        // every shop offer filled.
        Start();
        Assert.NotNull(GameObject.Find("Cell_0_0"));
        Assert.NotNull(GameObject.Find("Cell_7_7"));
        Assert.Empty(S.Field.GetEmptySlots().Except(S.Slots));
        Assert.Equal(8, S.Field.GetEmptySlots().Count);
        Assert.Equal("1", S.Gold.text);
        Assert.Equal("Round 1", S.RoundNum.text);
        Assert.Equal("Health: 100", S.Health.text);
        Assert.Equal("240", S.TimeCurrent.text);
        Assert.All(S.ShopItems, x => Assert.True(x.gameObject.activeSelf && x.GetDef() != null));
        // Before any round only the start button shows; the pause button stays hidden.
        Assert.True(S.StartButton.activeInHierarchy);
        Assert.False(S.PauseButton.activeInHierarchy);

        // The knight is left on the bench, so pressing start loses the round at once and costs one
        // health, the same single-enemy loss seen in the rule tests.
        var knight = Buy("knight");
        Assert.True(Press("start"));
        Assert.Equal("Health: 99", S.Health.text);
        var cell = GameObject.Find("Cell_0_0");
        // The short run gives the restart a frame to take effect. Afterwards the knight, the enemy
        // clone and the old cell are destroyed and test false, while a rebuilt Cell_0_0, an empty
        // bench and a 0/1 board count take their place.
        S.Game.Restart();
        Scene.Run(0.1f);
        Assert.False(knight);
        Assert.Null(GameObject.Find("krip(Clone)"));
        Assert.False(cell);
        Assert.NotNull(GameObject.Find("Cell_0_0"));
        Assert.Equal(8, S.Field.GetEmptySlots().Count);
        Assert.Equal("0/1", S.Chess.text);
    }

    [Fact]
    public void TutorialFreezesStepsEndsAndIsRemembered()
    {
        // Without the seen flag the tutorial opens on page 0 with time stopped and the top panel
        // hidden. Three next presses close it, restart time and request an interstitial at
        // position 0.
        Start(tutorial: true);
        Assert.Equal(0, Time.timeScale);
        Assert.True(S.Pages[0].activeInHierarchy);
        Assert.False(S.TopPanel.activeInHierarchy);
        Press("next");
        Assert.True(S.Pages[1].activeInHierarchy);
        Press("next");
        Press("next");
        Assert.Equal(1, Time.timeScale);
        Assert.False(S.Pages[3].activeInHierarchy);
        Assert.True(S.TopPanel.activeInHierarchy);
        Assert.Equal("SuperADManager.interstitialAds(UnityPlayerActivity, 0)", AndroidSdk.Calls.Last());

        // The same prefs file is set again before the second start, so the flag written by the
        // first run is what skips the tutorial.
        PlayerPrefs.FilePath = prefsFile;
        Start(tutorial: true);
        Assert.Equal(1, Time.timeScale);
        Assert.False(S.Pages[0].activeInHierarchy);
    }

    [Fact]
    public void PaidRollCostsTwoGoldAndShowsNewColouredOffers()
    {
        // Gold trace: 1, minus 1 for offer 0, plus 2 from rewards, minus 2 for the paid roll,
        // leaves 0. The roll refills every slot, including the one just bought, and with this seed
        // offer 0 gets a white caption.
        Start();
        Press("buy0");
        Assert.False(S.ShopItems[0].gameObject.activeSelf);
        Reward(2);
        Assert.True(Press("roll"));
        Assert.Equal(0, Gold);
        Assert.All(S.ShopItems, x => Assert.True(x.gameObject.activeSelf));
        var caption = S.ShopItems[0].GetComponentsInChildren<UnityEngine.UI.Text>()[0];
        Assert.Equal(Color.white, caption.color);
    }

    [Fact]
    public void BuyingPutsTheUnitOnTheFirstFreeSlotSelectedAndHidesTheOffer()
    {
        // With the starting gold of 1 the second offer is bought outright, leaving 0. The unit
        // lands in the first slot and becomes the selection, so the name panel shows its
        // translated id.
        Start();
        var id = S.ShopItems[1].GetDef().unitId;
        Assert.True(Press("buy1"));
        Assert.Equal(0, Gold);
        Assert.False(S.ShopItems[1].gameObject.activeSelf);
        Assert.Equal(id, S.Field.GetUnitByCell(S.Slots[0]).GetDef().unitId);
        Assert.Equal(LocalizationManager.Instance.Translate(id), S.UnitName.text);
    }

    [Fact]
    public void ClickingSelectsAndMovesOwnUnits()
    {
        // Buy leaves the knight selected on slot 0, so a click on an empty own-side cell moves it
        // there and frees the slot. One second of frames lets it arrive within 0.001 of the cell.
        Start();
        var knight = Buy("knight");
        Assert.True(Scene.Click("Cell_2_1"));
        Scene.Run(1);
        Assert.Same(knight, UnitAt("Cell_2_1"));
        Assert.True(Vector3.Distance(Cell("Cell_2_1").transform.position, knight.transform.position) < 0.001f);
        Assert.Null(S.Field.GetUnitByCell(S.Slots[0]));

        // Row 5 lies among the enemy rows (5 to 7 in the round test), and a click there leaves the
        // knight where it was.
        Scene.Click("Cell_2_5");
        Scene.Run(1);
        Assert.Same(knight, UnitAt("Cell_2_1"));

        // Clicking the hero switches the panel to the player; clicking the knight's cell brings
        // back its name, level, health, damage and description.
        Scene.Click("Hero");
        Assert.Equal("Player", S.UnitName.text);
        Scene.Click("Cell_2_1");
        Assert.Equal("Knight", S.UnitName.text);
        Assert.Equal("Level: 1", S.Level.text);
        Assert.Equal("Health: 12", S.Health.text);
        Assert.Equal("DMG:2", S.Damage.text);
        Assert.Equal("Human Warrior", S.Descr.text);
    }

    [Fact]
    public void ThreeEqualUnitsOnTheBoardMergeOnTheFirstCell()
    {
        // Three level-0 knights on the board merge into the first cell at level 1, which the panel
        // shows as Level: 2, and the other two cells are emptied.
        Start();
        Buy("knight", "Cell_0_0");
        Buy("knight", "Cell_1_0");
        Buy("knight", "Cell_2_0");
        Assert.Equal(1, UnitAt("Cell_0_0").GetLevel());
        Assert.Null(UnitAt("Cell_1_0"));
        Assert.Null(UnitAt("Cell_2_0"));
        Assert.Equal("Level: 2", S.Level.text);

        // Entries 1 and 2 of both units' per-level lists are removed after the round starts; the
        // merged unit must still finish the fight with a victory trigger.
        var merged = UnitAt("Cell_0_0");
        Assert.True(Press("start"));
        var krip = GameObject.Find("krip(Clone)").GetComponent<UnitBase>();
        merged.GetDef().paramsPerLevel.RemoveRange(1, 2);
        krip.GetDef().paramsPerLevel.RemoveRange(1, 2);
        FightRound();
        Assert.Contains("victory", merged.GetComponentInChildren<Animator>().triggers);
    }

    [Fact]
    public void SellingRefundsThePriceAndFreesTheCell()
    {
        // Buy tops gold up to 5 before buying. Whatever is left, selling the selected knight adds
        // back its price of 1, empties the cell and returns the panel to the player.
        Start();
        Buy("knight", "Cell_0_0");
        int gold = Gold;
        Assert.True(Press("sell"));
        Assert.Equal(gold + 1, Gold);
        Assert.Null(UnitAt("Cell_0_0"));
        Assert.Equal("Player", S.UnitName.text);
    }

    [Fact]
    public void BuyingExperienceRaisesTheLevelAndTheBoardLimit()
    {
        // Gold trace: 1 plus 5 rewards is 6, minus 5 for experience is 1. Level 2 allows two board
        // units. A third purchase is still placed, reading 3/2 in red, while 2/2 stayed white.
        Start();
        Reward(5);
        Assert.True(Press("exp"));
        Assert.Equal(1, Gold);
        Assert.Equal("0/2", S.Chess.text);
        Assert.Equal("Level: 2", S.Level.text);
        Buy("knight", "Cell_0_0");
        Buy("archer", "Cell_1_0");
        Assert.Equal(Color.white, S.Chess.color);
        Buy("gunner", "Cell_2_0");
        Assert.Equal("3/2", S.Chess.text);
        Assert.Equal(Color.red, S.Chess.color);
    }

    [Fact]
    public void RoundsGoFromPrepareThroughReadyAndRoundBackToPrepare()
    {
        // The 240 second prepare timer runs out into Ready, where one krip appears in rows 5 to 7.
        // Three seconds later the round runs, and it must end within 60 seconds. Five seconds
        // after that the next prepare starts with a 20 second timer and the knight back on its
        // cell, and start skips the wait straight into a round.
        Start();
        var knight = Buy("knight", "Cell_3_1");
        Scene.Run(240);
        Assert.Equal("Ready", S.Status.text);
        var enemies = Enumerable.Range(0, 8).Select(x => UnitAt($"Cell_{x}_5") ?? UnitAt($"Cell_{x}_6") ?? UnitAt($"Cell_{x}_7")).Where(x => x != null);
        Assert.Equal("krip", Assert.Single(enemies).GetDef().unitId);
        Scene.Run(3);
        Assert.Equal("Round", S.Status.text);
        for (int i = 0; i < 60 && S.Status.text == "Round"; i++)
        {
            Scene.Run(1);
        }
        Assert.Equal("Round over", S.Status.text);
        Scene.Run(5);
        Assert.Equal("Prepare", S.Status.text);
        Assert.Equal("20", S.TimeCurrent.text);
        Assert.Same(knight, UnitAt("Cell_3_1"));
        Assert.True(Press("start"));
        Assert.Equal("Round", S.Status.text);
    }

    [Fact]
    public void BattleIsFoughtAndWonWithPayAndExperience()
    {
        // There are two health bars, one for the knight and one for its enemy. The won round pays
        // one gold, moves on to round 2, costs no health and lifts the board limit to 2, read as
        // 1/2.
        Start();
        var knight = Buy("knight", "Cell_3_1");
        int gold = Gold;
        Assert.True(Press("start"));
        Assert.Equal(2, GameObject.Find("HealthBars").transform.GetComponentsInChildren<UnitHealthDisplay>().Length);
        FightRound();
        Assert.Equal("Round over", S.Status.text);
        Assert.Contains("attack", knight.GetComponentInChildren<Animator>().triggers);
        Assert.Contains("victory", knight.GetComponentInChildren<Animator>().triggers);
        Assert.Equal(gold + 1, Gold);
        Assert.Equal("Round 2", S.RoundNum.text);
        Assert.Equal("Health: 100", S.Health.text);
        Assert.Equal("1/2", S.Chess.text);
    }

    [Fact]
    public void HeavyRangedUnitsShootTracesAndExplodingProjectiles()
    {
        // The trace line, projectile and explosion may each exist for only some frames. The loop
        // therefore steps one frame at a time, at most 600, and records whether each was ever
        // seen. The played clips show that the gunner fired and the krip died, and no health was
        // lost.
        Start();
        var gunner = Buy("gunner", "Cell_3_1");
        var line = gunner.transform.GetComponentInChildren<Game.Weapons.TraceSFX>().transform.GetComponentsInChildren<Transform>()[1].gameObject;
        Press("start");
        bool traced = false, flew = false, exploded = false;
        for (int i = 0; i < 600 && S.Status.text == "Round"; i++)
        {
            Engine.Step(Scene.FrameTime);
            traced |= line.activeSelf;
            flew |= GameObject.Find("gunnerProjectile(Clone)") != null;
            exploded |= GameObject.Find("gunnerExplosion(Clone)") != null;
        }
        Assert.True(traced && flew && exploded);
        Assert.Contains(AudioSource.played, x => x.clip.name == "gunner.attackSound");
        Assert.Contains(AudioSource.played, x => x.clip.name == "krip.deadSound");
        Assert.Equal("Health: 100", S.Health.text);
    }

    [Fact]
    public void AClickedArtefactGoesToTheHeroAndShowsInThePanel()
    {
        // The seed is set again after the base class set 7, so this match's first kill drops an
        // artefact. Clicking it takes it away, and the hero panel then shows exactly one active
        // icon.
        UnityEngine.Random.InitState(ArtefactSeed);
        Start();
        Buy("knight", "Cell_3_1");
        Press("start");
        FightRound();
        Assert.True(Scene.Click("Artefact(Clone)"));
        Scene.Click("Hero");
        Assert.Single(S.ArtefactIcons, x => x.gameObject.activeSelf);
        Assert.Null(GameObject.Find("Artefact(Clone)"));
    }

    /// <summary>
    /// A seed with which the first enemy's death drops an artefact.
    /// </summary>
    public const int ArtefactSeed = 34;

    [Fact]
    public void PauseFreezesTimeAndTogglesTheLabel()
    {
        // While paused, the time scale is 0 and two seconds of frames leave the timer text
        // unchanged; the second press restores both the scale and the label.
        Start();
        Buy("knight", "Cell_3_1");
        Press("start");
        var time = S.TimeCurrent.text;
        Assert.True(Press("pause"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("RESUME", S.PauseText.text);
        Scene.Run(2);
        Assert.Equal(time, S.TimeCurrent.text);
        Press("pause");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("PAUSE", S.PauseText.text);
    }

    [Fact]
    public void RestartReloadsTheSceneAndExitLoadsTheMenu()
    {
        // Rewards raise gold to 4. The restart must give a new scene, with the old UI destroyed
        // and gold back at 1. Exit loads the menu, which destroys the new UI and leaves no Game
        // object.
        Start();
        Reward(3);
        var first = S;
        Assert.True(Press("restart"));
        Assert.NotSame(first, S);
        Assert.False(first.GameUI);
        Assert.Equal("1", S.Gold.text);
        var ui = S.GameUI;
        Assert.True(Press("exit"));
        Assert.False(ui);
        Assert.Null(GameObject.Find("Game"));
    }

    [Fact]
    public void AWatchedRewardVideoGivesOneGold()
    {
        // One watched video turns gold 1 into 2 and logs the SDK video call.
        Start();
        Assert.True(Press("reward"));
        Assert.Equal(2, Gold);
        Assert.Contains("SuperADManager.video(UnityPlayerActivity)", AndroidSdk.Calls);
    }

    [Fact]
    public void TheShopsInterstitialReachesTheSdkWithItsPosition()
    {
        // The shop's interstitial passes position 1, where the tutorial's passes 0.
        Start();
        Assert.True(Press("interstitial"));
        Assert.Equal("SuperADManager.interstitialAds(UnityPlayerActivity, 1)", AndroidSdk.Calls.Last());
    }

    [Fact]
    public void TheSdkObjectIsMadeOnceAndPassesPauseAndExitOn()
    {
        // Any SDK object made during start is destroyed and given a frame to go. The first
        // getInstance after the log is cleared must then create a new one and initialise the SDK
        // exactly once.
        Start();
        var old = GameObject.Find("SuperADSDK");
        if (old != null)
        {
            Object.Destroy(old);
            Scene.Run(0.1f);
        }
        AndroidSdk.Calls.Clear();
        var sdk = APPTUTTiAds.getInstance();
        Assert.Same(sdk, APPTUTTiAds.getInstance());
        Assert.Equal(1, AndroidSdk.Calls.Count(x => x == "SuperADManager.initSdk(SuperADSDK, UnityPlayerActivity)"));
        Assert.Contains("SuperADManager.BannerAds(UnityPlayerActivity)", AndroidSdk.Calls);
        // The instance outlives a restart. Pause and resume are forwarded in order, exit-game
        // reaches the channel's exit call, and the exit dialog quits only on yes.
        Press("restart");
        Assert.Same(sdk, APPTUTTiAds.getInstance());
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        Assert.Equal(new[] { "SuperADManager.onPause(UnityPlayerActivity)", "SuperADManager.onResume(UnityPlayerActivity)" },
            AndroidSdk.Calls.Where(x => x.Contains(".on")));
        Press("exit-game");
        Assert.Equal("ChannelManager.ExitGame(UnityPlayerActivity)", AndroidSdk.Calls.Last());
        Press("exit-windows");
        Assert.Equal("EXIT GAME", S.YesNoTitle.text);
        Press("no");
        Assert.False(Application.isQuitting);
        Press("exit-windows");
        Press("yes");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void TheBannerTakesItsHeightFromTheMainPanel()
    {
        // At 320 dpi the banner is 180 high, twice the 90 given by dpi 0 in the rule tests, and
        // the main panel shrinks by the same amount. Turning the banner off zeroes both and
        // records it as hidden.
        Screen.dpi = 320;
        Start();
        Assert.Equal(180, S.BannerPanel.sizeDelta.y);
        Assert.Equal(-180, S.MainPanel.sizeDelta.y);
        Press("banner-off");
        Assert.Equal(0, S.BannerPanel.sizeDelta.y);
        Assert.Equal(0, S.MainPanel.sizeDelta.y);
        Assert.False(AdsController.Instance.BannerShown);
    }

    [Fact]
    public void TheAdsSettingIsStoredAndKeptAcrossRuns()
    {
        // The setting lives in the test's prefs file: once it is set false, reading the key with a
        // default of true gives false. With ads off, neither start nor banner-on gives the banner
        // any height. The finally block puts the setting back even if an assert fails.
        Assert.True(AdsProfiler.AdsEnabled);
        AdsProfiler.AdsEnabled = false;
        try
        {
            PlayerPrefs.FilePath = prefsFile;
            Assert.False(BaseProfile.ResolveValue("AdsEnabled", true));
            Start();
            Assert.Equal(0, S.BannerPanel.sizeDelta.y);
            Press("banner-on");
            Assert.Equal(0, S.BannerPanel.sizeDelta.y);
        }
        finally
        {
            AdsProfiler.AdsEnabled = true;
        }
    }

    [Fact]
    public void AdsManagersStaticCallsReachTheController()
    {
        // With the log cleared, each static call must reach the controller once and in the order
        // made. Nothing is ready, so the reward callback receives NotShown.
        Start();
        AdsController.Calls.Clear();
        AdsResult? result = null;
        Assert.False(AdsManager.IsFullscreenReady());
        Assert.False(AdsManager.IsRewardReady());
        AdsManager.ShowRewardAd(x => result = x);
        Press("fullscreen");
        AdsManager.DropFullscreenCountdown();
        AdsManager.PauseByAds(true);
        AdsManager.ReloadBanner();
        Assert.Equal(AdsResult.NotShown, result);
        Assert.Equal(new[] { "IsFullscreenReady", "IsRewardReady", "ShowRewardAd", "ShowFullscreenAd", "DropFullscreenCountdown", "PauseByAds(True)", "ReloadBanner" },
            AdsController.Calls);
    }

    [Fact]
    public void TheOfflineFullscreenAdOpensItsLink()
    {
        // Pressing the offline fullscreen ad's link must open that ad's address.
        Start();
        Assert.True(Press("link"));
        Assert.Equal("https://example.org/offline-ad", Application.openedUrls.Last());
    }

    [Fact]
    public void OnlyTheFirstAdsObjectIsKeptAcrossLoads()
    {
        // The restart builds a new scene with its own ads object, which must end up destroyed,
        // while the first controller survives and stays the instance. The old scene's reference is
        // either that kept object or already destroyed.
        Start();
        var controller = AdsController.Instance;
        var copy = S.Ads;
        Press("restart");
        Assert.True(copy == controller.gameObject || !copy);
        Assert.False(S.Ads);
        Assert.True(controller);
        Assert.Same(controller, AdsController.Instance);
    }

    [Fact]
    public void ScreenTextsAreTranslatedInTheLanguagesFont()
    {
        // The selected archer's name and description appear translated, and the name, damage and
        // round texts all use the scene's font.
        Start();
        Buy("archer");
        Assert.Equal("Archer", S.UnitName.text);
        Assert.Equal("Elf Archer", S.Descr.text);
        Assert.Same(S.Font, S.UnitName.font);
        Assert.Same(S.Font, S.Damage.font);
        Assert.Equal("Round 1", S.RoundNum.text);
        Assert.Same(S.Font, S.RoundNum.font);
    }
}
