namespace FTM.UI.Common.Properties
{
    /// <summary>The texts of the program's common controls.</summary>
    public static class Resources
    {
        public static string UploadingToAncestry => "Uploading your tree";
    }
}
