/*
 * Loads an image file from a local path into a Texture2D as a queue Work, running the load as a
 * coroutine Task. Do creates the task on the first run and unpauses it afterwards, while Pause and
 * Stop are forwarded to it. When loading ends, Texture holds the result or null, and Complete lets
 * the queue collect it.
 */
using System;
using System.Collections;
using ND3DPPTCommon;
using UnityEngine;

namespace SylaTec
{
    public class LocalTextureLoadWork : Work
    {
        public string Path;
        public Texture2D Texture;
        private Task _runTask;
        
        public override void Do()
        {
            base.Do();
            if (_runTask == null)
            {
                _runTask = Task.CreateTask(LoadLocalTexture(Path));
            }
            else
            {
                _runTask.Unpause();
            }
        }

        public override void Pause()
        {
            base.Pause();
            _runTask?.Pause();
        }

        public override void Stop()
        {
            base.Stop();
            _runTask?.Stop();
        }

        IEnumerator LoadLocalTexture(string path)
        {
            // With an empty path nothing is loaded and Complete is never called, so the work stays
            // Running.
            if (!string.IsNullOrEmpty(path))
            {
                WWW www;
                if(path.StartsWith("file://")){
                    www = new WWW(path);
                }else{
                    www = new WWW("file://" + path);
                }
                yield return www;
                try
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        // LoadImage resizes this 8x8 starting texture to the decoded image's size.
                        Texture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                        Texture.LoadImage(www.bytes);
                        Texture.Compress(true);
                        Texture.Apply();
                        // A side still at 8 is taken to mean the image was not decoded, so a real
                        // image 8 pixels wide or high is also discarded.
                        if (Texture == null || Texture.height == 8 || Texture.width == 8)
                        {
                            Texture = null;
                            LogHelper.Log("texture is null or height width == 8 ", LogHelper.LogType.Info);
                        }
                    }
                    else
                    {
                        LogHelper.Log($"{GetType()} LoadLocalTexture error " + www.error, LogHelper.LogType.Info);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }

                // Dispose and Complete run after load errors and caught exceptions too, so the
                // queue gets a result for any non-empty path.
                www.Dispose();
                Complete();
            }
        }
    }
}
