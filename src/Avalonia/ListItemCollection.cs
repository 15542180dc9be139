/*
 * Wraps values as displayable list items whose selection writes back through a callback and raises
 * change notification for bindings.
 */
using System.ComponentModel;

namespace HanumanInstitute.Avalonia;

public record ListItem<T>(string Text, T Value)
{
    public override string ToString() => Text;
}

public class ListItemCollection<T>(IEnumerable<T> values, T selected, Action<T> select)
    : List<ListItem<T>>(values.Select(x => new ListItem<T>(x!.ToString()!, x))), INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public ListItem<T>? CurrentItem
    {
        get => field ??= Find(x => Equals(x.Value, selected));
        set
        {
            field = value;
            select(value!.Value);
            PropertyChanged?.Invoke(this, new(nameof(CurrentItem)));
        }
    }

    /// <summary>
    /// The value must be one of the listed values, since the setter reads the found item's Value.
    /// </summary>
    public void SelectValue(T value) => CurrentItem = Find(x => Equals(x.Value, value));
}
