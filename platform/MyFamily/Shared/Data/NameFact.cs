using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared.Data
{
    /// <summary>A name fact (its text "Given /Surname/ Suffix").</summary>
    public class NameFact : Fact
    {
        public NameFact(object owner, FactData data)
            : base(owner, data)
        {
        }
    }
}
