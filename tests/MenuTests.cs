/*
 * Checks the menus with the GameTests helpers: sound and music toggles that survive a cleared
 * host, a daily reward and its countdown, the character selector and store locking the game
 * beneath them, and link buttons whose opened addresses are read back from what they write to the
 * console.
 */
using System;
using System.IO;
using _SmashCube;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTests
{
    [Fact]
    public void SoundAndMusicTogglesAreKeptForTheNextRun()
    {
        Open();
        ui.ShowSettingPopup();
        ui.ToggleSound();
        ui.ToggleMusic();
        Host.Frame();
        Assert.True(ui.settingsUI.activeSelf && ui.soundOffBtn.activeSelf && ui.musicOffBtn.activeSelf);
        Assert.False(ui.soundOnBtn.activeSelf);

        // Host.Clear drops the scene but not PlayerPrefs, so the reopened game reads back the
        // saved toggles.
        Host.Clear();
        Open();
        Assert.True(SoundManager.Instance.IsSoundOff() && SoundManager.Instance.IsMusicOff());
        ui.ToggleSound();
        Assert.False(SoundManager.Instance.IsSoundOff());
    }

    [Fact]
    public void DailyRewardIsRoundedDownToFiveAndGivenOncePerInterval()
    {
        Open();
        // Fixing both limits at 23 takes chance out; the grant rounds 23 down to 20.
        DailyRewardController.Instance.minRewardValue = DailyRewardController.Instance.maxRewardValue = 23;
        ui.GrabDailyReward();
        Assert.Equal(20, CoinManager.Instance.Coins);
        Assert.Equal("20", ui.coinText.text);
        Assert.True(ui.rewardUI.activeSelf);
        ui.HideRewardUI();
        Assert.False(ui.rewardUI.activeSelf);

        // A second grab within the interval adds nothing, and the button then shows the countdown
        // starting just under 06:00.
        ui.GrabDailyReward();
        Host.Frame();
        Assert.Equal(20, CoinManager.Instance.Coins);
        Assert.StartsWith("奖励倒计时 05:59", ui.dailyRewardBtnText.text);
    }

    [Fact]
    public void CharacterSelectorLocksThrowsAndStoreBlocksTheMenu()
    {
        Play();
        ui.OpenCharacterSelector();
        Assert.False(ui.mainCanvas.activeSelf);
        // A throw while the selector is open uses no ball.
        Throw();
        Assert.Equal("3/3", ui.ballProgressController.GetComponent<Text>().text);
        ui.CloseCharacterSelector();
        Assert.False(Game.IsLockIngameInteraction);

        ui.ShowStoreUI();
        Assert.True(ui.disableLowerLayerPopup.activeSelf);
        ui.HideStoreUI();
        Assert.False(ui.disableLowerLayerPopup.activeSelf);
    }

    [Fact]
    public void LinksOpenTheirAddressesAndMoreGamesReachesTheAdSdk()
    {
        Open(channel: ChannelType.ChannelType_Oppo);
        Assert.True(ui.moregamesBtn.activeSelf);
        // Console output is captured to read what each link writes; the last, empty entry comes
        // from the trailing newline.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        ui.RateApp();
        ui.OpenTwitterPage();
        ui.OpenFacebookPage();
        ui.MoreGames();
        // The console is restored before the asserts, so a failing assert cannot leave output
        // captured.
        Console.SetOut(console);
        Assert.Equal(new[] { "[url] " + Utilities.RateAppUrl, "[url] " + Utilities.TwitterUrl, "[url] " + Utilities.FacebookUrl, "[ad] more games", "" },
            output.ToString().Split(Environment.NewLine));
    }
}
