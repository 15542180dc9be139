/*
 * Backs the main window. Query resolves the URL through YoutubeExplode, picks one video-only and
 * one audio-only stream using the preferences kept in Settings, and shows them. Download passes
 * the checked streams to a new DownloadTaskInfo listed in Downloads. Errors from either end up in
 * Message instead of propagating. Owner must be set before any dialog is shown, since dialogs
 * attach to it.
 */
using System.Collections.ObjectModel;
using FluentAvalonia.UI.Controls;
using HanumanInstitute.Apps;
using HanumanInstitute.Apps.AdRotator;
using HanumanInstitute.Downloads;
using YoutubeExplode.Videos;

namespace HanumanInstitute.YangDownloader.ViewModels;

public partial class MainViewModel(AppSettings settings, YoutubeClient youtube, UpdateService updates) : ObservableObject
{
    /// <summary>
    /// Shown in About and sent to the update check.
    /// </summary>
    private readonly Version _version = typeof(MainViewModel).Assembly.GetName().Version!;
    /// <summary>
    /// Makes InitWindow check for updates only on its first call.
    /// </summary>
    private bool _initialized;
    private IVideoStreamInfo? _videoStream;
    private IAudioStreamInfo? _audioStream;

    public MainView Owner { get; set; } = null!;
    public AppSettings Settings { get; } = settings;
    public AdRotatorViewModel AdRotator { get; } = new();
    /// <summary>
    /// Each list writes the user's choice straight into Settings, where Query reads it.
    /// </summary>
    public ListItemCollection<string> PreferredVideo { get; } =
        new(["Best", "MP4", "WebM"], settings.PreferredVideo, x => settings.PreferredVideo = x);
    public ListItemCollection<string> PreferredAudio { get; } =
        new(["Best", "AAC", "Opus"], settings.PreferredAudio, x => settings.PreferredAudio = x);
    public ListItemCollection<string> MaxQuality { get; } =
        new(["Max", "1080p", "720p", "480p", "360p", "240p"], settings.MaxQuality, x => settings.MaxQuality = x);
    public ObservableCollection<DownloadTaskInfo> Downloads { get; } = [];

    [ObservableProperty] private string? _downloadUrl;
    [ObservableProperty] private string? _message;
    [ObservableProperty] private bool _hasDownloadInfo;
    [ObservableProperty] private string? _videoTitle;
    [ObservableProperty] private string? _videoText;
    [ObservableProperty] private string? _audioText;
    [ObservableProperty] private bool _isVideoChecked;
    [ObservableProperty] private bool _isAudioChecked;
    [ObservableProperty] private bool _hasDownloads;

    public async Task InitWindow()
    {
        var first = !_initialized;
        _initialized = true;
        if (first && Settings.IsUpdateCheckDue(DateTime.Now))
        {
            // The stamp is saved before asking, so the check counts as done even if the request
            // fails.
            Settings.LastUpdateCheck = DateTime.Now;
            Settings.Save();
            Message = await updates.GetNewerVersionAsync(_version) is { } newer ? $"Version {newer} is available." : null;
        }
    }

    public Task ShowAbout() => new FAContentDialog
    {
        Title = "About", Content = $"Yang YouTube Downloader {_version}", CloseButtonText = "OK"
    }.ShowAsync(Owner);

    public async Task ShowSettings()
    {
        var view = new SettingsView();
        view.DataContext = new SettingsViewModel(Settings, view);
        await view.ShowDialog(Owner);
    }

