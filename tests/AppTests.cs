/*
 * Drives the real app headlessly through its view models, checking focus, the update check, window
 * size, the settings dialog, stream picking and downloads. Each test instance has its own
 * temporary folder for the settings file and downloads. The download test runs ffmpeg and ffprobe
 * as processes, so both must be on the path.
 */
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using FluentAvalonia.UI.Controls;
using HanumanInstitute.YangDownloader;
using HanumanInstitute.YangDownloader.Models;
using HanumanInstitute.YangDownloader.Views;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(AppTests))]

public class AppTests
{
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Used by the AvaloniaTestApplication attribute to build the headless app.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new());

    private MainView Start()
    {
        var view = App.CreateMainView(AppSettings.Load(_dir + "/settings.json"));
        view.Show();
        // Runs queued UI work so load-time handlers have finished before the test checks anything.
        Dispatcher.UIThread.RunJobs();
        view.Activate();
        return view;
    }

    [AvaloniaFact]
    public async Task Start_FocusesUrl_ChecksForUpdateOnce_ShowsAbout_OpensAtLastSize()
    {
        var view = Start();
        Assert.IsType<TextBox>(view.FocusManager!.GetFocusedElement());
        _ = view.ViewModel.ShowAbout();
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("Yang YouTube Downloader 1.0.0.0", view.GetVisualDescendants().OfType<FAContentDialog>().Single().Content);
        // The saved stamp shows Start already ran the check. Clearing it and calling InitWindow
        // again shows that a second call skips the check.
        Assert.NotNull(AppSettings.Load(_dir + "/settings.json").LastUpdateCheck);
        view.ViewModel.Settings.LastUpdateCheck = null;
        await view.ViewModel.InitWindow();
        Assert.Null(view.ViewModel.Settings.LastUpdateCheck);
        view.Width = 800;
        // Closing saves the settings, so the next Start opens at the new width.
        view.Close();
        Assert.Equal(800, Start().Width);
    }

    [AvaloniaFact]
    public void Settings_ApplyNeedsFolder_CancelChangesNothing_OkApplies()
    {
        var view = Start();
        _ = view.ViewModel.ShowSettings();
        var settings = ((SettingsView)view.OwnedWindows[0]).ViewModel;
        settings.ThemeList.SelectValue("Dark");
        settings.Settings.DestinationFolder = _dir + "/missing";
        // The missing folder fails validation, so Apply copies nothing and Cancel leaves the theme
        // Light.
        settings.ApplyCommand.Execute(null);
        settings.CancelCommand.Execute(null);
        Assert.Equal("Light", view.ViewModel.Settings.Theme);
        _ = view.ViewModel.ShowSettings();
        settings = ((SettingsView)view.OwnedWindows[0]).ViewModel;
        settings.ThemeList.SelectValue("Dark");
        settings.Settings.DestinationFolder = _dir;
        settings.OkCommand.Execute(null);
        Assert.Empty(view.OwnedWindows);
        Assert.Equal("Dark", AppSettings.Load(_dir + "/settings.json").Theme);
        Assert.Equal(ThemeVariant.Dark, Application.Current!.ActualThemeVariant);
    }

    [Fact]
    public void UpdateCheckIsDueAfterItsInterval() => Assert.Equal([true, false], new[] { "Daily", "Weekly" }
        .Select(x => new AppSettings { CheckForUpdate = x, LastUpdateCheck = DateTime.Now.AddDays(-3) }.IsUpdateCheckDue(DateTime.Now)));

    /// <summary>
    /// The expected pattern matches video text, audio text and message joined by semicolons. The
    /// third case expects opus although AAC is preferred, since the preference only sorts matching
    /// streams first.
    /// </summary>
    [AvaloniaTheory]
    [InlineData("youtu.be/sampleVideo", "WebM", "Opus", "Max", "^webm 240p .*;opus .*;$")]
    [InlineData("sampleVideo", "MP4", "Best", "240p", "^mp4 240p .*;aac .*;$")]
    [InlineData("sampleAudio", "MP4", "AAC", "Max", "^;opus .*;$")]
    [InlineData("", "Best", "Best", "Max", "^;;Invalid YouTube video ID or URL")]
    [InlineData("nosuchvideo", "Best", "Best", "Max", "^;;.* not available.$")]
    public async Task Query_ShowsStreamsPickedByPreferencesOrError(string url, string video, string audio,
        string maxQuality, string shown)
    {
        // Each case queries sampleVideo first, so the assertion also shows that the second query
        // replaces or clears those results.
        var vm = Start().ViewModel;
        vm.PreferredVideo.SelectValue(video);
        vm.PreferredAudio.SelectValue(audio);
        vm.MaxQuality.SelectValue(maxQuality);
        vm.DownloadUrl = "sampleVideo";
        await vm.Query();
        vm.DownloadUrl = url;
        await vm.Query();
        Assert.Matches(shown, $"{vm.VideoText};{vm.AudioText};{vm.Message}");
    }

    [AvaloniaFact]
    public async Task Download_MergesStreams_ReencodesAudioAlone_NeedsACheckedStream()
    {
        var vm = Start().ViewModel;
        vm.Settings.DestinationFolder = _dir;
        vm.DownloadUrl = "sampleVideo";
        await vm.Query();
        // Downloads merged video and audio. Then, with video unchecked and encoding on, it
        // downloads the audio alone as MP3. The last call has nothing checked and only sets
        // Message, so two tasks exist.
        await vm.Download();
        vm.IsVideoChecked = false;
        vm.Settings.EncodeAudio = true;
        await vm.Download();
        vm.IsAudioChecked = false;
        await vm.Download();
        Assert.NotNull(vm.Message);
        Assert.Equal(["Done", "Done"], vm.Downloads.Select(x => x.Status));
        // Invalid file-name characters in the title become "_" in the merged file's name.
        using var ffprobe = Process.Start(new ProcessStartInfo("ffprobe", ["-v", "error", "-show_entries", "stream=codec_name",
            "-of", "csv=p=0", _dir + "/Sample Video 1_2.mp4"]) { RedirectStandardOutput = true })!;
        Assert.Equal("h264\naac\n", ffprobe.StandardOutput.ReadToEnd());
        Assert.True(File.Exists(_dir + "/Sample Video 1_2.mp3"));
    }
}
