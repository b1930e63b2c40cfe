/*
 * Runs the example as a console loop. After Build, each input line is split on spaces and run as a
 * command, and a one-line summary of the screen is printed after it. The commands are "wait
 * seconds", "send Event [value]" and "click|down|up Path", where Path is found under Canvas.
 * Events forwarded by the scene are printed as "event ..." lines the moment they fire, so they
 * appear between command outputs. The loop ends at end of input or once the player has quit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 功能：示例宿主，搭建场景后逐行读取命令，转成指针输入、帧或事件，并打印事件和画面
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Assigned before Build so that events raised during the first frame already reach the
        // console.
        GameScene.EventBroadcast = line => Console.WriteLine("event " + line);
        GameScene.Build();
        string line;
        // HasQuit is checked before reading, so a quit caused by the last command ends the loop
        // without waiting for more input.
        while (!Player.HasQuit && (line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so repeated spaces are allowed. A blank line gives an
            // empty array, which Run rejects because every branch needs at least two words.
            if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                Console.WriteLine("ignored: " + line);
            // The screen line is printed even for ignored lines, but never after quitting.
            if (!Player.HasQuit)
                Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// 执行一条命令，用不了时返回 false
    /// </summary>
    private static bool Run(string[] words)
    {
        // For example, "wait 1.5" runs 96 frames. The parse uses the current culture.
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out var seconds))
        {
            GameScene.Wait(seconds);
            return true;
        }

        // A "send" line with an event name always goes to Send. A bare "send" falls through and is
        // rejected, because it has no target.
        if (words.Length > 1 && words[0] == "send")
            return Send(words);
        // Transform.Find also returns hidden children, so the activeInHierarchy check below is
        // what rejects a button on a hidden panel. For example, "click GameOverPanel/btnExit"
        // works only while that panel is shown.
        var target = words.Length == 2 ? GameObject.Find("Canvas")?.transform.Find(words[1]) : null;
        if (target == null || !target.gameObject.activeInHierarchy)
            return false;
        var button = target.GetComponent<Button>();
        var trigger = target.GetComponent<EventTrigger>();
        // A target may have both components, and the verb picks which one receives the input.
        if (words[0] == "click" && button != null)
            button.OnPointerClick(new BaseEventData());
        else if (words[0] == "down" && trigger != null)
            trigger.OnPointerDown(new BaseEventData());
        else if (words[0] == "up" && trigger != null)
            trigger.OnPointerUp(new BaseEventData());
        else
            return false;
        return true;
    }

    /// <summary>
    /// 像游戏的其余部分那样广播 UIManager 监听的事件
    /// </summary>
    private static bool Send(string[] words)
    {
        // value is null unless the line has exactly three words. TryParse fails on null, so "send
        // AddScore" and a line with an extra word are both rejected.
        var value = words.Length == 3 ? words[2] : null;
        // GameOver takes no value and must be sent as exactly two words.
        if (words.Length == 2 && words[1] == "GameOver")
            EventController.Broadcast(EventType.GameOver);
        else if (words[1] == "AddScore" && int.TryParse(value, out var score))
            EventController.Broadcast(EventType.AddScore, score);
        else if (words[1] == "UpdateMoveSpeedTxt" && float.TryParse(value, out var speed))
            EventController.Broadcast(EventType.UpdateMoveSpeedTxt, speed);
        else if (words[1] == "ShowQuickStateTxt" && bool.TryParse(value, out var isShow))
            EventController.Broadcast(EventType.ShowQuickStateTxt, isShow);
        else
            return false;
        return true;
    }

    /// <summary>
    /// 一行画面；场景里没有 UI 时只有场景名
    /// </summary>
    private static string Screen()
    {
        var scene = "scene=" + SceneManager.GetActiveScene().name;
        var root = GameObject.Find("Canvas")?.transform;
        // After another scene is loaded, for example on restart, the Canvas is gone and only the
        // scene name is printed.
        if (root == null)
            return scene;
        var tip = root.Find("BgPanel/TipTxt");
        return scene
            + " time=" + TextAt(root, "BgPanel/TimeTxt")
            + " score=" + TextAt(root, "BgPanel/ScoreObj/ScoreTxt")
            + " speed=" + TextAt(root, "BgPanel/Text/MoveSpeedTxt")
            + " quick=" + OnOff(root.Find("BgPanel/Text/QuickState"))
            + " pause=" + OnOff(root.Find("BgPanel/PausePanel"))
            + " sprite=" + root.Find("BgPanel/btnPause").GetComponent<Image>().sprite?.name
            + " gameover=" + OnOff(root.Find("GameOverPanel"))
            + " head=" + (GameObject.Find("Head").GetComponent<PlayerController>().enabled ? "on" : "off")
            + " tip=" + (tip.gameObject.activeSelf ? tip.GetComponent<Text>().text.Replace("\n", "\\n") : "");
    }

    private static string TextAt(Transform root, string path)
    {
        return root.Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// Reports the object's own flag, not whether its parents are active.
    /// </summary>
    private static string OnOff(Transform target)
    {
        return target.gameObject.activeSelf ? "on" : "off";
    }
}
