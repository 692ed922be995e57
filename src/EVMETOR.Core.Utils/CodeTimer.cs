/*
 * Runs an action a set number of times and returns one line of text with the name, the count and
 * the total time in milliseconds.
 */
using System;
using System.Diagnostics;

namespace EVMETOR.Core.Utils
{
    public static class CodeTimer
    {
        /// <summary>
        /// 执行iteration次action，返回名称与耗时
        /// </summary>
        public static string Time(string name, int iteration, Action action)
        {
            Stopwatch watch = Stopwatch.StartNew();
            for (int i = 0; i < iteration; i++)
            {
                action();
            }
            // The figure is the total for all runs, not a per-run average. With an iteration count
            // of zero or less, the action never runs.
            return string.Format("{0} 执行{1}次，耗时{2}毫秒", name, iteration, watch.ElapsedMilliseconds);
        }
    }
}
