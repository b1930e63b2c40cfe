/// <summary>
/// 功能：事件类型
/// </summary>
public enum EventType
{
    /// <summary>
    /// Names appear in broadcast text, for example "GetReward 5", so renaming changes that output.
    /// </summary>
    GameOver, //游戏结束
    AddScore, //加分
    UpdateMoveSpeedTxt, //更新移动速度文本
    ShowQuickStateTxt, //显示加速状态文本
    ModifyMoveDir, //修改移动方向
    ModifyMoveSpeed, //修改移动速度
    PlayBoomToQuicklyBgMusic, //加速背景音乐
    GetReward, //获得奖励
    GamePause, //游戏暂停
    StopHeadMove //蛇头停止移动
}
