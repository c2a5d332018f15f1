/*
 * Fetches a JSON text file through the resource manager and maps it to T with LitJson. The parse
 * runs on a thread pool, and the result is delivered back on Unity's main thread. A missing file
 * or a parse error yields default(T), so callers must handle that case.
 */
using System;
using LitJson;
using UniRx;



namespace HDAvatarEditer
{
    //只传了guid，在finished后自动释放   
    public class JsonFileLoader<T> : ResourceLoader<T>
    {
        public override void InvokeLoadRequest(ResId guid, string style, int lod, Action<ResId, string,int, T> action)
        {
            HDAvartarModule.HDModuleHandle.ResMgr.LoadJsonFileAsync(guid, style, lod, delegate (string data)
            {
                if(data==null)
                {
                    action.Invoke(guid, style, lod, default(T));
                    return;
                }
                Observable.Start(() => JsonMapper.ToObject<T>(data),
                    Scheduler.ThreadPool).ObserveOnMainThread().Subscribe(value =>
                    {
                        action.Invoke(guid, style, lod, value);
                    }, ex =>
                    {
                        // Any exception thrown by JsonMapper arrives here, so the caller still
                        // gets one reply, carrying default(T).
                        action.Invoke(guid, style, lod, default(T));
                    }); 
            });
        }

        public override void Release(T Resource)
        {
        }
    }
}
