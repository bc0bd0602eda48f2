// Stand-in for UnityEngine.Video: a video player with no decoder; it prepares and plays as state.
namespace UnityEngine.Video
{
    /// <summary>
    /// Prepare finishes at once for any url; loopPointReached comes from Stop, not, as in Unity,
    /// from playback reaching its end.
    /// </summary>
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; }
        public VideoSource source { get; set; } = VideoSource.Url;
        public RenderTexture targetTexture { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public void Prepare()
        {
            isPrepared = !string.IsNullOrEmpty(url);
            if (isPrepared)
            {
                prepareCompleted?.Invoke(this);
            }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            if (isLooping)
            {
                return;
            }
            loopPointReached?.Invoke(this);
        }
    }
}
