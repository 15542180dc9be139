
/*
 * Window base that exposes its DataContext as a typed view model and offers an overridable setup
 * hook.
 */
namespace HanumanInstitute.Avalonia.Controls;

public abstract class CommonWindow<TViewModel> : Window
{
    protected CommonWindow() => Initialize();

    protected virtual void Initialize() { }

    public TViewModel ViewModel => (TViewModel)DataContext!;
}
