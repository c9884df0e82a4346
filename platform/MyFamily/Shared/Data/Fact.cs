using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared.Data
{
    /// <summary>A fact made from its values (FactData), of the owner given (none for a fact of a merge).</summary>
    public class Fact : IFact
    {
        public Fact(object owner, FactData data)
        {
            Owner = owner;
            Data = data;
        }

        public object Owner { get; }

        public FactData Data { get; }

        public FactID ID => Data.ID;

        public FactTypeID FactType => (FactTypeID)Data.Type.ID;

        public IFactType Type => Data.Type;

        public string Text => Data.Text?.Value;

        public string Date => Data.Date?.ToString();

        public override string ToString() => string.Join(", ", new[] { Date, Data.Place?.Name, Text }).Trim(',', ' ');
    }
}
