/*
 * Drives the game end to end through the scene that Program.BuildScene builds. GameTests resets
 * the host, the saved prefs and the random seed before each test, and Open and Play bring a scene
 * up to the menu or to play. The tests then press UI methods, simulate drags with Program.Swipe
 * and advance time with Host.Run before checking game state, UI text and the pieces left on the
 * cube. The assembly attribute runs the tests one at a time, since the host, the object list and
 * PlayerPrefs are shared static state.
 */
using System;
using System.Linq;
using _SmashCube;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the start's scene and drives it as the start does: button methods, drags and frames.</summary>
public abstract class GameTests
{
    protected UIManager ui;

    protected GameTests()
    {
        // xUnit makes a new instance for each test, so this runs before every test: clearing the
        // host and the prefs keeps one test's objects and saved levels out of the next, and the
        // fixed seed makes random choices repeat from run to run.
        Host.Clear();
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
    }

    protected static GameManager Game => GameManager.Instance;

    /// <summary>
    /// PiecesOnCube counts only pieces on this layer.
    /// </summary>
    protected static int CubeLayer => LayerMask.NameToLayer(GameDefines.obsLayers[0]);

    /// <summary>
    /// The channel is set after the scene is built but before the first frame runs;
    /// OnOpeningFinished then ends the opening, and two seconds of run bring up the level.
    /// </summary>
    protected void Open(string scene = "Main", ChannelType channel = ChannelType.ChannelType_Default)
    {
        ui = Program.BuildScene(scene);
        SingletonMonoBehaviour<AdManager>.Instance.channel = channel;
        Host.Frame();
        ui.OnOpeningFinished();
        Host.Run(2);
    }

    protected void Play()
    {
        Open();
        ui.StartGame();
        // One second after StartGame the test starts in the Playing state.
        Host.Run(1);
    }

    /// <summary>A drag from the bottom of the screen up to the cube, or up the given column.</summary>
    protected static void Throw(float column = -1)
    {
        // Screen position of the cube, taken from the scene's camera.
        var cube = Object.FindObjectOfType<Camera>().WorldToScreenPoint(Game.target.position);
        float x = column < 0 ? cube.x : column;
        // The drag starts low at y 200, passes y 500 and ends at the cube's screen height; a
        // column of 50, as in MissEveryBall, keeps the drag from passing through the cube.
        Program.Swipe(x, 200, x, 500, x, cube.y);
    }

    /// <summary>Throws all three balls up a column that misses the cube.</summary>
    protected static void MissEveryBall()
    {
        for (int i = 0; i < 3; i++)
        {
            Throw(50);
            // Three seconds lets each ball finish before the next throw.
            Host.Run(3);
        }
    }

    protected static int PiecesOnCube => Object.FindObjectsOfType<VoxelPiece>().Count(p => p.gameObject.layer == CubeLayer);
}

public class GameFlowTests : GameTests
{
    [Fact]
    public void OpeningBuildsTheFirstLevelUnderTheStartMenu()
    {
        Open();
        Assert.Equal(GameState.FinishPreparing, Game.GameState);
        // Instantiate appends (Clone) to the prefab's name.
        Assert.Equal("Cube(Clone)", Game.target.name);
        Assert.NotNull(Object.FindObjectOfType<PlayerController>());
        Assert.True(ui.playBtn.activeInHierarchy && ui.title.activeInHierarchy);
    }

    [Fact]
    public void VivoFirstRunShowsTheAgreementInstead()
    {
        Open(channel: ChannelType.ChannelType_Vivo);
        Assert.True(ui.agreemetnUI.activeSelf);
        Assert.Null(Object.FindObjectOfType<PlayerController>());
    }

    [Fact]
    public void StartGamePlaysTheChapterWithThreeBalls()
    {
        Play();
        Assert.Equal(GameState.Playing, Game.GameState);
        Assert.Equal("章节 1", ui.currentLevelText.text);
        // The counter shows balls left over balls given.
        Assert.Equal("3/3", ui.ballProgressController.GetComponent<Text>().text);
    }

