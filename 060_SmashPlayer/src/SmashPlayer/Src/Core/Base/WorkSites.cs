/*
 * Runs the decoding side of one player. It owns a decoder, a data bus and a database, plus load,
 * play-decoding and seek-decoding tasks named with a per-instance GUID. Open starts a load tagged
 * with initID, and the decoder answers through OnInitSuccess or OnInitFailure, which are forwarded
 * to eventDispatcher. Play and Seek choose which decoding task runs, and Update moves queued
 * packets on each call. While the stream has no known duration, the database's latest end time is
 * used as the duration.
 */
using System;
using SmashPlayer.Src.Core.Exceptions;
using SmashPlayer.Src.Core.Task;
using SmashPlayer.Src.Common;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Base
{
    public class WorkSites : IWorkSites, IDecoderInitEventDispatcher, IDecoderSeekEventDispatcher
    {
        private LoadMediaTask loadTask;
        private PlayDecodingTask playDecodingTask;
        private SeekDecodingTask seekDecodingTask;
        
        public IDecoder decoder { get; private set; }
        
        public IDataBus dataBus { get; private set; }
        
        public IDatabase database { get; private set; }

        public IWorkSitesEventDispatcher eventDispatcher { get; set; }
        
        public string filePath { get; private set; }

        public string relativePath { get; set; }

        protected string workSitesID { get; private set; }

        private int loadID { get; set; }

        /// <summary>
        /// Bumped by each Open and Close; Open passes the new value to loadTask.Run.
        /// </summary>
        public int initID { get; set; }

        public virtual bool IsMediaEnable { get; set; }

        public WorkSites(IDecoder decoder, IDataBus dataBus, IDatabase database)
        {
            if (decoder == null) throw new ArgumentNullException("decoder");
            if (dataBus == null) throw new ArgumentNullException("dataBus");
            if (database == null) throw new ArgumentNullException("database");
            this.decoder = decoder;
            this.dataBus = dataBus;
            this.database = database;
            this.decoder.initEventDispatcher = this;
            this.decoder.seekEventDispatcher = this;
            // Lets the duration grow as packets arrive when the file gives none.
            this.database.onEndPtsUpdate += OnEndPtsUpdate;
            workSitesID = Guid.NewGuid().ToString();
            loadTask = new LoadMediaTask("loadTask_" + workSitesID, decoder);
            playDecodingTask = new PlayDecodingTask("playDecodingTask_" + workSitesID, decoder, dataBus);
            seekDecodingTask = new SeekDecodingTask("seekDecodingTask_" + workSitesID, decoder, dataBus);
        }
        
        /// <summary>
        /// For example, with no known duration, a packet ending at 12.3 sets durationS to 12.3.
        /// </summary>
        private void OnEndPtsUpdate(float endPts)
        {
            StreamInfo mediaInfo = decoder.mediaInfo;
            if (!mediaInfo.hasDuration) mediaInfo.durationS = endPts;
        }

        public void Open(string filePath)
        {
            // A disabled instance ignores Open entirely, including the path check.
            if (!IsMediaEnable) return;
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentException("filePath IsNullOrEmpty.");
            Close();
            // The cast gives null when dataBus is another IDataBus implementation.
            DecoderMgr.Instance.Register(dataBus as DataBus);
            // The stream info keeps the path as given, while the load task and filePath get the
            // resolved path.
            decoder.mediaInfo.filePath = filePath;
            string realFilePath = SmashPlayerUtil.GetRealFilePath(filePath, relativePath);
            this.filePath = realFilePath;
            ++initID;
            loadTask.Run(realFilePath, initID);
            // A newly opened file starts in the paused mode, so a Seek runs seekDecodingTask until
            // Play is called.
            play = false;
        }

        public virtual void OnInitSuccess()
        {
            if (IsMediaEnable)
            {
                if (eventDispatcher != null) eventDispatcher.OnInitSuccess();
            }
        }

        public void OnInitFailure(Exception exceptionFailure)
        {
            if (IsMediaEnable)
            {
                if (eventDispatcher != null) eventDispatcher.OnInitFailure(exceptionFailure);
            }
        }

        /// <summary>
        /// Background tasks stop before buffers and the decoder are reset, so no task writes into
        /// cleared state. A load still under way becomes an older one, so its result is ignored.
        /// </summary>
        public virtual void Close()
        {
            ++initID;
            loadTask.Stop();
            playDecodingTask.Stop();
            seekDecodingTask.Stop();
            database.Reset();
            dataBus.Reset();
            decoder.UnLoad();
            play = false;
            DecoderMgr.Instance.DeRegister(dataBus as DataBus);
        }
        
        /// <summary>
        /// Set by Play and cleared by Pause, Open and Close. Seek uses it to choose between the two
        /// decoding tasks.
        /// </summary>
        bool play = false;

        public void Play()
        {
            if (!decoder.Initialized) throw new ApplicationException("The decoder is not initlized, Possible files are not loaded.");
            if(!IsMediaEnable)return;
            play = true;
            // The seek task is stopped before playback decoding starts, so the two tasks do not
            // both feed the data bus.
            seekDecodingTask.Stop();
            playDecodingTask.Run(decoder.seekID, -1);
        }

        public void Pause()
        {
            if (!decoder.Initialized) throw new ApplicationException("The decoder is not initlized, Possible files are not loaded.");
            play = false;
            playDecodingTask.Stop();
        }

        public void Seek(float timeMs)
        {
            if (!decoder.Initialized) throw new ApplicationException("The decoder is not initlized, Possible files are not loaded.");
            if(!IsMediaEnable)return;
            // Queued packets are dropped and the receiver reset before seeking, so data from the
            // old position is not delivered.
            dataBus.Reset();
            decoder.SeekFrame(timeMs);
            // Set after SeekFrame so the database takes the seekID current after the seek, and it
            // declines packets from earlier seeks.
            this.database.groupID = decoder.seekID;
            // While playing, decoding continues from the target through playDecodingTask; while
            // paused, seekDecodingTask is used.
            if (play)
            {
                playDecodingTask.Run(this.decoder.seekID, timeMs);
            }
            else
            {
                seekDecodingTask.Run(this.decoder.seekID, timeMs);
            }
        }

        public void OnSeekComplete(float seekTimeS)
        {
            // Queued packets are flushed before listeners are told the seek completed.
            dataBus.OnUpdate();
            if (eventDispatcher != null) eventDispatcher.OnSeekComplete(seekTimeS);
        }

        public void Update()
        {
            dataBus.OnUpdate();
        }
    }
}
#pragma warning restore 219
