/*
 * Tests UIManager in the object tree that GameScene builds. The tests drive it with clicks and
 * pointer presses, direct EventController broadcasts, and frames advanced by Wait. xUnit creates a
 * new instance for each test, so the constructor rebuilds the scene every time and sends forwarded
 * events into that instance's list. Listeners, timers, the quit flag and the object list all live
 * in static fields, so they are shared by every test in the process. Assertions compare UI text,
 * active flags, transform values and the recorded event strings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// 功能：在示例的场景里驱动 UIManager（替身是静态的，故依次运行）
/// </summary>
public class UIManagerTests
{
    /// <summary>
    /// The left pad's Center button gives tips and rewards while held; the right pad's Center is
    /// the boost button.
    /// </summary>
    private const string UselessBtn = "BgPanel/LeftBtnObj/Center";
    private const string BoostBtn = "BgPanel/RightBtnObj/Center";
    private const string TipTxt = "BgPanel/TipTxt";
    private const string TimeTxt = "BgPanel/TimeTxt";
    private const string ScoreTxt = "BgPanel/ScoreObj/ScoreTxt";
    private readonly List<string> events = new List<string>();
    private readonly Transform root;

    public UIManagerTests()
    {
        // Assigned before Build so that events raised during the first frame are recorded in this
        // test's list.
        GameScene.EventBroadcast = events.Add;
        root = GameScene.Build();
    }

    [Fact]
    public void StartShowsZeroAndHidesPanels()
    {
        Assert.Equal("00:00:00", TextAt(TimeTxt));
        Assert.Equal("0", TextAt(ScoreTxt));
        Assert.False(Shown("BgPanel/Text/QuickState") || Shown("BgPanel/PausePanel") || Shown("GameOverPanel"));
    }

    [Fact]
    public void ClockTicksEachFullSecondInTwoDigitFields()
    {
        // 63/64 second is 63 frames, one short of a full second, so the clock must still read
        // zero. One more frame makes exactly one second.
        GameScene.Wait(63f / 64);
        Assert.Equal("00:00:00", TextAt(TimeTxt));
        GameScene.Wait(1f / 64);
        Assert.Equal("00:00:01", TextAt(TimeTxt));
        // 3724 more seconds make 3725 seconds, which is 1 h 2 min 5 s, shown as 01:02:05.
        GameScene.Wait(3724);
        Assert.Equal("01:02:05", TextAt(TimeTxt));
    }

    [Fact]
    public void PadsTurnButNeverReverse()
    {
        foreach (var pad in new[] { "LeftBtnObj", "RightBtnObj" })
        {
            events.Clear();
            // A reversing press still broadcasts, but with the current direction. For example,
            // Down after Up sends (0, 1) again, and Right after Left sends (-1, 0).
            foreach (var button in new[] { "Up", "Down", "Left", "Right", "Down", "Up", "Right", "Left" })
                Click($"BgPanel/{pad}/{button}");
            var dirs = new[] { "(0, 1)", "(0, 1)", "(-1, 0)", "(-1, 0)", "(0, -1)", "(0, -1)", "(1, 0)", "(1, 0)" };
            Assert.Equal(dirs.Select(dir => "ModifyMoveDir " + dir), events);
        }
    }

    [Fact]
    public void BoostSpeedsUpWhilePressedAndKeepsMusicAfterGameOver()
    {
        Down(BoostBtn);
        Up(BoostBtn);
        // A press sends the music event, then the speed event; a release sends the same pair with
        // the values 1 and 0.5.
        Assert.Equal(new[] { "PlayBoomToQuicklyBgMusic 1.3", "ModifyMoveSpeed 2", "PlayBoomToQuicklyBgMusic 1", "ModifyMoveSpeed 0.5" }, events);
        EventController.Broadcast(EventType.GameOver);
        events.Clear();
        // After GameOver a release sends only the speed event, with no music event.
        Up(BoostBtn);
        Assert.Equal(new[] { "ModifyMoveSpeed 0.5" }, events);
    }

    [Fact]
    public void UselessButtonRewardsHoldingOnceEach()
    {
        Down(UselessBtn);
        Assert.Equal("这是一个没用的按钮!!", TextAt(TipTxt));
        // The tip changes after 8 seconds of holding. At 20 seconds the first reward, 5, arrives.
        GameScene.Wait(8);
        Assert.Equal("别按着我!!\n这没有什么可按的!!", TextAt(TipTxt));
        GameScene.Wait(12);
        Assert.Equal(new[] { "GetReward 5" }, events);
        Assert.Equal("恭喜获得隐藏奖励(一)", TextAt(TipTxt));
        Up(UselessBtn);
        // After a 30-second release, a fresh 20-second hold gives 10, not another 5. Holding on to
        // 100 seconds gives 20, and each reward appears once.
        GameScene.Wait(30);
        Down(UselessBtn);
        GameScene.Wait(20);
        Assert.Equal(new[] { "GetReward 5", "GetReward 10" }, events);
        GameScene.Wait(80);
        Assert.Equal(new[] { "GetReward 5", "GetReward 10", "GetReward 20" }, events);
    }

    [Fact]
    public void KeypadCodesRewardOnceAndWrongInputClears()
    {
        // Clear discards 196, so the codes actually entered are 7, 196, 7 and an empty Ok. None of
        // them rewards anything.
        Keys("1 9 6 Clear 7 Ok 1 9 6 Ok 7 Ok Ok");
        Assert.Empty(events);
        Keys("1 9 6 7 Ok");
        Assert.Equal("恭喜获得隐藏奖励(三)", TextAt(TipTxt));
        Keys("2 0 1 9 0 6 0 7 Ok");
        Assert.Equal("恭喜获得隐藏奖励(四)", TextAt(TipTxt));
        Keys("1 9 9 7 1 0 3 0 Ok");
        Assert.Equal("恭喜获得隐藏奖励(五)", TextAt(TipTxt));
        // Entering the three codes again adds nothing, so the list holds one reward per code.
        Keys("1 9 6 7 Ok 2 0 1 9 0 6 0 7 Ok 1 9 9 7 1 0 3 0 Ok");
        Assert.Equal(new[] { "GetReward 20", "GetReward 40", "GetReward 40" }, events);
    }

    [Fact]
    public void PauseStopsClockAndSwapsSprite()
    {
        Click("BgPanel/btnPause");
        // While paused, two seconds of frames leave the clock at zero. After resuming, one second
        // advances it, and the sprite changes from btnPause to btnPlay.
        GameScene.Wait(2);
        Assert.True(Shown("BgPanel/PausePanel"));
        Assert.Equal("btnPause", root.Find("BgPanel/btnPause").GetComponent<Image>().sprite.name);
        Assert.Equal("00:00:00", TextAt(TimeTxt));
        Assert.Equal(new[] { "GamePause" }, events);
        Click("BgPanel/btnPause");
        GameScene.Wait(1);
        Assert.False(Shown("BgPanel/PausePanel"));
        Assert.Equal("btnPlay", root.Find("BgPanel/btnPause").GetComponent<Image>().sprite.name);
        Assert.Equal("00:00:01", TextAt(TimeTxt));
    }

    [Fact]
    public void ScoreAddsUpAndPops()
    {
        EventController.Broadcast(EventType.AddScore, 5);
        EventController.Broadcast(EventType.AddScore, 3);
        // The scores add up: 5 + 3 shows 8.
        Assert.Equal("8", TextAt(ScoreTxt));
        var score = root.Find(ScoreTxt);
        GameScene.Wait(0.5f);
        // Halfway through, at 32 frames, the text is at scale 1.2, and after 1.5 seconds it is
        // back to 1. Vector3 equality is exact here, so the values must land on these floats.
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), score.localScale);
        GameScene.Wait(1);
        Assert.Equal(Vector3.one, score.localScale);
    }

    [Fact]
    public void SpeedAndBoostTextsFollowEvents()
    {
        EventController.Broadcast(EventType.UpdateMoveSpeedTxt, 2.5f);
        Assert.Equal("2.5", TextAt("BgPanel/Text/MoveSpeedTxt"));
        EventController.Broadcast(EventType.ShowQuickStateTxt, true);
        Assert.True(Shown("BgPanel/Text/QuickState"));
        EventController.Broadcast(EventType.ShowQuickStateTxt, false);
        Assert.False(Shown("BgPanel/Text/QuickState"));
    }

    [Fact]
    public void NewTipReplacesOldAndHidesAfterItsTwoSeconds()
    {
        Down(UselessBtn);
        Up(UselessBtn);
        GameScene.Wait(1);
        // The keypad tip replaces the button's tip one second after it appeared. It is still shown
        // 1.5 seconds later, so its two seconds count from its own start. At two seconds it is
        // hidden and scaled back to zero.
        Keys("1 9 6 7 Ok");
        GameScene.Wait(1.5f);
        Assert.True(Shown(TipTxt));
        Assert.Equal("恭喜获得隐藏奖励(三)", TextAt(TipTxt));
        GameScene.Wait(0.5f);
        Assert.False(Shown(TipTxt));
        Assert.Equal(Vector3.zero, root.Find(TipTxt).localScale);
    }

    [Fact]
    public void GameOverShowsPanelAndStopsHead()
    {
        EventController.Broadcast(EventType.GameOver);
        GameScene.Wait(1);
        Assert.True(Shown("GameOverPanel"));
        // After one second the title and both buttons are expected at these local positions.
        Assert.Equal(new Vector3(0, 120, 0), root.Find("GameOverPanel/Title").localPosition);
        Assert.Equal(new Vector3(-200, -100, 0), root.Find("GameOverPanel/btnReStart").localPosition);
        Assert.Equal(new Vector3(200, -100, 0), root.Find("GameOverPanel/btnExit").localPosition);
        Assert.Equal(new[] { "StopHeadMove" }, events);
        Assert.False(GameObject.Find("Head").GetComponent<PlayerController>().enabled);
    }

    [Fact]
    public void RestartLoadsReadyAndDropsListeners()
    {
        EventController.Broadcast(EventType.GameOver);
        // Restart loads Ready, which unloads the Canvas, but root still holds the old tree. The
        // reads below check that the destroyed UIManager neither handles AddScore nor advances the
        // clock.
        Click("GameOverPanel/btnReStart");
        Assert.Equal("Ready", SceneManager.GetActiveScene().name);
        EventController.Broadcast(EventType.AddScore, 5);
        GameScene.Wait(2);
        Assert.Equal("0", TextAt(ScoreTxt));
        Assert.Equal("00:00:00", TextAt(TimeTxt));
    }

    [Fact]
    public void ExitQuitsPlayer()
    {
        EventController.Broadcast(EventType.GameOver);
        Click("GameOverPanel/btnExit");
        // Player.HasQuit stays true for the rest of the process.
        Assert.True(Player.HasQuit);
    }

    private string TextAt(string path)
    {
        return root.Find(path).GetComponent<Text>().text;
    }

    private bool Shown(string path)
    {
        return root.Find(path).gameObject.activeSelf;
    }

    private void Down(string path)
    {
        // Null event data is passed straight to the registered callbacks.
        root.Find(path).GetComponent<EventTrigger>().OnPointerDown(null);
    }

    private void Up(string path)
    {
        root.Find(path).GetComponent<EventTrigger>().OnPointerUp(null);
    }

    private void Click(string path)
    {
        root.Find(path).GetComponent<Button>().OnPointerClick(null);
    }

    private void Keys(string keys)
    {
        // Keys are separated by single spaces and named after the keypad buttons, such as Clear or
        // Ok.
        foreach (var key in keys.Split(' '))
            Click("BgPanel/NumBtnObj/" + key);
    }
}
