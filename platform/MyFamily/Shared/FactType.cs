using System.Text.RegularExpressions;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared
{
    /// <summary>A fact type of the tree; its label is its name in words ("MilitaryService" gives "Military Service").</summary>
    public class FactType : IFactType
    {
        public FactType(FactTypeID id, bool shared)
        {
            ID = (int)id;
            Label = Regex.Replace(id.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            Info = shared ? FactTypeFlags.SharedFact : FactTypeFlags.None;
        }

        public int ID { get; }

        public string Label { get; }

        public FactTypeFlags Info { get; }
    }
}
