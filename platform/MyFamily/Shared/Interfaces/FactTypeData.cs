namespace MyFamily.Shared.Interfaces
{
    /// <summary>The type of a fact made outside the tree (FactData), copied from a type of the tree.</summary>
    public class FactTypeData : IFactType
    {
        public FactTypeData(IFactType type)
        {
            ID = type.ID;
            Label = type.Label;
            Info = type.Info;
        }

        public int ID { get; }

        public string Label { get; }

        public FactTypeFlags Info { get; }
    }
}
