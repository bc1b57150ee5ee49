// Stand-in for Microsoft's CCR, which no registry serves.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Ccr.Core
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _tasks = new BlockingCollection<Action>();

        public Dispatcher(int threadCount, ThreadPriority priority, bool background, string name)
        {
            for (int i = 0; i < threadCount; i++)
            {
                new Thread(Run) { Priority = priority, IsBackground = background, Name = name }.Start();
            }
        }

        // Counts the tasks that wait for a thread, not the one running.
        public int PendingTaskCount => _tasks.Count;

        internal void Enqueue(Action task) => _tasks.Add(task);

        private void Run()
        {
            foreach (Action task in _tasks.GetConsumingEnumerable())
            {
                task();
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
        /// <summary>
        /// The persist flag is ignored in this stub, so the handler stays attached for every later
        /// post, unlike CCR, where false makes a receiver that fires only once.
        /// </summary>
        public static Action<DispatcherQueue> Receive<T>(bool persist, Port<T> port, Action<T> handler)
        {
            return queue => port.Attach(item => queue.Dispatcher?.Enqueue(() => handler(item)));
        }

        public static void Activate(DispatcherQueue queue, Action<DispatcherQueue> receiver) => receiver(queue);
    }
}
