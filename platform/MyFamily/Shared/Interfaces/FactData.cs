namespace MyFamily.Shared.Interfaces
{
    /// <summary>The values of a fact not in the tree (a fact of a merge): its type, ID, date, place and text.</summary>
    public class FactData
    {
        public FactData(FactTypeData type)
        {
            Type = type;
        }

        public FactTypeData Type { get; }

        public FactID ID { get; set; }

        public IDate Date { get; set; }

        public IPlace Place { get; set; }

        public Text Text { get; set; }
    }
}
