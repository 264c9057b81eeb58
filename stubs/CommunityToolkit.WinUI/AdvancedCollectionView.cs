// Replacement for the Windows Community Toolkit 7 (CommunityToolkit.WinUI.UI, not served by any
// registry here): a sorted view over a list that raises vector changes, working on WinUI. Only the
// members the program uses.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using Windows.Foundation.Collections;

namespace CommunityToolkit.WinUI.UI
{
    public enum SortDirection
    {
        Ascending,
    }

    /// <summary>Sorts by the named property of the items, ascending: the one direction the program asks for.</summary>
    public class SortDescription
    {
        public SortDescription(string propertyName, SortDirection direction)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    /// <summary>
    /// A view of the source list sorted by SortDescriptions. It follows the source's collection
    /// changes and reports each change of the view as a vector change (insert, remove, or reset);
    /// a change of an item's sort property shows after RefreshSorting (no caller turns live shaping on).
    /// </summary>
    public class AdvancedCollectionView : IObservableVector<object>, INotifyCollectionChanged
    {
        private readonly IList _source;
        private readonly List<object> _view = new List<object>();

        public AdvancedCollectionView(IList source, bool isLiveShaping = false)
        {
            _source = source;
            SortDescriptions.CollectionChanged += (s, e) => RefreshSorting();
            if (source is INotifyCollectionChanged observable)
                observable.CollectionChanged += OnSourceChanged;
            Rebuild();
        }

        public ObservableCollection<SortDescription> SortDescriptions { get; } = new ObservableCollection<SortDescription>();

        public event VectorChangedEventHandler<object> VectorChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => _view.Count;
        public bool IsReadOnly => true;

        public object this[int index]
        {
            get => _view[index];
            set => throw new NotSupportedException();
        }

        public int IndexOf(object item) => _view.IndexOf(item);
        public bool Contains(object item) => _view.Contains(item);
        public IEnumerator<object> GetEnumerator() => _view.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _view.GetEnumerator();
        public void CopyTo(object[] array, int arrayIndex) => _view.CopyTo(array, arrayIndex);

        public void Add(object item) => _source.Add(item);
        public void Insert(int index, object item) => throw new NotSupportedException();
        public bool Remove(object item)
        {
            bool had = _source.Contains(item);
            _source.Remove(item);
            return had;
        }
        public void RemoveAt(int index) => Remove(_view[index]);
        public void Clear() => _source.Clear();

        /// <summary>Sorts the view again, e.g. after a sort property changed.</summary>
        public void RefreshSorting() => Rebuild();

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Rebuild();
                return;
            }
            foreach (object item in e.OldItems ?? Array.Empty<object>())
            {
                int index = _view.IndexOf(item);
                if (index >= 0)
                {
                    _view.RemoveAt(index);
                    Raise(CollectionChange.ItemRemoved, index, NotifyCollectionChangedAction.Remove, item);
                }
            }
            foreach (object item in e.NewItems ?? Array.Empty<object>())
                InsertSorted(item);
        }

        private void InsertSorted(object item)
        {
            int index = 0;
            while (index < _view.Count && Compare(_view[index], item) <= 0)
                index++;
            _view.Insert(index, item);
            Raise(CollectionChange.ItemInserted, index, NotifyCollectionChangedAction.Add, item);
        }

        private void Rebuild()
        {
            _view.Clear();
            // A stable sort keeps the source order among equal items.
            _view.AddRange(_source.Cast<object>().Select((item, i) => (item, i))
                .OrderBy(p => p, Comparer<(object item, int i)>.Create((a, b) => Compare(a.item, b.item) is int c && c != 0 ? c : a.i.CompareTo(b.i)))
                .Select(p => p.item));
            VectorChanged?.Invoke(this, new VectorChangedEventArgs(CollectionChange.Reset, 0));
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private int Compare(object x, object y)
        {
            foreach (SortDescription description in SortDescriptions)
            {
                int result = Comparer.Default.Compare(Value(x, description.PropertyName), Value(y, description.PropertyName));
                if (result != 0)
                    return result;
            }
            return 0;
        }

        private static object Value(object item, string propertyName)
        {
            return item?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item);
        }

        private void Raise(CollectionChange change, int index, NotifyCollectionChangedAction action, object item)
        {
            VectorChanged?.Invoke(this, new VectorChangedEventArgs(change, (uint)index));
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, item, index));
        }

        private sealed class VectorChangedEventArgs : IVectorChangedEventArgs
        {
            public VectorChangedEventArgs(CollectionChange change, uint index)
            {
                CollectionChange = change;
                Index = index;
            }

            public CollectionChange CollectionChange { get; }
            public uint Index { get; }
        }
    }
}
