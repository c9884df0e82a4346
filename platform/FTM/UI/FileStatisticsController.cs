using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using MyFamily.Shared.Interfaces;

namespace FTM.UI
{
    /// <summary>The LaunchFileStatisticsDialog command: the counts of the open tree's records and its file's size and dates.</summary>
    public class FileStatisticsController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [CommandHandler("LaunchFileStatisticsDialog")]
        public void OnLaunchFileStatisticsDialog(object sender, EventArgs e)
        {
            if (WorkItem.Services.Get<IDataService>() is DataManager data)
            {
                using (var form = CreateDialog(data))
                {
                    form.ShowDialog(FTMApplicationContext.Instance.MainForm);
                }
            }
        }

        /// <summary>The dialog that lists the statistics of the tree.</summary>
        private static Form CreateDialog(DataManager data)
        {
            var file = new FileInfo(data.FileName);
            var list = new ListView { View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
            list.Columns.Add(string.Empty, 200);
            list.Columns.Add(string.Empty, 160);
            foreach (var (name, value) in new[]
            {
                ("People", data.People.Count.ToString("N0")), ("Marriages", data.MarriageCount.ToString("N0")), ("Relationships", data.Relationships.Count.ToString("N0")),
                ("Facts", data.Facts.Count.ToString("N0")), ("Places", data.Places.Count.ToString("N0")), ("Sources", data.MasterSources.Count.ToString("N0")),
                ("Citations", data.Citations.Count.ToString("N0")), ("Repositories", data.Repositories.Count.ToString("N0")), ("Media", data.Media.Count.ToString("N0")),
                ("Notes", data.Notes.Count.ToString("N0")), ("Tasks", data.Tasks.Count.ToString("N0")),
                ("File size", (file.Length / 1024).ToString("N0") + " KB"), ("Created", file.CreationTime.ToString("g")), ("Last saved", file.LastWriteTime.ToString("g"))
            })
            {
                list.Items.Add(new ListViewItem(new[] { name, value }));
            }

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var form = new Form
            {
                Text = GlobalStrings.FileStatistics + " - " + Path.GetFileNameWithoutExtension(data.FileName), ClientSize = new Size(380, 340),
                FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = FormStartPosition.CenterParent, AcceptButton = ok
            };
            form.Controls.Add(list);
            form.Controls.Add(ok);
            return form;
        }
    }
}
