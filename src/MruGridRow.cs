using System;
using System.IO;
using System.Windows.Forms;

namespace FTM.UI.PlanModule
{
    /// <summary>A row of the recent trees grid: the tree's name (its path as tooltip) and when it was last opened.</summary>
    public class MruGridRow : DataGridViewRow
    {
        /// <summary>For the grid, which clones rows through this constructor.</summary>
        public MruGridRow()
        {
        }

        public MruGridRow(DataGridView grid, string file, DateTime lastOpened)
        {
            File = file;
            CreateCells(grid, Path.GetFileNameWithoutExtension(file), lastOpened.ToString("g"));
            Cells[0].ToolTipText = file;
        }

        /// <summary>The tree file's full path.</summary>
        public string File { get; private set; }

        public override object Clone()
        {
            var row = (MruGridRow)base.Clone();
            row.File = File;
            return row;
        }
    }
}
