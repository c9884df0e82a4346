using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared.Data
{
    /// <summary>A sex fact (its text the sex: Male, Female or Unknown).</summary>
    public class SexFact : Fact
    {
        public SexFact(object owner, FactData data)
            : base(owner, data)
        {
        }
    }
}
