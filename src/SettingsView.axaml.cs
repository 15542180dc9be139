/*
 * Defines the settings window, with its view model type fixed by the CommonWindow base and its
 * layout taken from the matching XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using FluentAvalonia.UI.Controls;
using HanumanInstitute.Avalonia;
using HanumanInstitute.Avalonia.Controls;
using HanumanInstitute.YangDownloader.ViewModels;

namespace HanumanInstitute.YangDownloader.Views
{
    /// <summary>
    /// Settings modal window.
    /// </summary>
    public class SettingsView : CommonWindow<SettingsViewModel>
    {
        /// <summary>
        /// Builds this window's controls by loading its XAML markup through Avalonia's loader
        /// rather than creating them in code.
        /// </summary>
        protected override void Initialize() => AvaloniaXamlLoader.Load(this);
        public SettingsView()
        {
        }
    }
}