    [Fact]
    public void ThrowBreaksPiecesAndLocksTheCharacterButtonInFlight()
    {
        Play();
        Throw();
        // The button is locked while the ball flies and free again a second later.
        Assert.False(ui.characterBtn.interactable);
        Host.Run(1);
        Assert.True(ui.characterBtn.interactable);
        Assert.Equal("2/3", ui.ballProgressController.GetComponent<Text>().text);
        // Some but not all of the 27 pieces are gone after one throw.
        Assert.InRange(PiecesOnCube, 1, 26);
        Assert.EndsWith("%", Object.FindObjectOfType<VoxelPieceLeft>().GetComponent<Text>().text);
    }

    [Fact]
    public void DownwardOrShortDragsThrowNothing()
    {
        Play();
        // A downward drag, then a two-point upward drag; neither uses a ball, so all 27 pieces
        // stay.
        Program.Swipe(540, 900, 540, 600, 540, 200);
        Program.Swipe(540, 200, 540, 900);
        Host.Run(1);
        Assert.Equal("3/3", ui.ballProgressController.GetComponent<Text>().text);
        Assert.Equal(27, PiecesOnCube);
    }

    [Fact]
    public void EmptiedCubeWinsAndNextLevelIsUnlocked()
    {
        Play();
        Throw();
        // Under the fixed seed, two throws with time between them empty the cube.
        Host.Run(5);
        Throw();
        Host.Run(3);
        Assert.Equal(0, PiecesOnCube);
        Assert.True(ui.nextLevelUI.activeSelf);
        Assert.Equal(GameState.Finish, Game.GameState);

        ui.NextLevel();
        Host.Run(2);
        Assert.Equal(GameState.Playing, Game.GameState);
        // Levels count from 0, so level 1 is the second one, and finishing the first saves it as
        // unlocked.
        Assert.Equal(1, Game.CurrentLevel);
        Assert.Equal(1, UnlockedLevel.GetUnlockedMaxLevel());
    }

    [Fact]
    public void ThreeMissesLoseAndRestartGoesBackToTheChapterStart()
    {
        Play();
        // Level 3 is in the first chapter, so the restart below goes back to that chapter's start,
        // level 0.
        Game.GoToLevel(3);
        Host.Run(2);
        MissEveryBall();

        Host.Run(2);
        Assert.True(ui.gameoverUI.activeSelf);
        // Missed balls leave all 27 pieces in place.
        Assert.Equal(27, PiecesOnCube);

        ui.RestartGame();
        Host.Run(2);
        Assert.Equal(GameState.Playing, Game.GameState);
        Assert.Equal(0, Game.CurrentLevel);
        Assert.Equal("3/3", ui.ballProgressController.GetComponent<Text>().text);
    }

    [Fact]
    public void NextLevelPastTheLastWrapsToTheFirst()
    {
        Play();
        // Level 5 is the last one, so NextLevel wraps to 0.
        Game.GoToLevel(5);
        Host.Run(2);
        ui.NextLevel();
        Host.Run(2);
        Assert.Equal(0, Game.CurrentLevel);

        // A loss after the wrap restarts the wrapped chapter, not the last one.
        MissEveryBall();

        ui.RestartGame();
        Host.Run(2);
        Assert.Equal(0, Game.CurrentLevel);
    }

    [Fact]
    public void LevelEditorGoesToTheTypedLevelAndRefusesEmptyText()
    {
        Open("LevelEditor");
        // Empty text does not parse as a number, so PlayLevel throws.
        Assert.Throws<FormatException>(() => ui.PlayLevel());
        ui.levelInputField.text = "3";
        ui.PlayLevel();
        Host.Run(2);
        // Typed levels count from 1 and the game from 0, so 3 becomes 2.
        Assert.Equal(2, Game.CurrentLevel);
        Assert.Equal(GameState.Playing, Game.GameState);
    }

    [Fact]
    public void ANewRunResumesAtTheSavedChapter()
    {
        // Unlocking 6 before the run makes play resume at level 5, which the level text shows as
        // chapter 2.
        UnlockedLevel.Unlock(6);
        Play();
        Assert.Equal(5, Game.CurrentLevel);
        Assert.Equal("章节 2", ui.currentLevelText.text);
    }
}
