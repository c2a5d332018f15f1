/*
 * Reads a whole text file through a UniRx observable: subscribing reads the file on the thread
 * pool, emits its text once and then completes. A null or empty path emits null and completes at
 * once, without touching the disk. The inner observer passes values straight on and disposes
 * itself after it forwards an error or completion.
 */
using System.IO;
using System;
using UniRx.Operators;
using UniRx;
using CommonUtility;

namespace HDAvatarEditer
{
    /// <summary>
    /// 文件加载类.用于异步加载文件.并自动释放所使用的内存.
    /// </summary>
    public class LoadFile : OperatorObservableBase<string>

    {
        readonly string path;

        public LoadFile(string path)
            : base(true)
        {
            this.path = path;
        }

        protected override IDisposable SubscribeCore(IObserver<string> observer, IDisposable cancel)
        {
            // Wrapping the observer means the Dispose calls in OnError and OnCompleted release the
            // cancel handle given by the base class.
            observer = new FileLoaderObserver(observer, cancel);

            if (CommonUtility.CommonUtility.IsNullOrEmpty(path))
            {
                observer.OnNext(null);
                observer.OnCompleted();
                return observer as IDisposable ?? Disposable.Empty;
            }

            // Observable.Start runs the read on a pool thread. An exception from File.ReadAllText
            // reaches the error handler and becomes OnError; a finished read becomes OnCompleted.
            Observable.
                Start(() => observer.OnNext(ToReadFile()), Scheduler.ThreadPool).
                Subscribe(_ => { observer.OnCompleted(); }, ex => { observer.OnError(ex); });
            return observer as IDisposable ?? Disposable.Empty;
        }

        string ToReadFile()
        {
            return File.ReadAllText(path);
        }

        class FileLoaderObserver : OperatorObserverBase<string, string>
        {
            public FileLoaderObserver(IObserver<string> observer, IDisposable cancel)
                : base(observer, cancel)
            {
            }

            public override void OnNext(string value)
            {
                observer.OnNext(value);
            }

            public override void OnError(Exception error)
            {
                try { observer.OnError(error); } finally { Dispose(); }
            }

            public override void OnCompleted()
            {
                try { observer.OnCompleted(); } finally { Dispose(); }
            }
        }
    }
}
