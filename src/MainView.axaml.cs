/*
 * Avalonia window that loads its markup and exposes its data context as a MainViewModel.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using HanumanInstitute.YangDownloader.ViewModels;

namespace HanumanInstitute.YangDownloader.Views;

public class MainView : Window
{
    public MainView()
    {
        InitializeComponent();
    }

    // The buttons bind ViewModel once, as the markup loads.
    public MainView(MainViewModel viewModel)
    {
        // Assigned before loading, so bindings find the view model from the start.
        DataContext = viewModel;
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Yields null under the parameterless constructor unless DataContext is assigned later; any
    /// other type throws InvalidCastException.
    /// </summary>
    public MainViewModel ViewModel => (MainViewModel)DataContext!;
}
