/*
 * Calls each registered action once per full second of accumulated game time, driven by a lazily
 * created object that is kept across scene loads. Each task keeps its own remainder.
 * RemoveTaskTime removes every entry whose delegate equals the given one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HFramework
{
    /// <summary>
    /// 功能：秒计时器，任务从添加起每满一秒游戏时间调用一次，直到移除
    /// </summary>
    public class HTimer : MonoBehaviour
    {
        private static HTimer instance;
        private readonly List<TimerTask> tasks = new List<TimerTask>();

        /// <summary>
        /// 添加计时任务
        /// </summary>
        public static void AddTimerTask(Action task)
        {
            if (instance == null)
            {
                var obj = new GameObject("HTimer");
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<HTimer>();
            }

            instance.tasks.Add(new TimerTask { task = task });
        }

        /// <summary>
        /// 移除计时任务
        /// </summary>
        public static void RemoveTaskTime(Action task)
        {
            instance?.tasks.RemoveAll(timerTask => timerTask.task == task);
        }

        private void Update()
        {
            // The snapshot lets callbacks add or remove tasks safely. Tasks added during this pass
            // start counting on the next frame.
            foreach (var timerTask in tasks.ToArray())
            {
                timerTask.time += Time.deltaTime;
                // For example, a remainder of 2.3 after this frame gives two calls and leaves 0.3.
                // The Contains check stops further calls once a callback has removed its own task.
                while (timerTask.time >= 1 && tasks.Contains(timerTask))
                {
                    timerTask.time -= 1;
                    timerTask.task();
                }
            }
        }

        private class TimerTask
        {
            public Action task;
            public float time;
        }
    }
}
