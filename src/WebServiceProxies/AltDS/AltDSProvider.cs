using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using FTM.UI.PlanModule.SearchManager.Interfaces;

namespace WebServiceProxies.AltDS
{
    /// <summary>
    /// Keeps the summary read from a tree file beside that file's path, valid while the file keeps
    /// the size and modification time it had when the summary was saved.
    /// </summary>
    public static class AltDSProvider
    {
        private static readonly ConcurrentDictionary<string, Tuple<DateTime, long, ILocalTreeInfoModel>> Summaries =
            new ConcurrentDictionary<string, Tuple<DateTime, long, ILocalTreeInfoModel>>();

        /// <summary>
        /// The saved summary of the file, or null when none was saved or the file changed since.
        /// </summary>
        public static Task<ILocalTreeInfoModel> LoadLocalTreeInfoModel(string path)
        {
            ILocalTreeInfoModel model = null;
            var file = new FileInfo(path);
            if (file.Exists && Summaries.TryGetValue(path, out var saved)
                && saved.Item1 == file.LastWriteTimeUtc && saved.Item2 == file.Length)
            {
                model = saved.Item3;
            }

            return Task.FromResult(model);
        }

        /// <summary>
        /// Saves the summary of the file as it is now; a null summary forgets the file.
        /// </summary>
        public static void SaveLocalTreeInfoModel(string path, ILocalTreeInfoModel model)
        {
            var file = new FileInfo(path);
            if (model == null || !file.Exists)
            {
                Summaries.TryRemove(path, out _);
                return;
            }

            Summaries[path] = Tuple.Create(file.LastWriteTimeUtc, file.Length, model);
        }
    }
}
