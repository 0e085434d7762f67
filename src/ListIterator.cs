using System.Collections.Generic;

/// <summary>
/// Hands out the list's items in turn, starting again after the last.
/// </summary>
public class ListIterator<T>
{
    private readonly List<T> _list;
    private int _index;

    public ListIterator(List<T> list)
    {
        _list = list;
    }

    public T next
    {
        get
        {
            T item = _list[_index];
            _index = (_index + 1) % _list.Count;
            return item;
        }
    }
}
