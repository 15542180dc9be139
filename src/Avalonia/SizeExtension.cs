/*
 * Mirrors a window's Width and Height into attached properties that markup can bind, so the size
 * can be stored and restored.
 */
namespace HanumanInstitute.Avalonia;

public static class SizeExtension
{
    public static readonly AttachedProperty<bool> TrackSizeProperty =
        AvaloniaProperty.RegisterAttached<Window, bool>("TrackSize", typeof(SizeExtension));
    public static readonly AttachedProperty<double> WidthProperty =
        AvaloniaProperty.RegisterAttached<Window, double>("Width", typeof(SizeExtension));
    public static readonly AttachedProperty<double> HeightProperty =
        AvaloniaProperty.RegisterAttached<Window, double>("Height", typeof(SizeExtension));

    /// <summary>
    /// Setting TrackSize, to any value, binds Window.Width and Height two-way ('!!') to the
    /// attached Width and Height, so a change on either side flows to the other.
    /// </summary>
    static SizeExtension() => TrackSizeProperty.Changed.AddClassHandler<Window>((w, _) =>
    {
        w[!!Window.WidthProperty] = w[!!WidthProperty];
        w[!!Window.HeightProperty] = w[!!HeightProperty];
    });

    public static void SetTrackSize(Window w, bool value) => w.SetValue(TrackSizeProperty, value);
    public static void SetWidth(Window w, double value) => w.SetValue(WidthProperty, value);
    public static void SetHeight(Window w, double value) => w.SetValue(HeightProperty, value);
}
