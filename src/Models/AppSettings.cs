/*
 * Holds user preferences as observable properties and decides when the next update check is due.
 * Load reads them as JSON from a path that is fixed at load time, and returns defaults when no
 * file exists; Save creates the folder as needed.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace HanumanInstitute.YangDownloader.Models;

public partial class AppSettings : ObservableObject
{
    [JsonIgnore] public string FilePath { get; set; } = "";
    [ObservableProperty] private double _width = 700;
    [ObservableProperty] private double _height = 450;
    [ObservableProperty] private bool _encodeAudio;
    [ObservableProperty] private string _destinationFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
    [ObservableProperty] private string _theme = "Light";
    [ObservableProperty] private string _checkForUpdate = "Weekly";
    [ObservableProperty] private DateTime? _lastUpdateCheck;
    [ObservableProperty] private string _preferredVideo = "Best";
    [ObservableProperty] private string _preferredAudio = "Best";
    [ObservableProperty] private string _maxQuality = "Max";
    [ObservableProperty] private string _encodeFormat = "MP3";
    [ObservableProperty] private int _encodeBitrate = 192;
    [JsonIgnore] public bool IsLicenseValid { get; }

    public static AppSettings Load(string path)
    {
        var settings = File.Exists(path) ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(path))! : new();
        // FilePath is excluded from JSON, so it is set after loading.
        settings.FilePath = path;
        return settings;
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
    }

    /// <summary>
    /// A null LastUpdateCheck never compares greater, so the check is due. Example: a check three
    /// days ago is due for Daily (cutoff now minus 1 day) but not for Weekly (now minus 7 days);
    /// unrecognised values use one month.
    /// </summary>
    public bool IsUpdateCheckDue(DateTime now) => CheckForUpdate != "Never" &&
        !(LastUpdateCheck > CheckForUpdate switch
        {
            "Daily" => now.AddDays(-1),
            "Weekly" => now.AddDays(-7),
            _ => now.AddMonths(-1)
        });
}
