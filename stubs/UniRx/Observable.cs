// Stands in for UniRx's UniRx.Observable: making observables (Create, Start, timers, frames, coroutines) and the
// operators the scripts chain on them; timers and frames run on the Unity stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        // ---- making observables ----

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(subscribe, false);
        }

        // As Create, and an error thrown downstream of OnNext ends the subscription.
        public static IObservable<T> CreateSafe<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(subscribe, true);
        }

        internal static IObservable<T> Empty<T>()
        {
            return Create<T>(observer =>
            {
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        // Runs the function at once on the thread pool; subscribers (also later ones) get its result.
        public static IObservable<T> Start<T>(Func<T> function)
        {
            return Start(function, Scheduler.ThreadPool);
        }

        public static IObservable<T> Start<T>(Func<T> function, IScheduler scheduler)
        {
            AsyncSubject<T> subject = new AsyncSubject<T>();
            scheduler.Schedule(() =>
            {
                T result;
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    subject.OnError(e);
                    return;
                }
                subject.OnNext(result);
                subject.OnCompleted();
            });
            return subject;
        }

        public static IObservable<Unit> Start(Action action)
        {
            return Start(action, Scheduler.ThreadPool);
        }

        public static IObservable<Unit> Start(Action action, IScheduler scheduler)
        {
            return Start(() =>
            {
                action();
                return Unit.Default;
            }, scheduler);
        }

        // 0 after dueTime (scaled frame time), then completion.
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Create<long>(observer => MainThreadDispatcher.After(dueTime, () =>
            {
                observer.OnNext(0);
                observer.OnCompleted();
            }));
        }

        // 0, 1, 2... one each period (scaled frame time).
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Create<long>(observer =>
            {
                double seconds = Math.Max(period.TotalSeconds, 0);
                double left = seconds;
                long count = 0;
                return MainThreadDispatcher.OnUpdate(() =>
                {
                    left -= Time.deltaTime;
                    while (left <= 0)
                    {
                        left += seconds;
                        observer.OnNext(count++);
                        if (seconds <= 0)
                        {
                            break;
                        }
                    }
                });
            });
        }

        // 0 after the given number of frames, then completion.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount)
        {
            return Create<long>(observer =>
            {
                int left = dueTimeFrameCount;
                return MainThreadDispatcher.OnUpdate(() =>
                {
                    if (--left <= 0)
                    {
                        observer.OnNext(0);
                        observer.OnCompleted();
                    }
                });
            });
        }

        public static IObservable<Unit> NextFrame()
        {
            return TimerFrame(1).Select(_ => Unit.Default);
        }

        // The frame number since subscribing, on each Update.
        public static IObservable<long> EveryUpdate()
        {
            return Create<long>(observer =>
            {
                long count = 0;
                return MainThreadDispatcher.OnUpdate(() => observer.OnNext(count++));
            });
        }

        public static IObservable<long> EveryGameObjectUpdate()
        {
            return EveryUpdate();
        }

        public static IObservable<long> EveryLateUpdate()
        {
            return Create<long>(observer =>
            {
                long count = 0;
                return MainThreadDispatcher.OnLateUpdate(() => observer.OnNext(count++));
            });
        }

        // Runs a Unity coroutine; Unit and completion when it ends (an error it throws is OnError).
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return Create<Unit>(observer => Drive(coroutine(), observer, () => End(observer), MainThreadDispatcher.SendStartCoroutine));
        }

        // Runs a Unity coroutine that tells the observer itself.
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return Create<T>(observer => Drive(coroutine(observer), observer, null, MainThreadDispatcher.SendStartCoroutine));
        }

        // Runs a micro coroutine (one step a frame, yielding null); Unit and completion when it ends.
        public static IObservable<Unit> FromMicroCoroutine(Func<IEnumerator> coroutine)
        {
            return Create<Unit>(observer => Drive(coroutine(), observer, () => End(observer), MainThreadDispatcher.StartUpdateMicroCoroutine));
        }

        // Runs a micro coroutine that tells the observer itself.
        public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return Create<T>(observer => Drive(coroutine(observer), observer, null, MainThreadDispatcher.StartUpdateMicroCoroutine));
        }

        // Polls the operation each frame; the operation itself and completion once it is done.
        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation
        {
            return Create<T>(observer => Drive(Wait(asyncOperation, observer), observer, null, MainThreadDispatcher.SendStartCoroutine));
        }

        // ---- combining ----

        // One array of each source's last value once all have completed.
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            return Create<T[]>(observer =>
            {
                if (sources.Length == 0)
                {
                    observer.OnNext(new T[0]);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                object gate = new object();
                T[] values = new T[sources.Length];
                int left = sources.Length;
                bool stopped = false;
                List<IDisposable> subscriptions = new List<IDisposable>();
                for (int i = 0; i < sources.Length; i++)
                {
                    int index = i;
                    subscriptions.Add(sources[i].Subscribe(new AnonymousObserver<T>(
                        x =>
                        {
                            lock (gate)
                            {
                                values[index] = x;
                            }
                        },
                        e =>
                        {
                            lock (gate)
                            {
                                if (stopped)
                                {
                                    return;
                                }
                                stopped = true;
                            }
                            observer.OnError(e);
                        },
                        () =>
                        {
                            lock (gate)
                            {
                                if (stopped || --left > 0)
                                {
                                    return;
                                }
                                stopped = true;
                            }
                            observer.OnNext(values);
                            observer.OnCompleted();
                        })));
                }
                return Disposable.Create(() => subscriptions.ForEach(s => s.Dispose()));
            });
        }

        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources)
        {
            return WhenAll(sources.ToArray());
        }

        // Unit once all sources have completed.
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
        {
            return WhenAll<Unit>(sources).Select(_ => Unit.Default);
        }

        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources)
        {
            return WhenAll(sources.ToArray());
        }

        // Every source's values as they come; completes when all have.
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return ((IEnumerable<IObservable<T>>)sources).Merge();
        }

        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources)
        {
            return Create<IObservable<T>>(observer =>
            {
                foreach (IObservable<T> source in sources)
                {
                    observer.OnNext(source);
                }
                observer.OnCompleted();
                return Disposable.Empty;
            }).SelectMany(source => source);
        }

        // ---- operators ----

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(observer => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                bool pass;
                try
                {
                    pass = predicate(x);
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return;
                }
                if (pass)
                {
                    observer.OnNext(x);
                }
            }, observer.OnError, observer.OnCompleted)));
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Create<TR>(observer => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                TR result;
                try
                {
                    result = selector(x);
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return;
                }
                observer.OnNext(result);
            }, observer.OnError, observer.OnCompleted)));
        }

        // Each value's observable, merged; completes when the source and all of them have.
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Create<TR>(observer =>
            {
                object gate = new object();
                int active = 1;
                bool stopped = false;
                List<IDisposable> subscriptions = new List<IDisposable>();
                Action completeOne = () =>
                {
                    lock (gate)
                    {
                        if (stopped || --active > 0)
                        {
                            return;
                        }
                        stopped = true;
                    }
                    observer.OnCompleted();
                };
                Action<Exception> fail = e =>
                {
                    lock (gate)
                    {
                        if (stopped)
                        {
                            return;
                        }
                        stopped = true;
                    }
                    observer.OnError(e);
                };
                IDisposable outer = source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    IObservable<TR> inner;
                    try
                    {
                        inner = selector(x);
                    }
                    catch (Exception e)
                    {
                        fail(e);
                        return;
                    }
                    lock (gate)
                    {
                        active++;
                    }
                    IDisposable subscription = inner.Subscribe(new AnonymousObserver<TR>(y =>
                    {
                        lock (gate)
                        {
                            if (stopped)
                            {
                                return;
                            }
                        }
                        observer.OnNext(y);
                    }, fail, completeOne));
                    lock (gate)
                    {
                        subscriptions.Add(subscription);
                    }
                }, fail, completeOne));
                return Disposable.Create(() =>
                {
                    outer.Dispose();
                    lock (gate)
                    {
                        subscriptions.ForEach(s => s.Dispose());
                    }
                });
            });
        }

        // After each value, runs the coroutine; Unit each time it ends.
        public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<IEnumerator> coroutine)
        {
            return source.SelectMany(_ => FromCoroutine(coroutine));
        }

        // After the source completes with a value, goes on with the other observable (else just completes).
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other)
        {
            return Create<TR>(observer =>
            {
                bool seen = false;
                SingleAssignmentDisposable next = new SingleAssignmentDisposable();
                IDisposable first = source.Subscribe(new AnonymousObserver<T>(_ => seen = true, observer.OnError, () =>
                {
                    if (seen)
                    {
                        next.Disposable = other.Subscribe(observer);
                    }
                    else
                    {
                        observer.OnCompleted();
                    }
                }));
                return Disposable.Create(() =>
                {
                    first.Dispose();
                    next.Dispose();
                });
            });
        }

        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return source.First(_ => true);
        }

        // The first value that passes, then completion; an error if the source completes without one.
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(observer =>
            {
                bool done = false;
                return source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    bool pass;
                    try
                    {
                        pass = !done && predicate(x);
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                        return;
                    }
                    if (pass)
                    {
                        done = true;
                        observer.OnNext(x);
                        observer.OnCompleted();
                    }
                }, observer.OnError, () =>
                {
                    if (!done)
                    {
                        observer.OnError(new InvalidOperationException("sequence is empty"));
                    }
                }));
            });
        }

        // A value once no newer one came for dueTime (scaled frame time); the last one on completion.
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Create<T>(observer =>
            {
                object gate = new object();
                T latest = default(T);
                bool hasValue = false;
                ulong id = 0;
                IDisposable timer = Disposable.Empty;
                IDisposable subscription = source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    ulong current;
                    lock (gate)
                    {
                        hasValue = true;
                        latest = x;
                        current = ++id;
                        timer.Dispose();
                    }
                    IDisposable scheduled = Scheduler.MainThread.Schedule(dueTime, () =>
                    {
                        lock (gate)
                        {
                            if (!hasValue || id != current)
                            {
                                return;
                            }
                            hasValue = false;
                        }
                        observer.OnNext(x);
                    });
                    lock (gate)
                    {
                        timer = scheduled;
                    }
                }, e =>
                {
                    lock (gate)
                    {
                        timer.Dispose();
                        hasValue = false;
                        id++;
                    }
                    observer.OnError(e);
                }, () =>
                {
                    bool send;
                    T value;
                    lock (gate)
                    {
                        timer.Dispose();
                        send = hasValue;
                        value = latest;
                        hasValue = false;
                        id++;
                    }
                    if (send)
                    {
                        observer.OnNext(value);
                    }
                    observer.OnCompleted();
                }));
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    lock (gate)
                    {
                        timer.Dispose();
                    }
                });
            });
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return Create<T>(observer => source.Subscribe(new AnonymousObserver<T>(observer.OnNext, observer.OnError, () =>
            {
                try
                {
                    onCompleted();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    return;
                }
                observer.OnCompleted();
            })));
        }

        // Runs the action if the subscription is disposed before the source ended.
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel)
        {
            return Create<T>(observer =>
            {
                bool ended = false;
                IDisposable subscription = source.Subscribe(new AnonymousObserver<T>(observer.OnNext, e =>
                {
                    ended = true;
                    observer.OnError(e);
                }, () =>
                {
                    ended = true;
                    observer.OnCompleted();
                }));
                return Disposable.Create(() =>
                {
                    if (!ended)
                    {
                        onCancel();
                    }
                    subscription.Dispose();
                });
            });
        }

        // Runs the action once the source ended or the subscription was disposed.
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
        {
            return Create<T>(observer =>
            {
                IDisposable once = Disposable.Create(finallyAction);
                IDisposable subscription = source.Subscribe(new AnonymousObserver<T>(observer.OnNext, e =>
                {
                    try
                    {
                        observer.OnError(e);
                    }
                    finally
                    {
                        once.Dispose();
                    }
                }, () =>
                {
                    try
                    {
                        observer.OnCompleted();
                    }
                    finally
                    {
                        once.Dispose();
                    }
                }));
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    once.Dispose();
                });
            });
        }

        // Tells the observer on the main thread, on the next Update.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            return Create<T>(observer =>
            {
                MainThreadDispatcher.Initialize();
                return source.Subscribe(new AnonymousObserver<T>(
                    x => MainThreadDispatcher.Post(() => observer.OnNext(x)),
                    e => MainThreadDispatcher.Post(() => observer.OnError(e)),
                    () => MainThreadDispatcher.Post(observer.OnCompleted)));
            });
        }

        // Subscribes to the source through the scheduler.
        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler)
        {
            return Create<T>(observer =>
            {
                SingleAssignmentDisposable subscription = new SingleAssignmentDisposable();
                IDisposable scheduled = scheduler.Schedule(() => subscription.Disposable = source.Subscribe(observer));
                return Disposable.Create(() =>
                {
                    scheduled.Dispose();
                    subscription.Dispose();
                });
            });
        }

        // ---- coroutine helpers ----

        sealed class BoolBox
        {
            internal volatile bool Value;
        }

        // Starts the routine with the runner; disposing the subscription stops it.
        static IDisposable Drive<T>(IEnumerator routine, IObserver<T> observer, Action onEnd, Action<IEnumerator> runner)
        {
            BoolBox cancelled = new BoolBox();
            runner(Steps(routine, observer, onEnd, cancelled));
            return Disposable.Create(() => cancelled.Value = true);
        }

        // Steps through a coroutine, handing its yields to the runner, until cancelled; an error it throws is
        // OnError; onEnd runs at its end.
        static IEnumerator Steps<T>(IEnumerator routine, IObserver<T> observer, Action onEnd, BoolBox cancelled)
        {
            while (!cancelled.Value)
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    yield break;
                }
                if (!more)
                {
                    onEnd?.Invoke();
                    yield break;
                }
                yield return routine.Current;
            }
        }

        static void End(IObserver<Unit> observer)
        {
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        static IEnumerator Wait<T>(T operation, IObserver<T> observer) where T : AsyncOperation
        {
            while (!operation.isDone)
            {
                yield return null;
            }
            observer.OnNext(operation);
            observer.OnCompleted();
        }
    }
}
