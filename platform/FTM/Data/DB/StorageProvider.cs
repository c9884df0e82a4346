using FTM.Shared;

namespace FTM.Data.DB
{
    public static class StorageProvider
    {
        /// <summary>A tree's media folder: "&lt;tree name&gt; Media" beside the tree file.</summary>
        public static string GetMediaDirectory(string treeFileName)
        {
            return FileUtils.GetMediaDirectory(treeFileName);
        }
    }
}
