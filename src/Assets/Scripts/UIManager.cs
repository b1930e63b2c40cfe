/*
 * Drives the in-game HUD and the on-screen controls, and passes player input to the rest of the
 * game through EventController broadcasts. Awake caches child references by hierarchy path; Start
 * wires button listeners, starts the HTimer clock task and subscribes to game events; OnDestroy
 * unsubscribes them again. Direction buttons keep moveDir and broadcast it. The numeric keypad
 * builds up numTxt for code checks. Holding the left centre button advances per-frame counters in
 * Update that grant one-shot rewards. ShowTipTxt is the shared, self-cancelling popup used by
 * every reward and hint.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HFramework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 功能：UI管理
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Digits typed on the keypad; digit buttons append to it, and both the clear button and every
    /// OK press reset it to empty.
    /// </summary>
    private string numTxt = "";
    private Text title;  //提示文本
    private Text tipTxt;  //提示文本
    private Text timeTxt;  //游戏时间文本
    private Text scoreTxt;  //当前分数文本
    private Text moveSpeedTxt; //移动速度文本
    private Text quickState; //加速状态文本
    private Button btnExit; //退出游戏按钮
    private Button btnPause; //暂停按钮
    private Button btnReStart;//重试按钮
    private Transform numBtnObj;  //数值按键父对象
    private Transform pausePanel; //暂停展示面板
    private Transform leftBtnObj;  //左侧按键父对象
    private Transform rightBtnObj; //右侧按键父对象
    private Transform bgPanel; //背景面板
    private Transform gameOverPanel; //游戏结束面板
    /// <summary>
    /// Active popup tween, kept so a new tip can cancel the previous one.
    /// </summary>
    private Tweener tipTxtTween;

    /// <summary>
    /// True only between PointerDown and PointerUp on the left centre button; GetNormalAward
    /// advances its counters only while it is set.
    /// </summary>
    private bool isClicked = false; //无用按钮是否被点击
    private bool isGamePause = false; //游戏是否暂停

    #region 奖励

    /// <summary>
    /// One-shot flags: once set, the matching keypad code or hold-time reward is never granted
    /// again in this scene.
    /// </summary>
    private bool isGet1967Award = false;

    private bool isGet20190607Award = false;

    private bool isGet19971030Award = false;

    private bool isGetNormalAward1 = false;

    private bool isGetNormalAward2 = false;

    private bool isGetNormalAward3 = false;

    //1967,20190607,19971030
    private const string targetAward1 = "1967";
    private const string targetAward2 = "20190607";
    private const string targetAward3 = "19971030";

    #endregion

    //游戏结束
    private bool isGameOver = false;

    //计时器
    private float normalAwardCountTime1 = 0;

    /// <summary>
    /// Unlike counter 1, counters 2 and 3 drive no hint text. None of the counters reset when the
    /// button is released, so hold time adds up across separate presses.
    /// </summary>
    private float normalAwardCountTime2 = 0;
    private float normalAwardCountTime3 = 0;

    /// <summary>
    /// Elapsed clock value; each UpdateTimer call adds one and shows it as one second.
    /// </summary>
    private int startGameCountTime = 0; //开始游戏时间

    /// <summary>
    /// Last accepted heading; the direction handlers compare against it to refuse a direct
    /// reversal.
    /// </summary>
    private Vector2 moveDir = Vector2.right; //移动方向

    //按键资源路径
    private const string btnPlayPath = "Images/btnPlay";
    private const string btnPausePath = "Images/btnPause";

    /// <summary>
    /// References are resolved by fixed hierarchy paths. A renamed or moved child makes Find return
    /// null, and the GetComponent call on it then throws a NullReferenceException. Start relies on
    /// these being set, so it must run after Awake.
    /// </summary>
    private void Awake()
    {
        gameOverPanel = transform.Find("GameOverPanel");
        bgPanel = transform.Find("BgPanel");
        title = gameOverPanel.Find("Title").GetComponent<Text>();
        btnExit = gameOverPanel.Find("btnExit").GetComponent<Button>();
        btnReStart = gameOverPanel.Find("btnReStart").GetComponent<Button>();
        leftBtnObj = bgPanel.Find("LeftBtnObj");
        rightBtnObj = bgPanel.Find("RightBtnObj");
        numBtnObj = bgPanel.Find("NumBtnObj");
        timeTxt = bgPanel.Find("TimeTxt").GetComponent<Text>();
        moveSpeedTxt = bgPanel.Find("Text/MoveSpeedTxt").GetComponent<Text>();
        quickState = bgPanel.Find("Text/QuickState").GetComponent<Text>();
        pausePanel = bgPanel.Find("PausePanel");
        tipTxt = bgPanel.Find("TipTxt").GetComponent<Text>();
        btnPause = bgPanel.Find("btnPause").GetComponent<Button>();
        scoreTxt = bgPanel.Find("ScoreObj/ScoreTxt").GetComponent<Text>();
    }

    // Use this for initialization
    private void Start()
    {
        // Both panels start hidden; GameOverPanel and GamePause are the only code that shows them
        // again.
        gameOverPanel.gameObject.SetActive(false);
        pausePanel.gameObject.SetActive(false);
        btnReStart.onClick.AddListener(() => { SceneManager.LoadScene("Ready"); });
        btnExit.onClick.AddListener(() => { Application.Quit(); });
        btnPause.onClick.AddListener(GamePause);
        // Init must run before any AddScore event, because AddScore parses scoreTxt.text and needs
        // the "0" it writes.
        Init();
        InitLeftBtn();
        InitRightBtn();
        InitNumBtn();
        // While paused, the clock task is removed and re-added by GamePause, so the displayed time
        // excludes paused periods.
        HTimer.AddTimerTask(UpdateTimer); //游戏计时器
        EventController.AddListener(EventType.GameOver, GameOverPanel); //监听游戏结束事件
        EventController.AddListener<int>(EventType.AddScore, AddScore); //监听加分事件
        EventController.AddListener<float>(EventType.UpdateMoveSpeedTxt, UpdateMoveSpeedTxt); //监听移动速度更新事件
        EventController.AddListener<bool>(EventType.ShowQuickStateTxt, ShowQuickStateTxt); //监听加速状态事件
    }

    private void Update()
    {
        GetNormalAward();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        tipTxt.text = "";
        scoreTxt.text = "0"; //初始化当期得分
        numTxt = "";
        timeTxt.text = "00:00:00";
        startGameCountTime = 0;
        quickState.gameObject.SetActive(false);
    }

    /// <summary>
    /// 初始化左侧按键
    /// </summary>
    private void InitLeftBtn()
    {
        // Children are bound by index, so the order of the first four buttons in the hierarchy
        // fixes which direction each one sets.
        leftBtnObj.GetChild(0).GetComponent<Button>().onClick.AddListener(LeftBtn0);
        leftBtnObj.GetChild(1).GetComponent<Button>().onClick.AddListener(LeftBtn1);
        leftBtnObj.GetChild(2).GetComponent<Button>().onClick.AddListener(LeftBtn2);
        leftBtnObj.GetChild(3).GetComponent<Button>().onClick.AddListener(LeftBtn3);
        // The centre button uses PointerDown and PointerUp triggers instead of onClick, so press
        // and release can be handled separately.
        var center = leftBtnObj.GetChild(4).GetComponent<Button>();
        AddTriggersListener(center.gameObject, EventTriggerType.PointerDown, BtnLeftCenterPressDown);
        AddTriggersListener(center.gameObject, EventTriggerType.PointerUp, BtnLeftCenterPressUp);
    }

    /// <summary>
    /// 初始化右侧按键
    /// </summary>
    private void InitRightBtn()
    {
        rightBtnObj.GetChild(0).GetComponent<Button>().onClick.AddListener(RightBtn0);
        rightBtnObj.GetChild(1).GetComponent<Button>().onClick.AddListener(RightBtn1);
        rightBtnObj.GetChild(2).GetComponent<Button>().onClick.AddListener(RightBtn2);
        rightBtnObj.GetChild(3).GetComponent<Button>().onClick.AddListener(RightBtn3);
        var center = rightBtnObj.GetChild(4).GetComponent<Button>();
        AddTriggersListener(center.gameObject, EventTriggerType.PointerDown, BtnRightCenterPressDown);
        AddTriggersListener(center.gameObject, EventTriggerType.PointerUp, BtnRightCenterPressUp);
    }

    /// <summary>
    /// 初始化数值键盘
    /// </summary>
    private void InitNumBtn()
    {
        // Index mapping follows a phone-style layout: children 0 to 8 type 1 to 9, child 9 clears,
        // child 10 types 0 and child 11 submits.
        numBtnObj.GetChild(0).GetComponent<Button>().onClick.AddListener(NumBtn1);
        numBtnObj.GetChild(1).GetComponent<Button>().onClick.AddListener(NumBtn2);
        numBtnObj.GetChild(2).GetComponent<Button>().onClick.AddListener(NumBtn3);
        numBtnObj.GetChild(3).GetComponent<Button>().onClick.AddListener(NumBtn4);
        numBtnObj.GetChild(4).GetComponent<Button>().onClick.AddListener(NumBtn5);
        numBtnObj.GetChild(5).GetComponent<Button>().onClick.AddListener(NumBtn6);
        numBtnObj.GetChild(6).GetComponent<Button>().onClick.AddListener(NumBtn7);
        numBtnObj.GetChild(7).GetComponent<Button>().onClick.AddListener(NumBtn8);
        numBtnObj.GetChild(8).GetComponent<Button>().onClick.AddListener(NumBtn9);
        numBtnObj.GetChild(9).GetComponent<Button>().onClick.AddListener(NumBtnClear);
        numBtnObj.GetChild(10).GetComponent<Button>().onClick.AddListener(NumBtn0);
        numBtnObj.GetChild(11).GetComponent<Button>().onClick.AddListener(NumBtnOk);
    }

    /// <summary>
    /// 上移
    /// </summary>
    private void LeftBtn0()
    {
        // If the current heading is down, the press leaves moveDir unchanged, but the broadcast
        // still goes out with the unchanged heading.
        if (moveDir != Vector2.down) moveDir = Vector2.up;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 下移
    /// </summary>
    private void LeftBtn1()
    {
        if (moveDir != Vector2.up) moveDir = Vector2.down;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 右移
    /// </summary>
    private void LeftBtn2()
    {
        if (moveDir != Vector2.left) moveDir = Vector2.right;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 左移
    /// </summary>
    private void LeftBtn3()
    {
        if (moveDir != Vector2.right) moveDir = Vector2.left;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 中间加速
    /// </summary>
    private void BtnRightCenterPressDown(BaseEventData data)
    {
        // Pressing sends 1.3 to the music event and 2 to the speed event; release sends 1 and 0.5
        // respectively.
        EventController.Broadcast(EventType.PlayBoomToQuicklyBgMusic, 1.3f);
        EventController.Broadcast(EventType.ModifyMoveSpeed, 2f);
    }

    /// <summary>
    /// 中间加速结束
    /// </summary>
    private void BtnRightCenterPressUp(BaseEventData data)
    {
        // After game over, the music value is not reset on release, but the speed broadcast below
        // still goes out.
        if (!isGameOver)
        {
            EventController.Broadcast(EventType.PlayBoomToQuicklyBgMusic, 1f);
        }

        EventController.Broadcast(EventType.ModifyMoveSpeed, 0.5f);
    }

    /// <summary>
    /// 上移
    /// </summary>
    private void RightBtn0()
    {
        // Same guarded turn as the left pad, so either side can steer.
        if (moveDir != Vector2.down) moveDir = Vector2.up;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 下移
    /// </summary>
    private void RightBtn1()
    {
        if (moveDir != Vector2.up) moveDir = Vector2.down;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 右移
    /// </summary>
    private void RightBtn2()
    {
        if (moveDir != Vector2.left) moveDir = Vector2.right;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 左移
    /// </summary>
    private void RightBtn3()
    {
        if (moveDir != Vector2.right) moveDir = Vector2.left;
        EventController.Broadcast(EventType.ModifyMoveDir, moveDir);
    }

    /// <summary>
    /// 中间按钮按下
    /// </summary>
    private void BtnLeftCenterPressDown(BaseEventData data)
    {
        // Sets the flag polled every frame by GetNormalAward, so holding this button is what earns
        // the hold-time rewards.
        isClicked = true;
        ShowTipTxt("这是一个没用的按钮!!");
    }

    /// <summary>
    /// 中间按钮抬起
    /// </summary>
    private void BtnLeftCenterPressUp(BaseEventData data)
    {
        isClicked = false;
    }

    #region 密码键盘

    private void NumBtn1()
    {
        numTxt += "1";
    }

    private void NumBtn2()
    {
        numTxt += "2";
    }

    private void NumBtn3()
    {
        numTxt += "3";
    }

    private void NumBtn4()
    {
        numTxt += "4";
    }

    private void NumBtn5()
    {
        numTxt += "5";
    }

    private void NumBtn6()
    {
        numTxt += "6";
    }

    private void NumBtn7()
    {
        numTxt += "7";
    }

    private void NumBtn8()
    {
        numTxt += "8";
    }

    private void NumBtn9()
    {
        numTxt += "9";
    }

    private void NumBtnClear()
    {
        numTxt = "";
    }

    private void NumBtn0()
    {
        numTxt += "0";
    }

    /// <summary>
    /// 检测是否获取隐藏积分
    /// </summary>
    private void NumBtnOk()
    {
        // Contains matches the code anywhere in the typed digits, so extra digits typed around it
        // still count. Codes are tested in this order and only the first matching branch runs. If
        // that reward was already claimed, the method falls through to clear numTxt without trying
        // the later codes.
        if (numTxt.Contains(targetAward1))
        {
            if (!isGet1967Award)
            {
                isGet1967Award = true;
                EventController.Broadcast(EventType.GetReward, 20);
                ShowTipTxt("恭喜获得隐藏奖励(三)");
                numTxt = "";
                return;
            }
        }
        else if (numTxt.Contains(targetAward2))
        {
            if (!isGet20190607Award)
            {
                isGet20190607Award = true;
                EventController.Broadcast(EventType.GetReward, 40);
                ShowTipTxt("恭喜获得隐藏奖励(四)");
                numTxt = "";
                return;
            }
        }
        else if (numTxt.Contains(targetAward3))
        {
            if (!isGet19971030Award)
            {
                isGet19971030Award = true;
                EventController.Broadcast(EventType.GetReward, 40);
                ShowTipTxt("恭喜获得隐藏奖励(五)");
                numTxt = "";
                return;
            }
        }

        // Reached on no match or an already-claimed code; input is discarded either way.
        numTxt = "";
    }

    #endregion

    #region 获取隐藏积分

    /// <summary>
    /// 获取积分
    /// </summary>
    private void GetNormalAward()
    {
        // Runs from Update, so Time.deltaTime sums real hold time in seconds. Example: holding for
        // 20 s in total grants reward one, 40 s grants reward two and 60 s grants reward three,
        // each once. Between 8 s and 15 s the hint is shown on every frame, which restarts the
        // popup tween each frame.
        if (isClicked)
        {
            normalAwardCountTime1 += Time.deltaTime;
            normalAwardCountTime2 += Time.deltaTime;
            normalAwardCountTime3 += Time.deltaTime;
            if (!isGetNormalAward1 && (normalAwardCountTime1 >= 8 && normalAwardCountTime1 < 15))
            {
                ShowTipTxt("别按着我!!\n这没有什么可按的!!");
            }

            if (normalAwardCountTime1 >= 20 && !isGetNormalAward1)
            {
                isGetNormalAward1 = true;
                EventController.Broadcast(EventType.GetReward, 5);
                ShowTipTxt("恭喜获得隐藏奖励(一)");
                // Resetting counter 1 has no later effect, because isGetNormalAward1 now blocks
                // both the hint and the reward.
                normalAwardCountTime1 = 0;
            }

            if (normalAwardCountTime2 >= 40 && !isGetNormalAward2)
            {
                isGetNormalAward2 = true;
                EventController.Broadcast(EventType.GetReward, 10);
                ShowTipTxt("恭喜获得隐藏奖励(二)");
                normalAwardCountTime2 = 0;
            }

            if (normalAwardCountTime3 >= 60 && !isGetNormalAward3)
            {
                isGetNormalAward3 = true;
                EventController.Broadcast(EventType.GetReward, 20);
                ShowTipTxt("恭喜获得隐藏奖励(六)");
                normalAwardCountTime3 = 0;
            }
        }
    }

    #endregion

    /// <summary>
    /// 更新移动速度文本
    /// </summary>
    private void UpdateMoveSpeedTxt(float speed)
    {
        moveSpeedTxt.text = speed.ToString();
    }

    /// <summary>
    /// 显示加速状态文本
    /// </summary>
    private void ShowQuickStateTxt(bool isShow)
    {
        quickState.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// 游戏暂停
    /// </summary>
    private void GamePause()
    {
        // One button toggles both states; the broadcast carries no argument, so it signals a
        // toggle, not which state was entered.
        isGamePause = !isGamePause;
        string btnPath = "";
        if (isGamePause)
        {
            pausePanel.gameObject.SetActive(true);
            btnPath = btnPausePath;
            HTimer.RemoveTaskTime(UpdateTimer);
        }
        else
        {
            pausePanel.gameObject.SetActive(false);
            btnPath = btnPlayPath;
            HTimer.AddTimerTask(UpdateTimer);
        }

        // The sprite is reloaded from Resources on every toggle, using the path chosen above for
        // the new state.
        btnPause.GetComponent<Image>().sprite = Resources.Load<Sprite>(btnPath);
        EventController.Broadcast(EventType.GamePause);
    }

    /// <summary>
    /// 展示文本
    /// </summary>
    /// <param name="content"></param>
    private void ShowTipTxt(string content)
    {
        // Kill without completing skips the earlier OnComplete, so the new tween starts growing
        // from whatever scale the old one had reached, instead of from zero.
        if (tipTxtTween != null)
        {
            tipTxtTween.Kill();
            tipTxtTween = null;
        }

        tipTxt.text = content;
        tipTxt.gameObject.SetActive(true);
        // The text scales to full size over 2 s, then is collapsed to zero scale and hidden, ready
        // for the next tip.
        tipTxtTween = tipTxt.transform.DOScale(Vector3.one, 2f).OnComplete(() =>
        {
            tipTxt.transform.localScale = Vector3.zero;
            tipTxt.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 游戏计时
    /// </summary>
    private void UpdateTimer()
    {
        startGameCountTime += 1;
        timeTxt.text = GetStringTimeForSecond(startGameCountTime);
    }

    //根据秒数返回时间字符串（00:00:00）
    private string GetStringTimeForSecond(int s)
    {
        // Example: s = 3725 gives hour 1, min 125 / 60 = 2, second 5, which formats as "01:02:05".
        // Hours of 100 or more print three or more digits.
        string timeStr = "";
        try
        {
            var hour = s / 3600;
            var min = s % 3600 / 60;
            var second = s % 60;
            if (hour < 10)
            {
                timeStr += "0" + hour;
            }
            else
            {
                timeStr += hour;
            }

            timeStr += ":";
            if (min < 10)
            {
                timeStr += "0" + min;
            }
            else
            {
                timeStr += min;
            }

            timeStr += ":";
            if (second < 10)
            {
                timeStr += "0" + second;
            }
            else
            {
                timeStr += second;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Catch:" + e.Message);
        }

        return timeStr;
    }

    /// <summary>
    /// 添加触发器监听
    /// </summary>
    private void AddTriggersListener(GameObject obj, EventTriggerType eventType, UnityAction<BaseEventData> action)
    {
        // Reuses an existing EventTrigger, so the PointerDown and PointerUp calls for the same
        // button share one component and one entry list.
        var trigger = obj.GetComponent<EventTrigger>();
        if (trigger == null)
            trigger = obj.AddComponent<EventTrigger>();
        if (trigger.triggers.Count == 0)
            trigger.triggers = new List<EventTrigger.Entry>();
        // Each call appends a new entry, so calling this twice with the same event type runs the
        // action twice.
        var clickEvent = new EventTrigger.Entry { eventID = eventType };
        clickEvent.callback.AddListener(action);
        trigger.triggers.Add(clickEvent);
    }

    /// <summary>
    /// 展示游戏结束面板
    /// </summary>
    private void GameOverPanel()
    {
        // isGameOver is read by the speed button release handler to stop restoring the music value
        // after the game ends.
        isGameOver = true;
        gameOverPanel.gameObject.SetActive(true);
        // The title and the two buttons slide into fixed local positions over 1 s.
        title.transform.DOLocalMove(new Vector3(0, 120, 0), 1f);
        btnReStart.transform.DOLocalMove(new Vector3(-200, -100, 0), 1f);
        btnExit.transform.DOLocalMove(new Vector3(200, -100, 0), 1f);
        EventController.Broadcast(EventType.StopHeadMove);
        // Looks up the object named "Head" in the scene and disables its PlayerController so input
        // to it stops; if no such object exists, Find returns null and this line throws.
        GameObject.Find("Head").GetComponent<PlayerController>().enabled = false;
    }

    /// <summary>
    /// 加分
    /// </summary>
    /// <param name="score"></param>
    private void AddScore(int score)
    {
        // The running score is kept only in the label text, so the label must always hold a plain
        // integer.
        int currentScore = int.Parse(scoreTxt.text) + score;
        scoreTxt.text = currentScore.ToString();
        // Pulses the label to 1.2 scale over 0.5 s, then eases it back to normal over 1 s.
        scoreTxt.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .5f).OnComplete(() =>
        {
            scoreTxt.transform.DOScale(Vector3.one, 1f);
        });
    }

    private void OnDestroy()
    {
        // Unsubscribes every listener added in Start and stops the clock task, so broadcasts and
        // timer ticks after this object is destroyed, for example after the restart button loads
        // another scene, no longer reach its handlers.
        EventController.RemoveListener(EventType.GameOver, GameOverPanel);
        EventController.RemoveListener<int>(EventType.AddScore, AddScore);
        EventController.RemoveListener<float>(EventType.UpdateMoveSpeedTxt, UpdateMoveSpeedTxt);
        EventController.RemoveListener<bool>(EventType.ShowQuickStateTxt, ShowQuickStateTxt);
        HTimer.RemoveTaskTime(UpdateTimer);
    }
}
