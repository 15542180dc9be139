/*
 * Edits a copy of the theme, update interval and destination folder so the dialog can be
 * cancelled. Apply validates the folder, then copies these three values back into the shared
 * settings, saves them and applies the theme. Cancel closes without copying.
 */
using CommunityToolkit.Mvvm.Input;

namespace HanumanInstitute.YangDownloader.ViewModels;

public partial class SettingsViewModel(AppSettings settings, Window window) : ObservableObject
{
    public AppSettings Settings { get; } = Copy(settings, new AppSettings());
    /// <summary>
    /// Created once on first read and bound to the copy, not to the shared settings.
    /// </summary>
    public ListItemCollection<string> ThemeList =>
        field ??= new(["Light", "Dark"], Settings.Theme, x => Settings.Theme = x);
    public ListItemCollection<string> CheckForUpdateList =>
        field ??= new(["Never", "Daily", "Weekly", "Monthly"], Settings.CheckForUpdate, x => Settings.CheckForUpdate = x);
    [ObservableProperty] private string? _destinationFolderError;

    [RelayCommand]
    private void ValidateDestinationFolder() =>
        DestinationFolderError = Directory.Exists(Settings.DestinationFolder) ? null : "Folder not found.";

    [RelayCommand]
    private async Task BrowseDestinationFolder()
    {
        // Cancelling the picker yields no folders and leaves the path unchanged; if several come
        // back, the last one wins.
        foreach (var folder in await window.StorageProvider.OpenFolderPickerAsync(new()))
        {
            Settings.DestinationFolder = folder.Path.LocalPath;
        }
        ValidateDestinationFolder();
    }

    [RelayCommand]
    private void RestoreDefault()
    {
        var defaults = new AppSettings();
        // Going through SelectValue updates the lists' selected items along with the copy.
        ThemeList.SelectValue(defaults.Theme);
        CheckForUpdateList.SelectValue(defaults.CheckForUpdate);
        Settings.DestinationFolder = defaults.DestinationFolder;
    }

    [RelayCommand]
    private void Apply()
    {
        ValidateDestinationFolder();
        if (DestinationFolderError == null)
        {
            Copy(Settings, settings).Save();
            App.ApplyTheme(settings.Theme);
        }
    }

    [RelayCommand]
    private void Ok()
    {
        Apply();
        // The window stays open while the folder is invalid.
        if (DestinationFolderError == null)
        {
            window.Close();
        }
    }

    [RelayCommand]
    private void Cancel() => window.Close();

    private static AppSettings Copy(AppSettings from, AppSettings to)
    {
        to.Theme = from.Theme;
        to.CheckForUpdate = from.CheckForUpdate;
        to.DestinationFolder = from.DestinationFolder;
        return to;
    }
}
