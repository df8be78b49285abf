/*
 * Checks TaskManager's queue. Queued tasks run one at a time in the order they were added, and
 * each completion callback fires as its task ends. RunOutQueue tasks start at once beside the
 * queue, and Clear stops everything still running or waiting.
 */
using System.Collections;
using System.Collections.Generic;
using MelriRa;
using UnityEngine;
using Xunit;

namespace Evrofen.Tests
{
    public class TaskManagerTests
    {
        /// <summary>
        /// Logs its start on the first step, yields null once per frame, and logs its end after the
        /// given number of frames.
        /// </summary>
        private static IEnumerator Step(List<string> log, string name, int frames)
        {
            log.Add(name + " start");
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            log.Add(name + " end");
        }

        [Fact]
        public void QueueRunsStepsInOrderRunsOutOfQueueTasksBesideItAndStopsOnClear()
        {
            EngineLoop.Reset();
            var log = new List<string>();
            var tasks = new TaskManager();

            tasks.AddTask(Step(log, "a", 3), () => log.Add("a done"));
            tasks.AddTask(new WaitForSeconds(0.1f), () => log.Add("wait done"));
            tasks.AddTask(() => log.Add("action"));
            tasks.AddTask(Step(log, "out", 1), () => log.Add("out done"), TaskManager.TaskPriorityEnum.RunOutQueue);
            tasks.AddTask(Step(log, "b", 60));
            tasks.AddTask(() => log.Add("after b"));
            tasks.AddTask(Step(log, "timer", 60), TaskManager.TaskPriorityEnum.RunOutQueue);
            // While the tasks are being added, only the queue's first task and the two RunOutQueue
            // tasks have started.
            Assert.Equal(new[] { "a start", "out start", "timer start" }, log);

            EngineLoop.Run(0.5f);
            // Clearing at 0.5 s stops b part-way and the 60-frame timer, so "b end", "after b" and
            // "timer end" never appear. ActiveTask is left null.
            tasks.Clear();
            EngineLoop.Run(2f);

            // out ends after one frame, before a's three, and the wait, the action and b follow a
            // in queue order.
            Assert.Equal(new[] { "a start", "out start", "timer start", "out end", "out done", "a end", "a done", "wait done", "action", "b start" }, log);
            Assert.Null(tasks.ActiveTask);
        }
    }
}
