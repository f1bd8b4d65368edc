/*
 * An observable collection that sorts its items in place with a top-down merge sort. The
 * comparison and direction from the last two-argument Sort are kept, so the parameterless Sort can
 * apply them again. Sorted items are written back through the indexer, so each replaced slot
 * raises the collection's change notification. InnerDataChanged is a separate event that callers
 * raise through OnInnerDataChanged to signal changes inside items.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace SharpF2.Components
{
public class SortableObservableCollection<T> : ObservableCollection<T>, INotifyInnerDataChanged
{
  public event EventHandler InnerDataChanged;

  public void OnInnerDataChanged()
  {
    if (this.InnerDataChanged != null)
      this.InnerDataChanged(this, System.EventArgs.Empty);
  }

  private Comparison<T> _compare;

  /// <summary>
  /// Does nothing until Sort(compare, direction) has stored a comparison.
  /// </summary>
  public void Sort()
  {
    if (_compare != null)
      this.MergeSort(0, this.Count - 1);
  }

  private ListSortDirection _direction;

  public void Sort(Comparison<T> compare, ListSortDirection direction)
  {
    this._compare = compare;
    this._direction = direction;
    this.MergeSort(0, this.Count - 1);
  }

  private int Compare(T x, T y)
  {
    if (this._direction.Equals(ListSortDirection.Ascending))
      return this._compare(x, y);
    // Descending order negates the comparison result, so a comparison that returns 3 is treated as
    // -3.
    return -this._compare(x, y);
  }

  private void Merge(int left, int mid, int right)
  {
    // Merge code based on http://www.algolist.net/Algorithms/Merge_sort/C_sharp

    SortableObservableCollection<T> list = this;
    // temp spans the whole list and is indexed by absolute positions, so only slots left..right
    // are ever filled or read.
    T[] temp = new T[list.Count];
    int i, eol = (mid - 1), pos = left, num = (right - left) + 1;

    while ((left <= eol) && (mid <= right))
    {
      int ret = this.Compare(list[left], list[mid]);
      // On ties (ret == 0) the left element is taken first, which keeps equal items in their
      // original relative order.
      if (ret <= 0)
      {
        temp[pos] = list[left];
        pos = pos + 1;
        left = left + 1;
      }
      else
      {
        temp[pos] = list[mid];
        pos = pos + 1;
        mid = mid + 1;
      }
    }

    while (left <= eol)
    {
      temp[pos] = list[left];
      left = left + 1;
      pos = pos + 1;
    }

    while (mid <= right)
    {
      temp[pos] = list[mid];
      mid = mid + 1;
      pos = pos + 1;
    }

    // Copies the merged range back from right down to left. num is the range length, so left=2 and
    // right=5 give four copies.
    for (i = 0; i < num; i++)
    {
      list[right] = temp[right];
      right = right - 1;
    }
  }

  private void MergeSort(int left, int right)
  {
    // Sort code based on http://www.algolist.net/Algorithms/Merge_sort/C_sharp

    if (right > left)
    {
      int mid = (right + left) / 2;
      this.MergeSort(left, mid);
      this.MergeSort((mid + 1), right);
      // Merge takes the start of the right half, mid+1, and treats the slot before it (mid) as the
      // end of the left half.
      this.Merge(left, (mid + 1), right);
    }
  }
}
}
