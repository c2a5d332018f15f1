/*
 * Creates a one-second film and a one-second tone with ffmpeg in a temporary folder, once for the
 * test class, and drives the media players through load, play, pause, seek, unload and failure.
 * Players report readiness, new frames, end and errors through events, and these fire only while
 * frames are pumped by PlayerLoopHost.RunFrame. A polling helper pumps frames until a condition
 * holds or ten seconds pass. Each test creates a view from the media bundle, and the class
 * destroys it when the test is disposed. The constructor needs Loom.Current and initializes the
 * media module before any player exists.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PriviZo.MediaComponent;
using QUASABEX.MediaPlayer;
using UnityEngine;
using Xunit;

namespace Tests.SmashPlayer
{
    /// <summary>A one-second film (a 64x48 test pattern at 10 frames a second with a tone) and a one-second tone, made by Debian's ffmpeg.</summary>
    public sealed class MediaFiles : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps parallel or leftover runs from sharing a folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "smash-" + Guid.NewGuid().ToString("N"));
        public readonly string Film;
        public readonly string Tone;

        public MediaFiles()
        {
            Directory.CreateDirectory(Folder);
            Film = Make("film.mp4", "-f lavfi -i testsrc=size=64x48:rate=10 -f lavfi -i sine=frequency=440 -t 1 -c:v mpeg4 -c:a aac");
            Tone = Make("tone.mp3", "-f lavfi -i sine=frequency=440 -t 1");
        }

        private string Make(string name, string args)
        {
            string file = Path.Combine(Folder, name);
            // "-v error" limits ffmpeg's output to errors and "-y" overwrites an existing file;
            // the output path goes last on the command line.
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + args + " " + file) { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
            }
            // Whether the build worked is judged only by the output file existing.
            Assert.True(File.Exists(file));
            return file;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// xUnit builds the MediaFiles fixture once for the class but a new test instance, and a
    /// Dispose call, for each test.
    /// </summary>
    public class SmashPlayerTests : IClassFixture<MediaFiles>, IDisposable
    {
        private readonly MediaFiles media;
        /// <summary>
        /// Set by VideoPlayer or by the audio test, so Dispose can destroy whichever view was
        /// created.
        /// </summary>
        private GameObject view;

        public SmashPlayerTests(MediaFiles media)
        {
            this.media = media;
            // The program reads Loom.Current at its start (071 AppManager), which makes the main-thread dispatcher.
            Assert.NotNull(ND3DPPTCommon.Loom.Current);
            // The plug-in's module start points the media component at its bundles.
            new PriviZo.MediaComponentPlugin.MediaModule().Initialize(null);
        }

        /// <summary>The video element's player, from its view in the media bundle, as MediaPlayerController finds it.</summary>
        private PPTMediaPlayer VideoPlayer()
        {
            view = UnityEngine.Object.Instantiate(MediaResources.MEDIACONTROLUI);
            return view.transform.Find("MediaPlayer_UI/QUASABEXMediaPlayer").GetComponent<PPTMediaPlayer>();
        }

        /// <summary>A player loaded with the file, as the media elements load one (OnMovieReady, then the player rests stopped).</summary>
        private PPTMediaPlayer Loaded(PPTMediaPlayer player, string file)
        {
            bool ready = false;
            // The listener is attached before Load so that a ready event raised during loading is
            // not missed.
            player.OnMovieReady.AddListener(() => ready = true);
            player.Load(file);
            RunFramesUntil(() => ready);
            Assert.True(ready);
            return player;
        }

        private static void RunFramesUntil(Func<bool> done)
        {
            // When the deadline passes the helper returns quietly; callers assert their condition
            // afterwards.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                PlayerLoopHost.RunFrame();
                // The short sleep gives the player's own threads time between frames.
                System.Threading.Thread.Sleep(5);
            }
        }

        private static byte[] Pixels(PPTMediaPlayer player)
        {
            // The raw texture bytes serve as a comparable snapshot of the frame on screen.
            return player.GetComponent<SmashVideoPlayer>().texture.GetRawTextureData();
        }

        public void Dispose()
        {
            if (view != null)
            {
                UnityEngine.Object.DestroyImmediate(view);
            }
        }

        [Fact]
        public void AFilmLoadsWithItsSizeAndDuration()
        {
            var player = Loaded(VideoPlayer(), media.Film);

            Assert.Equal(64, player.Width);
            Assert.Equal(48, player.Height);
            // The bounds allow some leeway around the one-second length.
            Assert.InRange(player.DurationMs, 950, 1100);
            Assert.Equal(media.Film, player.VideoPath);
        }

        [Fact]
        public void AFilmPlaysItsChangingFramesOntoTheVideoTextureAndEnds()
        {
            var player = Loaded(VideoPlayer(), media.Film);
            var frames = new System.Collections.Generic.List<byte[]>();
            bool ended = false;
            player.OnUpdateMovie.AddListener(() => frames.Add(Pixels(player)));
            player.OnMovieEnd.AddListener(() => ended = true);

            player.Play();
            RunFramesUntil(() => ended);

            Assert.True(ended);
            // Playback must produce at least 5 distinct snapshots from a 10-frame film.
            Assert.True(frames.Select(Convert.ToBase64String).Distinct().Count() >= 5);
            Assert.Contains(frames.Last(), p => p != 0);
        }

        [Fact]
        public void ASeekWhileStoppedShowsThatFrameAndHoldsThePositionPaused()
        {
            var player = Loaded(VideoPlayer(), media.Film);
            byte[] first = Pixels(player);

            // The seek bar's way: a seek on the stopped player loads it again, paused at that time.
            player.SeekTimeMs = 500;
            // Waits until the seek has both paused the player and changed the picture.
            RunFramesUntil(() => player.CurrentStates == MediaPlayStates.mpsPause && !Pixels(player).SequenceEqual(first));
            byte[] seeked = Pixels(player);
            // Thirty more frames show that neither the state nor the picture moves afterwards.
            for (int i = 0; i < 30; i++)
            {
                PlayerLoopHost.RunFrame();
                System.Threading.Thread.Sleep(5);
            }

            Assert.Equal(MediaPlayStates.mpsPause, player.CurrentStates);
            Assert.Equal(500, player.SeekTimeMs, 0);
            Assert.Contains(first, p => p != 0);
            Assert.NotEqual(first, seeked);
            Assert.Equal(seeked, Pixels(player));
        }

        [Fact]
        public void APausedFilmHoldsItsPositionAndFrame()
        {
            var player = Loaded(VideoPlayer(), media.Film);
            player.Play();
            RunFramesUntil(() => player.SeekTimeMs > 300);

            player.Pause();
            float pausedMs = player.SeekTimeMs;
            byte[] shown = Pixels(player);
            for (int i = 0; i < 30; i++)
            {
                PlayerLoopHost.RunFrame();
                System.Threading.Thread.Sleep(5);
            }

            Assert.Equal(MediaPlayStates.mpsPause, player.CurrentStates);
            Assert.InRange(pausedMs, 300, 900);
            Assert.Equal(pausedMs, player.SeekTimeMs);
            Assert.Equal(shown, Pixels(player));
        }

        [Fact]
        public void AToneLoadsInTheAudioElementsPlayerAndPlaysToItsEnd()
        {
            // The view is stored so Dispose also removes the audio player.
            var player = Loaded((view = UnityEngine.Object.Instantiate(MediaResources.AUDIO_PLAYER)).GetComponent<PPTMediaPlayer>(), media.Tone);
            bool ended = false;
            player.OnMovieEnd.AddListener(() => ended = true);

            Assert.InRange(player.DurationMs, 1000, 1100);
            // A tone has no video, so its width is 0.
            Assert.Equal(0, player.Width);
            float playedMs = 0;
            player.Play();
            // The assignment keeps the highest SeekTimeMs seen at each poll; since that value
            // starts at 0, the comparison is never true, and only the end event stops the loop.
            RunFramesUntil(() => ended || (playedMs = Math.Max(playedMs, player.SeekTimeMs)) < 0);

            Assert.True(ended);
            // The play time follows the decoded samples: it runs only as far as they reach.
            Assert.InRange(playedMs, 500, 1100);
        }

        [Fact]
        public void AFilmUnloadedWhileItIsStillLoadingStaysClosed()
        {
            var player = VideoPlayer();
            bool ready = false;
            player.OnMovieReady.AddListener(() => ready = true);

            player.Load(media.Film);
            // The load's threads end before a frame hands their results over; the player is unloaded first.
            System.Threading.Thread.Sleep(500);
            player.GetComponent<SmashPlayController>().UnLoad();
            // Sixty frames give any pending hand-over a chance to run; the film must still be
            // neither ready nor initialized.
            for (int i = 0; i < 60; i++)
            {
                PlayerLoopHost.RunFrame();
                System.Threading.Thread.Sleep(5);
            }

            Assert.False(ready);
            Assert.False(player.initialized);
        }

        [Fact]
        public void AFileThatIsNotMediaReportsItsLoadFailure()
        {
            string file = Path.Combine(media.Folder, "noise.mp4");
            // 64 zero bytes with a film extension.
            File.WriteAllBytes(file, new byte[64]);
            var player = VideoPlayer();
            Exception error = null;
            player.OnMovieErrorOccurred.AddListener(e => error = e);

            player.Load(file);
            RunFramesUntil(() => error != null);

            Assert.Contains("OpenInput Failed", error.Message);
            Assert.False(player.initialized);
        }
    }
}
