// Replaces: the online tree service's storage (a server). Trees are kept as JSON files, one a tree,
// in a folder on this machine that the FTM_ONLINE_STORE environment variable names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Sync.ATM3.JSON;

namespace WebServiceProxies
{
    /// <summary>The online trees, kept in a folder; the service "answers" while the folder can be used and holds no "offline" file.</summary>
    public static class OnlineTreeStore
    {
        private static readonly object Lock = new object();

        /// <summary>The store's folder: FTM_ONLINE_STORE, or OnlineTrees under the user's local application data.</summary>
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("FTM_ONLINE_STORE");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FTM", "OnlineTrees")
                    : folder;
            }
        }

        /// <summary>Whether the service answers.</summary>
        public static bool IsAvailable
        {
            get
            {
                try
                {
                    return Directory.CreateDirectory(Folder).Exists && !File.Exists(Path.Combine(Folder, "offline"));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>The trees the user owns or is invited to.</summary>
        public static List<OnlineTree> ListTrees(string userName)
        {
            lock (Lock)
            {
                CheckAvailable();
                return Directory.GetFiles(Folder, "tree-*.json").Select(Read)
                    .Where(t => t != null && (string.Equals(t.Owner, userName, StringComparison.OrdinalIgnoreCase)
                        || t.Invitees.Any(i => string.Equals(i.UserName, userName, StringComparison.OrdinalIgnoreCase))))
                    .OrderBy(t => t.TreeId).ToList();
            }
        }

        /// <summary>The tree of that ID, or null when there is none.</summary>
        public static OnlineTree GetTree(long treeId)
        {
            lock (Lock)
            {
                CheckAvailable();
                string path = TreePath(treeId);
                return File.Exists(path) ? Read(path) : null;
            }
        }

        /// <summary>Stores a new tree under a new ID and returns the ID.</summary>
        public static long CreateTree(OnlineTree tree)
        {
            lock (Lock)
            {
                CheckAvailable();
                long id = 1;
                foreach (string file in Directory.GetFiles(Folder, "tree-*.json"))
                {
                    long existing;
                    if (long.TryParse(Path.GetFileNameWithoutExtension(file).Substring(5), out existing) && existing >= id)
                        id = existing + 1;
                }
                tree.TreeId = id;
                if (tree.DateCreated == default(DateTime))
                    tree.DateCreated = DateTime.UtcNow;
                tree.DateModified = tree.DateCreated;
                Write(tree);
                return id;
            }
        }

        /// <summary>Replaces a stored tree and stamps its modification date.</summary>
        public static void UpdateTree(OnlineTree tree)
        {
            lock (Lock)
            {
                CheckAvailable();
                if (!File.Exists(TreePath(tree.TreeId)))
                    throw new API3.Exception.API3ResponseException("Tree " + tree.TreeId + " not found.");
                tree.DateModified = DateTime.UtcNow;
                Write(tree);
            }
        }

        /// <summary>Reads a tree, changes it and stores it (stamped as modified) in one step; null when there is no such tree.</summary>
        public static T ChangeTree<T>(long treeId, Func<OnlineTree, T> change) where T : class
        {
            lock (Lock)
            {
                var tree = GetTree(treeId);
                if (tree == null)
                    return null;
                T result = change(tree);
                tree.DateModified = DateTime.UtcNow;
                Write(tree);
                return result;
            }
        }

        /// <summary>Whether the service refuses requests of that kind (a file "refuse" lists the kinds, one a line).</summary>
        public static bool Refuses(string kind)
        {
            string path = Path.Combine(Folder, "refuse");
            return File.Exists(path) && File.ReadAllLines(path).Contains(kind);
        }

        /// <summary>Keeps an uploaded media file until a tree takes it; returns its ID.</summary>
        public static string UploadMedia(string file)
        {
            CheckAvailable();
            string id = Guid.NewGuid().ToString("N") + Path.GetExtension(file);
            File.Copy(file, Path.Combine(Directory.CreateDirectory(Path.Combine(Folder, "uploads")).FullName, id));
            return id;
        }

        /// <summary>Moves an uploaded media file into a tree's media folder (once); false when there is no such upload.</summary>
        public static bool TakeUploadedMedia(string mediaId, long treeId)
        {
            string source = Path.Combine(Folder, "uploads", mediaId ?? "");
            string target = Path.Combine(Directory.CreateDirectory(MediaFolder(treeId)).FullName, mediaId ?? "");
            if (File.Exists(target))
                return true;
            if (string.IsNullOrEmpty(mediaId) || !File.Exists(source))
                return false;
            File.Copy(source, target);
            return true;
        }

        /// <summary>Sets (null: removes) one attribute of a tree, leaving its modification date as it is.</summary>
        public static void SetAttribute(long treeId, string key, string value)
        {
            lock (Lock)
            {
                var tree = GetTree(treeId);
                if (tree == null)
                    throw new API3.Exception.API3ResponseException("Tree " + treeId + " not found.");
                if (value == null)
                    tree.Attributes.Remove(key);
                else
                    tree.Attributes[key] = value;
                File.WriteAllText(TreePath(treeId), JsonConvert.SerializeObject(tree, Formatting.Indented));
            }
        }

        public static void DeleteTree(long treeId)
        {
            lock (Lock)
            {
                CheckAvailable();
                File.Delete(TreePath(treeId));
                string media = MediaFolder(treeId);
                if (Directory.Exists(media))
                    Directory.Delete(media, true);
            }
        }

        /// <summary>The folder that holds the media files of a tree.</summary>
        public static string MediaFolder(long treeId)
        {
            return Path.Combine(Folder, "tree-" + treeId + "-media");
        }

        private static string TreePath(long treeId)
        {
            return Path.Combine(Folder, "tree-" + treeId + ".json");
        }

        private static void CheckAvailable()
        {
            if (!IsAvailable)
                throw new API3.Exception.RestServiceProviderException("The online tree service does not answer.");
        }

        private static OnlineTree Read(string path)
        {
            return JsonConvert.DeserializeObject<OnlineTree>(File.ReadAllText(path));
        }

        private static void Write(OnlineTree tree)
        {
            File.WriteAllText(TreePath(tree.TreeId), JsonConvert.SerializeObject(tree, Formatting.Indented));
        }
    }
}
