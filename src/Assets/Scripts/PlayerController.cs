using UnityEngine;

/// <summary>
/// 功能：场景中 Head 对象上的蛇头控制（蛇、食物与碰撞属于更大的游戏，不在此提交中）
/// </summary>
public class PlayerController : MonoBehaviour
{
}
