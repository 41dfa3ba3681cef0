// Stand-in for UniRx (not UniRx itself): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    public struct Unit
    {
        public static Unit Default => default;
    }

    internal static class Disposable
    {
        public static readonly IDisposable Empty = new ActionDisposable(null);

        // Runs its action on the first Dispose only.
        private sealed class ActionDisposable : IDisposable
        {
            private Action _dispose;
            public ActionDisposable(Action dispose) { _dispose = dispose; }

            public void Dispose()
            {
                var action = _dispose;
                _dispose = null;
                action?.Invoke();
            }
        }
    }

    // The subscribers of a Subject or ReactiveProperty. Notifications go over a copy, and an entry
    // disposed meanwhile is skipped, so (un)subscribing inside a handler is safe.
    internal sealed class ObserverList<T>
    {
        private readonly List<Entry> _entries = new List<Entry>();

        public IDisposable Add(IObserver<T> observer)
        {
            var entry = new Entry(this, observer);
            _entries.Add(entry);
            return entry;
        }

        public void OnNext(T value)
        {
            foreach (var entry in _entries.ToArray())
                if (entry.Active) entry.Observer.OnNext(value);
        }

        public void OnCompleted()
        {
            foreach (var entry in DetachAll()) entry.Observer.OnCompleted();
        }

        public Entry[] DetachAll()
        {
            var all = _entries.ToArray();
            foreach (var entry in all) entry.Active = false;
            _entries.Clear();
            return all;
        }

        internal sealed class Entry : IDisposable
        {
            private readonly ObserverList<T> _owner;
            public readonly IObserver<T> Observer;
            public bool Active = true;

            public Entry(ObserverList<T> owner, IObserver<T> observer)
            {
                _owner = owner;
                Observer = observer;
            }

            public void Dispose()
            {
                if (!Active) return;
                Active = false;
                _owner._entries.Remove(this);
            }
        }
    }

    public class Subject<T> : IObservable<T>, IDisposable
    {
        private readonly ObserverList<T> _observers = new ObserverList<T>();
        private bool _disposed;

        public void OnNext(T value)
        {
            if (_disposed) return;
            _observers.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed) return Disposable.Empty;
            return _observers.Add(observer);
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _observers.DetachAll();
        }
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private static readonly EqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        private readonly ObserverList<T> _observers = new ObserverList<T>();
        private T _value;
        private bool _disposed;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                if (Comparer.Equals(_value, value)) return;
                _value = value;
                if (!_disposed) _observers.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }

            var subscription = _observers.Add(observer);
            observer.OnNext(_value);
            return subscription;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _observers.OnCompleted();
        }
    }

    public class CompositeDisposable : IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public bool IsDisposed { get; private set; }

        public void Add(IDisposable item)
        {
            if (IsDisposed)
            {
                item.Dispose();
                return;
            }
            _items.Add(item);
        }

        // Disposes the current items; the container stays usable.
        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var item in items) item.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }
    }

    public class MessageBroker
    {
        public static readonly MessageBroker Default = new MessageBroker();

        private readonly Dictionary<Type, object> _subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            if (_subjects.TryGetValue(typeof(T), out var subject))
                ((Subject<T>)subject).OnNext(message);
        }

        public IObservable<T> Receive<T>()
        {
            if (!_subjects.TryGetValue(typeof(T), out var subject))
            {
                subject = new Subject<T>();
                _subjects.Add(typeof(T), subject);
            }
            return ((Subject<T>)subject).AsObservable();
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(
                onNext,
                error => ExceptionDispatchInfo.Capture(error).Throw(),
                () => { }));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new FuncObservable<T>(observer => source.Subscribe(new ActionObserver<T>(
                value => { if (predicate(value)) observer.OnNext(value); },
                observer.OnError,
                observer.OnCompleted)));
        }

        // Hides the source's type (a Subject can no longer be cast back and fed).
        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return new FuncObservable<T>(source.Subscribe);
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the component (or its GameObject) is destroyed; at once if it already is.
        public static T AddTo<T>(this T disposable, UnityEngine.Component component) where T : IDisposable
        {
            component.WhenDestroyed(disposable.Dispose);
            return disposable;
        }
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        private readonly Action<Exception> _onError;
        private readonly Action _onCompleted;

        public ActionObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            _onNext = onNext;
            _onError = onError;
            _onCompleted = onCompleted;
        }

        public void OnNext(T value) => _onNext(value);
        public void OnError(Exception error) => _onError(error);
        public void OnCompleted() => _onCompleted();
    }

    internal sealed class FuncObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> _subscribe;

        public FuncObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            _subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer) => _subscribe(observer);
    }
}
