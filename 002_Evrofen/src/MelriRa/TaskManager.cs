using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelriRa
{
    /// <summary>
    /// Coroutine task queue. Default tasks run one after another in the order they are added;
    /// RunOutQueue tasks start at once beside the queue. Managers are created with new from
    /// elements and helpers, so every task runs on one hidden runner object.
    /// </summary>
    public class TaskManager
    {
        public enum TaskPriorityEnum
        {
            Default,
            RunOutQueue,
            HighImportance,
            NeedToFinish
        }

        public interface ITask
        {
            void Start();

            void Stop();
        }

        /// <summary>
        /// One step: a coroutine, a yield instruction or an action. Start runs it on the runner;
        /// the subscribed actions run in order when it ends, but not after Stop.
        /// </summary>
        public class Task : ITask
        {
            private readonly IEnumerator _routine;
            private readonly Action _action;
            private readonly List<Action> _completed = new List<Action>();
            private MonoBehaviour _owner;
            private Coroutine _coroutine;
            private bool _running;

            private Task(IEnumerator routine, Action action, TaskPriorityEnum priority)
            {
                _routine = routine;
                _action = action;
                Priority = priority;
            }

            public TaskPriorityEnum Priority { get; private set; }

            public static Task Create(IEnumerator routine)
            {
                return Create(routine, TaskPriorityEnum.Default);
            }

            public static Task Create(IEnumerator routine, TaskPriorityEnum priority)
            {
                return new Task(routine, null, priority);
            }

            public static Task Create(YieldInstruction instruction)
            {
                return Create(instruction, TaskPriorityEnum.Default);
            }

            public static Task Create(YieldInstruction instruction, TaskPriorityEnum priority)
            {
                return new Task(Wait(instruction), null, priority);
            }

            public static Task Create(Action action)
            {
                return Create(action, TaskPriorityEnum.Default);
            }

            public static Task Create(Action action, TaskPriorityEnum priority)
            {
                return new Task(null, action, priority);
            }

            public Task Subscribe(Action onComplete)
            {
                if (onComplete != null)
                {
                    _completed.Add(onComplete);
                }
                return this;
            }

            /// <summary>
            /// An action runs at once; a coroutine runs until its first yield before Start returns.
            /// Starting a running task does nothing.
            /// </summary>
            public void Start()
            {
                if (_running)
                {
                    return;
                }

                if (_action != null)
                {
                    _action();
                    Complete();
                    return;
                }

                _running = true;
                _owner = Runner;
                _coroutine = _owner.StartCoroutine(Run());
            }

            public void Stop()
            {
                if (!_running)
                {
                    return;
                }

                _running = false;
                _owner.StopCoroutine(_coroutine);
            }

            private IEnumerator Run()
            {
                yield return _routine;
                _running = false;
                Complete();
            }

            private void Complete()
            {
                foreach (Action onComplete in _completed.ToArray())
                {
                    onComplete();
                }
            }

            private static IEnumerator Wait(YieldInstruction instruction)
            {
                yield return instruction;
            }
        }

        /// <summary>
        /// Hidden object that hosts the coroutines of every task.
        /// </summary>
        private sealed class TaskRunner : MonoBehaviour
        {
        }

        private static TaskRunner _runner;

        /// <summary>
        /// Created on first use and again when it was destroyed (a destroyed object compares
        /// equal to null).
        /// </summary>
        private static MonoBehaviour Runner
        {
            get
            {
                if (_runner == null)
                {
                    GameObject runnerObject = new GameObject("TaskManagerRunner");
                    runnerObject.hideFlags = HideFlags.HideAndDontSave;
                    UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                    _runner = runnerObject.AddComponent<TaskRunner>();
                }
                return _runner;
            }
        }

        private readonly List<Task> _queue = new List<Task>();
        private readonly List<Task> _outOfQueue = new List<Task>();
        private Task _activeTask;

        /// <summary>
        /// The queued task that is running, or null when the queue is idle.
        /// </summary>
        public ITask ActiveTask
        {
            get { return _activeTask; }
        }

        public void AddTask(IEnumerator routine)
        {
            AddTask(Task.Create(routine), null);
        }

        public void AddTask(IEnumerator routine, Action onComplete)
        {
            AddTask(Task.Create(routine), onComplete);
        }

        public void AddTask(IEnumerator routine, TaskPriorityEnum priority)
        {
            AddTask(Task.Create(routine, priority), null);
        }

        public void AddTask(IEnumerator routine, Action onComplete, TaskPriorityEnum priority)
        {
            AddTask(Task.Create(routine, priority), onComplete);
        }

        public void AddTask(YieldInstruction instruction)
        {
            AddTask(Task.Create(instruction), null);
        }

        public void AddTask(YieldInstruction instruction, Action onComplete)
        {
            AddTask(Task.Create(instruction), onComplete);
        }

        public void AddTask(Action action)
        {
            AddTask(Task.Create(action), null);
        }

        public void AddTask(Action action, TaskPriorityEnum priority)
        {
            AddTask(Task.Create(action, priority), null);
        }

        /// <summary>
        /// RunOutQueue starts the task at once. HighImportance goes before the waiting Default
        /// tasks (after earlier HighImportance ones) and stops the running task unless that one is
        /// NeedToFinish. Default and NeedToFinish wait at the end of the queue.
        /// </summary>
        private void AddTask(Task task, Action onComplete)
        {
            if (task.Priority == TaskPriorityEnum.RunOutQueue)
            {
                _outOfQueue.Add(task);
                task.Subscribe(() => _outOfQueue.Remove(task)).Subscribe(onComplete).Start();
                return;
            }

            task.Subscribe(onComplete).Subscribe(() => OnTaskComplete(task));

            if (task.Priority == TaskPriorityEnum.HighImportance)
            {
                int index = _queue.FindIndex(queued => queued.Priority != TaskPriorityEnum.HighImportance);
                _queue.Insert(index < 0 ? _queue.Count : index, task);
                if (_activeTask != null && _activeTask.Priority != TaskPriorityEnum.NeedToFinish)
                {
                    _activeTask.Stop();
                    _activeTask = null;
                }
            }
            else
            {
                _queue.Add(task);
            }

            if (_activeTask == null)
            {
                RunNext();
            }
        }

        private void OnTaskComplete(Task task)
        {
            if (_activeTask != task)
            {
                return;
            }

            _activeTask = null;
            RunNext();
        }

        private void RunNext()
        {
            if (_queue.Count == 0)
            {
                return;
            }

            _activeTask = _queue[0];
            _queue.RemoveAt(0);
            _activeTask.Start();
        }

        /// <summary>
        /// Stops the running task and the RunOutQueue tasks and drops the waiting ones; their
        /// completion actions do not run.
        /// </summary>
        public void Clear()
        {
            _queue.Clear();

            foreach (Task task in _outOfQueue.ToArray())
            {
                task.Stop();
            }
            _outOfQueue.Clear();

            if (_activeTask != null)
            {
                Task active = _activeTask;
                _activeTask = null;
                active.Stop();
            }
        }
    }
}
