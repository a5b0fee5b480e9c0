/*
 * Stand-in for the Vuforia video playback sample as this project changed it: VideoPlaybackBehaviour
 * (public m_path, mSeekPosition, mIsInited, mInitInProgess) and VideoPlayerHelper. Nothing is
 * decoded or drawn: the helper reads the video's frame size (MetadataExtractor) and keeps the
 * player's state and position; the behaviour loads m_path and reports it as LoadPicture does.
 */
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.QuickTime;
using UnityEngine;

public class VideoPlayerHelper
{
    public enum MediaState { NOT_READY, READY, PLAYING, PAUSED, STOPPED, ERROR }

    MediaState state = MediaState.NOT_READY;
    float position;

    internal int Width { get; private set; }
    internal int Height { get; private set; }

    void SetState(MediaState value)
    {
        if (value == state) return;
        state = value;
        Debug.Log("VideoPlayer: " + value);
    }

    /// <summary>Reads the first video track's frame size; a missing or unreadable file is an ERROR.</summary>
    internal bool Load(string filename)
    {
        position = 0;
        try
        {
            QuickTimeTrackHeaderDirectory track = ImageMetadataReader.ReadMetadata(filename).OfType<QuickTimeTrackHeaderDirectory>()
                .First(d => d.ContainsTag(QuickTimeTrackHeaderDirectory.TagWidth) && d.GetInt32(QuickTimeTrackHeaderDirectory.TagWidth) > 0);
            Width = track.GetInt32(QuickTimeTrackHeaderDirectory.TagWidth);
            Height = track.GetInt32(QuickTimeTrackHeaderDirectory.TagHeight);
        }
        catch (System.Exception e) when (e is IOException || e is ImageProcessingException || e is System.InvalidOperationException)
        {
            Debug.Log("VideoPlayer: cannot load " + filename + ": " + e.Message);
            SetState(MediaState.ERROR);
            return false;
        }
        SetState(MediaState.READY);
        return true;
    }

    public MediaState GetStatus() { return state; }
    public float GetCurrentPosition() { return position; }
    public bool IsPlayableOnTexture() { return state != MediaState.ERROR; }

    public bool Play(bool fullScreen, float seekPosition)
    {
        if (state == MediaState.NOT_READY || state == MediaState.ERROR) return false;
        position = seekPosition;
        SetState(MediaState.PLAYING);
        return true;
    }

    public bool Pause()
    {
        if (state != MediaState.READY && state != MediaState.PLAYING) return false;
        SetState(MediaState.PAUSED);
        return true;
    }

    public bool Stop()
    {
        if (state == MediaState.NOT_READY || state == MediaState.ERROR) return false;
        position = 0;
        SetState(MediaState.STOPPED);
        return true;
    }

    internal void Advance(float seconds)
    {
        if (state == MediaState.PLAYING) position += seconds;
    }
}

public class VideoPlaybackBehaviour : MonoBehaviour
{
    public string m_path;
    public float mSeekPosition;
    public bool mIsInited, mInitInProgess;
    public bool AutoPlay = true;

    public VideoPlayerHelper VideoPlayer { get; } = new VideoPlayerHelper();
    public VideoPlayerHelper.MediaState CurrentState { get { return VideoPlayer.GetStatus(); } }

    /// <summary>Loads m_path once while active and not inited; a loaded video reports its aspect, then that it has loaded.</summary>
    void Update()
    {
        if (!mIsInited && !mInitInProgess && !string.IsNullOrEmpty(m_path))
        {
            mInitInProgess = true;
            bool loaded = VideoPlayer.Load(m_path);
            mIsInited = true;
            mInitInProgess = false;
            if (loaded)
            {
                GameObject.Find("AROSizeController").SendMessage("setAroOriginalScale", VideoPlayer.Width * 1.0f / VideoPlayer.Height);
                GameObject.Find("MessageReceiver").SendMessage("onLoadFinished");
            }
        }
        VideoPlayer.Advance(Time.deltaTime);
    }

    void pause()
    {
        VideoPlayer.Pause();
    }
}
