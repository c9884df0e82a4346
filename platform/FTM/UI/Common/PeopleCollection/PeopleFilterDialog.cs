using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.UI.Common.PeopleCollection.Views;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection
{
    /// <summary>
    /// Chooses people: everyone on the left, the people chosen on the right, moved across with the
    /// buttons or a double click. FilterList holds the IDs chosen (null: none yet).
    /// </summary>
    public class PeopleFilterDialog : Form
    {
        private readonly ListBox _all = NewList(12);
        private readonly ListBox _chosen = NewList(392);
        private readonly Label _allLabel = new Label { Text = "&Individuals in the tree:", Location = new Point(12, 12), AutoSize = true };
        private readonly Label _chosenLabel = new Label { Text = "Individuals &chosen:", Location = new Point(392, 12), AutoSize = true };
        private readonly Button _ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(508, 424), Size = new Size(75, 23) };
        private readonly Button _cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(589, 424), Size = new Size(75, 23) };
        private Task<List<IPerson>> _people;
        private Task<List<IPerson>> _filtered;

        public PeopleFilterDialog()
        {
            Text = "Filter Individuals";
            ClientSize = new Size(676, 459);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            AcceptButton = _ok;
            CancelButton = _cancel;
            Controls.AddRange(new Control[] { _allLabel, _chosenLabel, _all, _chosen, _ok, _cancel });
            var moves = new (string Text, Action Move)[]
            {
                ("&Add >", () => Move(_all, _chosen, false)), ("Add a&ll >>", () => Move(_all, _chosen, true)),
                ("< &Remove", () => Move(_chosen, _all, false)), ("<< R&emove all", () => Move(_chosen, _all, true))
            };
            for (var i = 0; i < moves.Length; i++)
            {
                var move = moves[i].Move;
                var button = new Button { Text = moves[i].Text, Location = new Point(290, 120 + i * 36), Size = new Size(96, 26) };
                button.Click += (sender, e) => move();
                Controls.Add(button);
            }

            _all.DoubleClick += (sender, e) => Move(_all, _chosen, false);
            _chosen.DoubleClick += (sender, e) => Move(_chosen, _all, false);
        }

        /// <summary>The tree; its people are listed when no person list task is given.</summary>
        public IDataService DataManager { get; set; }

        /// <summary>The IDs of the people chosen, in the order of the list; null when none were given yet.</summary>
        public List<int> FilterList { get; set; }

        /// <summary>Everyone in the tree, in the order listed.</summary>
        public List<IPerson> PersonList => _people?.Result ?? (_people = Task.FromResult(DataManager.People.GetAll().ToList())).Result;

        /// <summary>The list being made; its title shows in the caption.</summary>
        public PeopleCollectionListView.ChangedFilterItem ViewModel { get; set; }

        /// <summary>The lists of everyone and of the people that can be chosen, made while the dialog is opened.</summary>
        public void SetPersonListTask(Task<List<IPerson>> people, Task<List<IPerson>> filtered)
        {
            _people = people;
            _filtered = filtered;
        }

        /// <summary>The OK button saves the list.</summary>
        public void SetForceUseOfSaveButtonText()
        {
            _ok.Text = "&Save";
        }

        /// <summary>Each time the dialog is shown, the lists start again from FilterList.</summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {
                return;
            }

            Text = string.IsNullOrEmpty(ViewModel?.FilterTitle) ? "Filter Individuals" : "Filter Individuals - " + ViewModel.FilterTitle;
            var chosen = new HashSet<int>(FilterList ?? new List<int>());
            var candidates = _filtered?.Result ?? PersonList;
            _all.Items.Clear();
            _chosen.Items.Clear();
            _all.Items.AddRange(PersonList.Where(person => !chosen.Contains((int)person.ID)).Cast<object>().ToArray());
            _chosen.Items.AddRange(candidates.Where(person => chosen.Contains((int)person.ID)).Cast<object>().ToArray());
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (DialogResult == DialogResult.OK)
            {
                FilterList = _chosen.Items.Cast<IPerson>().Select(person => (int)person.ID).ToList();
            }
        }

        private static ListBox NewList(int left)
        {
            var list = new ListBox { Location = new Point(left, 32), Size = new Size(272, 380), SelectionMode = SelectionMode.MultiExtended, IntegralHeight = false, FormattingEnabled = true };
            list.Format += (sender, e) =>
            {
                var person = (IPerson)e.ListItem;
                var lifeSpan = person.ToString("ls");
                e.Value = string.IsNullOrEmpty(lifeSpan) ? person.ToString() : person + " (" + lifeSpan + ")";
            };
            return list;
        }

        private static void Move(ListBox from, ListBox to, bool all)
        {
            var people = (all ? from.Items.Cast<object>() : from.SelectedItems.Cast<object>()).ToList();
            from.BeginUpdate();
            to.BeginUpdate();
            people.ForEach(person => from.Items.Remove(person));
            to.Items.AddRange(people.ToArray());
            from.EndUpdate();
            to.EndUpdate();
        }
    }
}
