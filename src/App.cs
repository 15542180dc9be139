/*
 * Starts the desktop app: loads settings from a JSON file under the user's application-data
 * folder, applies their theme, and builds the main window around a view model that holds them.
 * Tests call CreateMainView with their own settings file.
 */
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Styling;
using FluentAvalonia.Styling;
using HanumanInstitute.Apps;
using HanumanInstitute.YangDownloader.ViewModels;

namespace HanumanInstitute.YangDownloader;

public class App : Application
{
    public override void Initialize() => Styles.Add(new FluentAvaloniaTheme());

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = CreateMainView(AppSettings.Load(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "YangDownloader", "settings.json")));
        }
    }

    public static MainView CreateMainView(AppSettings settings)
    {
        ApplyTheme(settings.Theme);
        var viewModel = new MainViewModel(settings, new YoutubeClient(), new UpdateService());
        // The view takes the view model, and the view model keeps the view as Owner for its
        // dialogs.
        viewModel.Owner = new MainView(viewModel);
        // Saving on close persists whatever the window and dialogs changed in the shared settings.
        viewModel.Owner.Closed += (_, _) => settings.Save();
        return viewModel.Owner;
    }

    public static void ApplyTheme(string theme) =>
        Current!.RequestedThemeVariant = theme == "Dark" ? ThemeVariant.Dark : ThemeVariant.Light;
}

public static class Program
{
    public static void Main(string[] args) =>
        AppBuilder.Configure<App>().UsePlatformDetect().StartWithClassicDesktopLifetime(args);
}
