namespace FTM.Sync.Data
{
    public static class SexHelper
    {
        /// <summary>The sex of a sync value ("M", "Male", "F", "Female"; anything else is unknown).</summary>
        public static Sex Parse(string value)
        {
            switch ((value ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "M":
                case "MALE":
                    return Sex.Male;
                case "F":
                case "FEMALE":
                    return Sex.Female;
                default:
                    return Sex.Unknown;
            }
        }
    }
}
