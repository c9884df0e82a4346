using System.Windows.Forms;
using MyFamily.Shared.Interfaces;

namespace FTM.Research.Views
{
    public delegate void MergeOptionChangedHandler(MergeDisplayItem mergeFact);

    /// <summary>A fact of a merge: the tree's fact and the one merged in (date, place, description), one to keep.</summary>
    public class FileMergeFactCtrl : UserControl
    {
        private readonly MergeFact _mergeFact;
        private readonly MergeTextControl _choice;

        public FileMergeFactCtrl(IFact existingFact, MergeFact mergeFact, PersonID personId, bool allowAppend)
        {
            _mergeFact = mergeFact;
            _choice = new MergeTextControl(Describe(existingFact), Describe(mergeFact.fact), mergeFact.flag) { Dock = DockStyle.Fill, AllowAppend = allowAppend, Title = existingFact.FactType.ToString() };
            _choice.MergeTextModified += (sender, e) => mergeOptionChangedEvent?.Invoke(new MergeDisplayItem { ResultFact = new MergeFact { fact = _mergeFact.fact, flag = _choice.ResultFlag } });
            Height = _choice.Height;
            Controls.Add(_choice);
        }

        public event MergeOptionChangedHandler mergeOptionChangedEvent;

        /// <summary>Whether the merged-in fact may be kept as an alternate fact besides the tree's.</summary>
        public bool AllowAlternateCreation { get; set; }

        /// <summary>True when the merge is of a sync's conflict.</summary>
        public bool SyncConflict { get; set; }

        private static string Describe(IFact fact)
        {
            return fact == null ? null : string.Join(", ", new[] { fact.Date, fact.Text }).Trim(',', ' ');
        }
    }
}
