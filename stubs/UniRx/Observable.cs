// Stand-in for UniRx (not UniRx itself): only the members this project calls.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public static class Observable
    {
        // Emits 0, 1, 2, ... once per frame, from the first UpdateLoop.Run after subscribing.
        public static IObservable<long> EveryUpdate()
        {
            return new FuncObservable<long>(observer =>
            {
                var count = 0L;
                return UpdateLoop.Add(() => observer.OnNext(count++));
            });
        }

        // Emits once in the first UpdateLoop.Run after subscribing, then completes.
        public static IObservable<Unit> NextFrame()
        {
            return new FuncObservable<Unit>(observer =>
            {
                IDisposable registration = null;
                registration = UpdateLoop.Add(() =>
                {
                    registration.Dispose();
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                });
                return registration;
            });
        }
    }

    // The per-frame callbacks behind EveryUpdate and NextFrame. The host's frame runner calls Run
    // once per frame in the Update phase; tests call Reset between tests.
    internal static class UpdateLoop
    {
        private static readonly List<Entry> Entries = new List<Entry>();

        internal static IDisposable Add(Action callback)
        {
            var entry = new Entry(callback);
            Entries.Add(entry);
            return entry;
        }

        // Runs the callbacks present when it starts; one removed meanwhile is skipped, one added
        // meanwhile waits for the next Run.
        internal static void Run()
        {
            foreach (var entry in Entries.ToArray())
                if (entry.Active) entry.Callback();
        }

        internal static void Reset()
        {
            foreach (var entry in Entries) entry.Active = false;
            Entries.Clear();
        }

        private sealed class Entry : IDisposable
        {
            public readonly Action Callback;
            public bool Active = true;

            public Entry(Action callback) { Callback = callback; }

            public void Dispose()
            {
                if (!Active) return;
                Active = false;
                Entries.Remove(this);
            }
        }
    }
}