    public async Task Query()
    {
        // Clears what the last query showed. The stream fields keep their old values, but with
        // both checks false Download ignores them.
        Message = VideoTitle = VideoText = AudioText = null;
        HasDownloadInfo = IsVideoChecked = IsAudioChecked = false;
        try
        {
            // Accepts a video ID or URL. A null URL becomes empty, which fails to parse and lands
            // in Message.
            var id = VideoId.Parse(DownloadUrl ?? "");
            var video = await youtube.Videos.GetAsync(id);
            var manifest = await youtube.Videos.Streams.GetManifestAsync(id);
            // A limit such as "720p" drops its last character to give 720, and taller streams are
            // excluded; "Max" keeps all streams.
            _videoStream = PickStream(manifest.GetVideoOnlyStreams()
                .Where(x => Settings.MaxQuality == "Max" || x.VideoQuality.MaxHeight <= int.Parse(Settings.MaxQuality[..^1])),
                Settings.PreferredVideo);
            _audioStream = PickStream(manifest.GetAudioOnlyStreams(), Settings.PreferredAudio);
            VideoTitle = video.Title;
            VideoText = _videoStream is { } v ? $"{v.Container} {v.VideoQuality.Label} {v.Size}" : null;
            AudioText = _audioStream is { } a ? $"{Kind(a)} {a.Bitrate.KiloBitsPerSecond:0} kbps" : null;
            // Each stream starts checked when one was found.
            IsVideoChecked = _videoStream != null;
            IsAudioChecked = _audioStream != null;
            HasDownloadInfo = true;
        }
        catch (Exception ex)
        {
            Message = ex.Message;
        }
    }

    /// <summary>
    /// Audio codecs starting with "mp4a" count as "aac". Video streams use their container name, so
    /// the "MP4" and "WebM" preferences match containers.
    /// </summary>
    private static string Kind(IStreamInfo stream) => stream is IAudioStreamInfo audio
        ? audio.AudioCodec.StartsWith("mp4a") ? "aac" : audio.AudioCodec
        : stream.Container.Name;

    // The preferred kind first ("Best" is any), then quality, then bit rate.
    private static T? PickStream<T>(IEnumerable<T> streams, string preferred) where T : IStreamInfo =>
        streams.OrderByDescending(x => preferred == "Best" || Kind(x) == preferred.ToLower())
            .ThenByDescending(x => (x as IVideoStreamInfo)?.VideoQuality)
            .ThenByDescending(x => x.Bitrate)
            .FirstOrDefault();

    public async Task Download()
    {
        // Unchecked streams are left out, so the user can take audio or video alone.
        var video = IsVideoChecked ? _videoStream : null;
        var audio = IsAudioChecked ? _audioStream : null;
        if (video == null && audio == null)
        {
            Message = "Check a stream to download.";
            return;
        }
        // VideoTitle is set by the Query that found the streams. The task is listed before it
        // runs, so it shows as Downloading.
        var task = new DownloadTaskInfo(VideoTitle!);
        Downloads.Add(task);
        HasDownloads = true;
        try
        {
            // A null format makes the download copy the audio unchanged.
            await task.DownloadAsync(youtube, video, audio, Settings.DestinationFolder,
                Settings.EncodeAudio ? Settings.EncodeFormat : null, Settings.EncodeBitrate);
        }
        catch (Exception ex)
        {
            task.Status = "Failed";
            Message = ex.Message;
        }
    }

    /// <summary>
    /// Builds the dialog in code; Settings change only when OK is pressed. The bitrate choices are
    /// ints to match EncodeBitrate.
    /// </summary>
    public async Task EncodeSettings()
    {
        var format = new ComboBox { ItemsSource = new[] { "MP3", "AAC", "Opus" }, SelectedItem = Settings.EncodeFormat };
        var bitrate = new ComboBox { ItemsSource = new[] { 128, 192, 256, 320 }, SelectedItem = Settings.EncodeBitrate };
        var dialog = new FAContentDialog
        {
            Title = "Re-encode (kbps)", PrimaryButtonText = "OK", CloseButtonText = "Cancel",
            Content = new StackPanel { Children = { format, bitrate } }
        };
        if (await dialog.ShowAsync(Owner) == FAContentDialogResult.Primary)
        {
            Settings.EncodeFormat = (string)format.SelectedItem!;
            Settings.EncodeBitrate = (int)bitrate.SelectedItem!;
        }
    }
}
