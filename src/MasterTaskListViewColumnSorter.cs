namespace FTM.UI.PlanModule
{
using System;
using System.Collections;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;

/// <summary>
/// This class is an implementation of the 'IComparer' interface.
/// </summary>
public class MasterTaskListViewColumnSorter : IComparer
{
    /// <summary>
    /// Specifies the column to be sorted
    /// </summary>
    private int _columnToSort;

    /// <summary>
    /// Specifies the order in which to sort (i.e. 'Ascending').
    /// </summary>
    private SortOrder _orderOfSort;

    /// <summary>
    /// Case insensitive comparer object
    /// </summary>
    private readonly CaseInsensitiveComparer ObjectCompare;

    /// <summary>
    /// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
    /// </summary>
    public int SortColumn
    {
        get { return (_columnToSort); }
        set { _columnToSort = value; }
    }

    /// <summary>
    /// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
    /// </summary>
    public SortOrder Order
    {
        get { return (_orderOfSort); }
        set { _orderOfSort = value; }
    }

    /// <summary>
    /// Constructs instance of ListViewColumnSorter class
    /// </summary>
    public MasterTaskListViewColumnSorter()
    {
        // Initialize the column to '0'
        _columnToSort = 0;

        // Initialize the sort order to 'none'
        _orderOfSort = SortOrder.None;

        // Initialize the CaseInsensitiveComparer object
        ObjectCompare = new CaseInsensitiveComparer();
    }

    /// <summary>
    /// This method is inherited from the IComparer interface. It compares the two objects passed using a case insensitive comparison.
    /// </summary>
    /// <param name="x">First object to be compared</param>
    /// <param name="y">Second object to be compared</param>
    /// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
    public int Compare(object x, object y)
    {
        // Items whose Tag is not a Tuple<ITask, object> compare as equal, so they keep no defined
        // place relative to task rows.
        int compareResult = 0;
        var tx = (x as ListViewItem).Tag as Tuple<ITask, object>;
        var ty = (y as ListViewItem).Tag as Tuple<ITask, object>;

        if (tx == null || ty == null)
        {
            return 0;
        }

        // Copied so the tie-breakers below can force ascending order without changing the
        // requested sort direction.
        var order = _orderOfSort;
        switch (_columnToSort)
        {
            case 0: // completed
                compareResult = tx.Item1.IsComplete.CompareTo(ty.Item1.IsComplete);
                break;
            case 1: // Text
                compareResult = tx.Item1.Text.CompareTo(ty.Item1.Text);
                break;
            case 2: // For
                // Rows with no owner sort first, then people, then places. Rows with the same kind
                // of owner are ordered by name.
                if (tx.Item2 == null && ty.Item2 == null)
                {
                    compareResult = 0;
                }
                else if (tx.Item2 == null && ty.Item2 != null)
                {
                    compareResult = -1;
                }
                else if (tx.Item2 != null && ty.Item2 == null)
                {
                    compareResult = 1;
                }
                else if (tx.Item2 is IPerson &&
                         ty.Item2 is IPlace)
                {
                    compareResult = -1;
                }
                else if (tx.Item2 is IPlace &&
                         ty.Item2 is IPerson)
                {
                    compareResult = 1;
                }
                else
                {
                    if (tx.Item2 is IPerson &&
                        ty.Item2 is IPerson)
                    {
                        var px = tx.Item2 as IPerson;
                        var py = ty.Item2 as IPerson;
                        compareResult = px.Name.ToString().CompareTo(py.Name.ToString());
                    }

                    if (tx.Item2 is IPlace &&
                        ty.Item2 is IPlace)
                    {
                        var px = tx.Item2 as IPlace;
                        var py = ty.Item2 as IPlace;
                        compareResult = px.Name.ToString().CompareTo(py.Name.ToString());
                    }
                }

                break;
            case 3: // category
                // Category is read from the displayed sub-item text, so the row must already have
                // at least four sub-items.
                var catX = (x as ListViewItem).SubItems[3].Text;
                var catY = (y as ListViewItem).SubItems[3].Text;
                compareResult = catX.CompareTo(catY);
                break;
            case 4: // Due
                // A task without a due date counts as greater than one with a date; two dateless
                // tasks are equal here and fall through to the tie-breakers.
                compareResult = tx.Item1.DueDate.HasValue
                    ? (ty.Item1.DueDate.HasValue ? tx.Item1.DueDate.Value.CompareTo(ty.Item1.DueDate.Value) : -1)
                    : (ty.Item1.DueDate.HasValue ? 1 : 0);
                break;
            case 5: // Created
                compareResult = tx.Item1.CreateDate.CompareTo(ty.Item1.CreateDate);
                break;
        }

        // Calculate correct return value based on object comparison
        if (compareResult == 0 && _columnToSort != 0)
        {
            compareResult = tx.Item1.IsComplete.CompareTo(ty.Item1.IsComplete);
            order = SortOrder.Ascending;
        }

        if (compareResult == 0)
        {
            compareResult = tx.Item1.Priority.CompareTo(ty.Item1.Priority);
            order = SortOrder.Ascending;
        }

        if (compareResult == 0 && _columnToSort != PlanProjectTasksPanel.ColumnDescription)
        {
            compareResult = tx.Item1.Text.CompareTo(ty.Item1.Text);
            order = SortOrder.Ascending;
        }

        // For example, a result of 1 under Descending becomes -1.
        compareResult = order == SortOrder.Descending ? compareResult * -1 : compareResult;
        // The setting is written on every comparison, so one sort writes it many times.
        Properties.Settings.Default.TaskSortColumn = _columnToSort;
        return compareResult;
    }
}
}
