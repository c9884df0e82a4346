namespace FTM.Data.NextDB
{
    public static class NextDbUtil
    {
        /// <summary>The numbers of the tables, as links (LinkTableID) and tags (Tag.TableID) name them.</summary>
        public enum TableID
        {
            PERSON = 1,
            FACT = 2,
            RELATIONSHIP = 3,
            PLACE = 5,
            SOURCE = 6,
            CITATION = 7,
            REPOSITORY = 8,
            TASK = 9,
            MEDIAOBJECT = 10,
            NOTE = 11
        }
    }
}
