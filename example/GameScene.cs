/*
 * Builds in code the object tree that UIManager looks up by name, and drives frames through the
 * Player loop, so the host and the tests can run it without a scene file. The static constructor
 * subscribes once to the events UIManager broadcasts. It forwards each one as a "name value"
 * string to EventBroadcast, which callers replace before calling Build. Build has to come first.
 * It loads the Game scene, which drops every object not kept on load, then creates the Canvas and
 * Head and runs frame 0. Wait then advances game time in frames of 1/64 second.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 功能：搭建 UIManager 查找的场景对象并跑帧（Unity 里由场景文件和引擎完成，这里不写场景）
/// </summary>
public static class GameScene
{
    /// <summary>
    /// UIManager 广播的事件，以“名称 值”交给这里
    /// </summary>
    public static Action<string> EventBroadcast = delegate { };

    /// <summary>
    /// Runs once per process before GameScene is first used, so these listeners stay registered
    /// across every Build. The lambdas read EventBroadcast only when an event fires, so replacing
    /// the field later still redirects them.
    /// </summary>
    static GameScene()
    {
        // Each type argument must equal the type the broadcaster passes for that event, because
        // EventController stores one combined delegate per event and casts it to Action<T> when
        // broadcasting.
        Print<Vector2>(EventType.ModifyMoveDir);
        Print<float>(EventType.PlayBoomToQuicklyBgMusic);
        Print<float>(EventType.ModifyMoveSpeed);
        Print<int>(EventType.GetReward);
        EventController.AddListener(EventType.GamePause, () => EventBroadcast("GamePause"));
        EventController.AddListener(EventType.StopHeadMove, () => EventBroadcast("StopHeadMove"));
    }

    /// <summary>
    /// 载入空的 Game 场景，搭建 UI 根对象和 Head，挂上 UIManager 后跑第一帧；返回 UI 根对象
    /// </summary>
    public static Transform Build()
    {
        // Loading first removes the previous build's objects, except those kept with
        // DontDestroyOnLoad, so each call starts from an empty tree.
        SceneManager.LoadScene("Game");
        var root = new GameObject("Canvas").transform;
        var gameOverPanel = Add(root, "GameOverPanel");
        Add<Text>(gameOverPanel, "Title");
        Add<Button>(gameOverPanel, "btnReStart");
        Add<Button>(gameOverPanel, "btnExit");
        var bgPanel = Add(root, "BgPanel");
        AddButtons(Add(bgPanel, "LeftBtnObj"), "Up", "Down", "Right", "Left", "Center");
        AddButtons(Add(bgPanel, "RightBtnObj"), "Up", "Down", "Right", "Left", "Center");
        AddButtons(Add(bgPanel, "NumBtnObj"), "1", "2", "3", "4", "5", "6", "7", "8", "9", "Clear", "0", "Ok");
        Add<Text>(bgPanel, "TimeTxt");
        var tipTxt = Add<Text>(bgPanel, "TipTxt");
        // TipTxt starts hidden and at zero scale. The tip test expects the same state again once a
        // tip has timed out.
        tipTxt.transform.localScale = Vector3.zero;
        tipTxt.gameObject.SetActive(false);
        var text = Add(bgPanel, "Text");
        Add<Text>(text, "MoveSpeedTxt");
        Add<Text>(text, "QuickState");
        Add(bgPanel, "PausePanel");
        // btnPause also gets an Image, whose sprite name the pause test and Program.Screen read.
        Add<Button>(bgPanel, "btnPause").gameObject.AddComponent<Image>();
        Add<Text>(Add(bgPanel, "ScoreObj"), "ScoreTxt");
        new GameObject("Head").AddComponent<PlayerController>();
        // UIManager is added last because AddComponent sends Awake at once, and by then the whole
        // tree above exists.
        root.gameObject.AddComponent<UIManager>();
        // A zero-length frame sends Start to the new behaviours without advancing game time.
        Player.Frame(0);
        return root;
    }

    /// <summary>
    /// 以每帧 1/64 秒的游戏时间跑 seconds 秒
    /// </summary>
    public static void Wait(float seconds)
    {
        // The number of frames is rounded up. For example, Wait(0.5f) runs 32 frames, and
        // Wait(1f/128) runs one frame because 0 < 0.5.
        for (var frame = 0; frame < seconds * 64; frame++)
            Player.Frame(1f / 64);
    }

    private static void Print<T>(EventType eventType)
    {
        // The value goes through its ToString, so a Vector2 gives "ModifyMoveDir (0, 1)".
        EventController.AddListener<T>(eventType, value => EventBroadcast(eventType + " " + value));
    }

    private static Transform Add(Transform parent, string name)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent);
        return child;
    }

    /// <summary>
    /// Returns the added component rather than the child's transform.
    /// </summary>
    private static T Add<T>(Transform parent, string name) where T : Component, new()
    {
        return Add(parent, name).gameObject.AddComponent<T>();
    }

    private static void AddButtons(Transform parent, params string[] names)
    {
        foreach (var name in names)
            Add<Button>(parent, name);
    }
}
