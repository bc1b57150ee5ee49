// Stand-in for Microsoft's CCR, which no registry serves.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Ccr.Core
{
    public class Dispatcher
    {
        private readonly Queue<Action> _tasks = new Queue<Action>();
        private readonly int _threadCount;
        private readonly Func<Thread> _newThread;

        public Dispatcher(int threadCount, ThreadPriority priority, bool background, string name)
        {
            _threadCount = threadCount;
            _newThread = () => new Thread(Run) { Priority = priority, IsBackground = background, Name = name };
        }

        public int PendingTaskCount { get; private set; }

        internal void Enqueue(Action task)
        {
            lock (_tasks)
            {
                _tasks.Enqueue(task);
                if (++PendingTaskCount <= _threadCount) _newThread().Start();
            }
        }

        // Returns when no task is left: an idle dispatcher keeps no thread.
        private void Run()
        {
            for (Action task = null; ; task())
            {
                lock (_tasks)
                {
                    if (task != null) PendingTaskCount--;
                    if (_tasks.Count == 0) return;
                    task = _tasks.Dequeue();
                }
            }
        }
    }

    public class DispatcherQueue
    {
        internal Dispatcher Dispatcher;

        public DispatcherQueue(string name, Dispatcher dispatcher) => Dispatcher = dispatcher;

        public void Dispose() => Dispatcher = null;
    }

    public class Port<T>
    {
        private readonly Queue<T> _items = new Queue<T>();
        private Action<T> _receiver;

        public int ItemCount => _items.Count;

        public void Post(T item)
        {
            lock (_items)
            {
                if (_receiver == null) _items.Enqueue(item);
                else _receiver(item);
            }
        }

        internal void Attach(Action<T> receiver) => _receiver = receiver;
    }

    public static class Arbiter
    {
        public static Action<DispatcherQueue> Receive<T>(bool persist, Port<T> port, Action<T> handler)
        {
            return queue => port.Attach(item => queue.Dispatcher?.Enqueue(() => handler(item)));
        }

        public static void Activate(DispatcherQueue queue, Action<DispatcherQueue> receiver) => receiver(queue);
    }
}
