/*
 * Lets markup mark a control to receive keyboard focus once it is loaded. Each change of the
 * attached value adds one Loaded handler that calls Focus.
 */
namespace HanumanInstitute.Avalonia;

public static class FocusExtensions
{
    public static readonly AttachedProperty<bool> FocusOnLoadedProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("FocusOnLoaded", typeof(FocusExtensions));

    static FocusExtensions() =>
        FocusOnLoadedProperty.Changed.AddClassHandler<Control>((c, _) => c.Loaded += (_, _) => c.Focus());

    public static void SetFocusOnLoaded(Control c, bool value) => c.SetValue(FocusOnLoadedProperty, value);
}
