/*
 * Stand-in for the ShareREC screen recorder (cn.sharerec.ShareREC). Nothing is captured: a
 * recording is an empty file under Application.persistentDataPath/ShareREC named by its id,
 * written when a running recording stops.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace cn.sharerec
{
    public static class ShareREC
    {
        class Recorder
        {
            internal bool recording;
        }

        public static Action OnRecorderStartedHandler;
        public static Action OnRecorderStoppedHandler;

        static string Folder { get { return Path.Combine(Application.persistentDataPath, "ShareREC"); } }

        public static bool IsAvailable() { return true; }

        public static void StartRecorder()
        {
            Engine.Single<Recorder>().recording = true;
            OnRecorderStartedHandler?.Invoke();
        }

        public static void StopRecorder()
        {
            Recorder r = Engine.Single<Recorder>();
            if (!r.recording) return;
            r.recording = false;
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(GetLocalVideoPath(Math.Max(DateTime.Now.Ticks, ListLocalVideos().DefaultIfEmpty().Max() + 1)), new byte[0]);
            OnRecorderStoppedHandler?.Invoke();
        }

        /// <summary>The ids of the recordings in the folder, oldest first.</summary>
        public static long[] ListLocalVideos()
        {
            if (!Directory.Exists(Folder)) return new long[0];
            return Directory.GetFiles(Folder, "*.mp4").Select(f => long.Parse(Path.GetFileNameWithoutExtension(f))).OrderBy(id => id).ToArray();
        }

        public static string GetLocalVideoPath(long videoId) { return Path.Combine(Folder, videoId + ".mp4"); }
    }
}
