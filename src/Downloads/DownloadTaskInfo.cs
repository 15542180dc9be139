/*
 * Downloads the chosen video-only and audio-only streams of one video to temporary files, then has
 * ffmpeg merge them into one file named from the title, optionally re-encoding the audio. Status
 * is observable and becomes "Done" on success; a failure throws to the caller.
 */
using System.Diagnostics;

namespace HanumanInstitute.Downloads;

public partial class DownloadTaskInfo(string title) : ObservableObject
{
    public string Title { get; } = title;
    [ObservableProperty] private string _status = "Downloading";

    public async Task DownloadAsync(YoutubeClient youtube, IVideoStreamInfo? video, IAudioStreamInfo? audio,
        string folder, string? encodeFormat, int bitrate)
    {
        var (codec, ext) = encodeFormat switch
        {
            "MP3" => ("libmp3lame", "mp3"),
            "AAC" => ("aac", "m4a"),
            "Opus" => ("libopus", "opus"),
            _ => ("copy", audio?.Container.Name)
        };
        // Example: mp4 video with webm audio copied gives "mkv"; mp4 video with mp4 audio gives
        // "mp4"; MP3 audio alone gives "mp3".
        ext = video == null ? ext : audio == null || ext == video.Container.Name ? video.Container.Name : "mkv";
        var files = new List<string>();
        try
        {
            foreach (var stream in new IStreamInfo?[] { video, audio }.OfType<IStreamInfo>())
            {
                // Each file is listed before its download starts, so the finally block also
                // deletes partial files.
                files.Add(Path.GetTempFileName());
                await youtube.Videos.Streams.DownloadAsync(stream, files[^1]);
            }
            Directory.CreateDirectory(folder);
            using var ffmpeg = Process.Start("ffmpeg", [
                "-y", "-v", "error", ..files.SelectMany(x => new[] { "-i", x }), "-c", "copy", "-c:a", codec, "-b:a",
                $"{bitrate}k", Path.Combine(folder, string.Join("_", Title.Split(Path.GetInvalidFileNameChars())) + "." + ext)
            ])!;
            await ffmpeg.WaitForExitAsync();
            Status = ffmpeg.ExitCode == 0 ? "Done" : throw new IOException("ffmpeg failed.");
        }
        finally
        {
            files.ForEach(File.Delete);
        }
    }
}
