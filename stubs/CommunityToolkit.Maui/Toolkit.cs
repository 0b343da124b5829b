// Stand-in for CommunityToolkit.Maui (not served here): the media player MediaElement, which
// cannot play here, and TouchBehavior. The player opens its source for real (a file that exists,
// a URL that answers) and reports it opened and playing until Stop(); it decodes and shows nothing,
// and prints what it opens, fails to open and stops (MEDIA-OPENED:, MEDIA-FAILED:, MEDIA-STOP).
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Core.Primitives
{
    public enum MediaElementState { None, Opening, Buffering, Playing, Paused, Stopped, Failed }

    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(string errorMessage) { ErrorMessage = errorMessage; }
        public string ErrorMessage { get; }
    }

    public class MediaPositionChangedEventArgs : EventArgs
    {
        public MediaPositionChangedEventArgs(TimeSpan position) { Position = position; }
        public TimeSpan Position { get; }
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum TouchState { Default, Pressed }

    public class TouchStateChangedEventArgs : EventArgs
    {
        public TouchStateChangedEventArgs(TouchState state) { State = state; }
        public TouchState State { get; }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    using CommunityToolkit.Maui.Core;

    public class TouchBehavior : Behavior<VisualElement>
    {
        public event EventHandler<TouchStateChangedEventArgs>? CurrentTouchStateChanged;

        public TouchState CurrentTouchState { get; private set; }

        /// <summary>The finger goes down on or up from the element.</summary>
        public void SetTouchState(TouchState state)
        {
            CurrentTouchState = state;
            CurrentTouchStateChanged?.Invoke(this, new TouchStateChangedEventArgs(state));
        }
    }
}

namespace CommunityToolkit.Maui.Views
{
    using CommunityToolkit.Maui.Core.Primitives;

    public abstract class MediaSource
    {
        public static MediaSource FromUri(string? uri) => new UriMediaSource(uri);
        public static MediaSource FromFile(string? path) => new FileMediaSource(path);
    }

    public class UriMediaSource : MediaSource
    {
        public UriMediaSource(string? uri) { Uri = uri; }
        public string? Uri { get; }
        public override string ToString() => "Uri: " + Uri;
    }

    public class FileMediaSource : MediaSource
    {
        public FileMediaSource(string? path) { Path = path; }
        public string? Path { get; }
        public override string ToString() => "File: " + Path;
    }

    public class MediaElement : View
    {
        static readonly HttpClient http = new() { Timeout = TimeSpan.FromSeconds(5) };
        MediaSource? source;

        public event EventHandler? MediaOpened;
        public event EventHandler<MediaFailedEventArgs>? MediaFailed;
        public event EventHandler? MediaEnded;
        public event EventHandler<MediaPositionChangedEventArgs>? PositionChanged;

        public bool ShouldAutoPlay { get; set; }
        public MediaElementState CurrentState { get; private set; }
        public TimeSpan Duration { get; private set; }

        public MediaSource? Source
        {
            get => source;
            set
            {
                source = value;
                CurrentState = MediaElementState.None;
                // Here the source is opened only when ShouldAutoPlay is set, and nothing happens
                // otherwise, unlike the toolkit, which loads a new source either way and lets
                // ShouldAutoPlay decide only whether it starts playing.
                if (value != null && ShouldAutoPlay) _ = OpenAsync(value);
            }
        }

        async Task OpenAsync(MediaSource media)
        {
            CurrentState = MediaElementState.Opening;
            string? error = null;
            try
            {
                switch (media)
                {
                    case FileMediaSource f:
                        if (!File.Exists(f.Path)) error = "File not found: " + f.Path;
                        break;
                    case UriMediaSource u:
                        using (var resp = await http.GetAsync(u.Uri, HttpCompletionOption.ResponseHeadersRead))
                            if (!resp.IsSuccessStatusCode) error = "HTTP " + (int)resp.StatusCode;
                        break;
                }
            }
            catch (Exception ex) { error = ex.Message; }
            if (source != media) return;
            if (error != null)
            {
                Console.WriteLine($"MEDIA-FAILED: {media} ({error})");
                CurrentState = MediaElementState.Failed;
                MediaFailed?.Invoke(this, new MediaFailedEventArgs(error));
                return;
            }
            // Duration stays zero here and PositionChanged fires just once, at zero, unlike the
            // toolkit, which reports the media's length and updates the position as it plays.
            CurrentState = MediaElementState.Playing;
            Console.WriteLine($"MEDIA-OPENED: {media}");
            MediaOpened?.Invoke(this, EventArgs.Empty);
            PositionChanged?.Invoke(this, new MediaPositionChangedEventArgs(TimeSpan.Zero));
        }

        public void Stop()
        {
            CurrentState = MediaElementState.Stopped;
            Console.WriteLine("MEDIA-STOP");
        }

        /// <summary>The media has played to its end.</summary>
        public void End()
        {
            CurrentState = MediaElementState.Stopped;
            MediaEnded?.Invoke(this, EventArgs.Empty);
        }
    }
}
