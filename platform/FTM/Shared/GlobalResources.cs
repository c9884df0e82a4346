/*
 * Hands out the shared images as square, fully transparent bitmaps of 16, 32 or 48 pixels, made
 * once per name and then kept in a dictionary that every property shares. Each property getter
 * passes its own name and size to Image, so reading, say, EditFactPencilIcon twice returns the
 * same 16×16 Bitmap object both times. A lock guards the dictionary, so threads that ask for a
 * name at the same moment still get a single bitmap for it. A caller must not dispose an image it
 * gets, because the cache keeps handing the same object to later callers.
 */
using System.Collections.Generic;
using System.Drawing;

namespace FTM.Shared
{
    /// <summary>The program's shared images; each is a blank placeholder of the size it is drawn at.</summary>
    public static class GlobalResources
    {
        /// <summary>
        /// Keyed by name only: once a name is cached, a later call that gives a different size for
        /// it gets the first bitmap.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> Images = new Dictionary<string, Bitmap>();

        public static Bitmap EditFactPencilIcon => Image(nameof(EditFactPencilIcon), 16);
        public static Bitmap Filter => Image(nameof(Filter), 16);
        public static Bitmap itemOptions => Image(nameof(itemOptions), 16);
        public static Bitmap sync_conflict => Image(nameof(sync_conflict), 48);
        public static Bitmap OpenProject => Image(nameof(OpenProject), 16);
        public static Bitmap ShowColumns => Image(nameof(ShowColumns), 16);
        public static Bitmap female_pink => Image(nameof(female_pink), 48);
        public static Bitmap male_blue => Image(nameof(male_blue), 48);
        public static Bitmap silhouette_unknown => Image(nameof(silhouette_unknown), 48);
        public static Bitmap marriage_sm => Image(nameof(marriage_sm), 16);
        public static Bitmap people_sm => Image(nameof(people_sm), 16);
        public static Bitmap print_sm => Image(nameof(print_sm), 16);
        public static Bitmap priority_high => Image(nameof(priority_high), 16);
        public static Bitmap priority_medium => Image(nameof(priority_medium), 16);
        public static Bitmap priority_low => Image(nameof(priority_low), 16);
        public static Bitmap publish_saveChartReport => Image(nameof(publish_saveChartReport), 16);
        public static Bitmap task_delete_completed => Image(nameof(task_delete_completed), 16);
        public static Bitmap task_new => Image(nameof(task_new), 16);
        public static Bitmap task_view_headers => Image(nameof(task_view_headers), 16);
        public static Bitmap tb_delete => Image(nameof(tb_delete), 16);
        public static Bitmap infoIcon_sm => Image(nameof(infoIcon_sm), 16);
        public static Bitmap Sync_Arrows => Image(nameof(Sync_Arrows), 16);
        public static Bitmap Sync_Arrows_disabled => Image(nameof(Sync_Arrows_disabled), 16);
        public static Bitmap link_downavail => Image(nameof(link_downavail), 32);
        public static Bitmap link_error => Image(nameof(link_error), 32);
        public static Bitmap link_noconnection => Image(nameof(link_noconnection), 32);
        public static Bitmap link_noconnection_disabled => Image(nameof(link_noconnection_disabled), 32);
        public static Bitmap link_notlinked => Image(nameof(link_notlinked), 32);
        public static Bitmap link_syncd => Image(nameof(link_syncd), 32);
        public static Bitmap link_syncing => Image(nameof(link_syncing), 32);
        public static Bitmap link_upavail => Image(nameof(link_upavail), 32);
        public static Bitmap link_updownavail => Image(nameof(link_updownavail), 32);
        public static Bitmap link_validating => Image(nameof(link_validating), 32);
        public static Bitmap AncestrySync_mini => Image(nameof(AncestrySync_mini), 16);
        public static Bitmap FS_logo_win_big => Image(nameof(FS_logo_win_big), 48);

        // One transparent bitmap a name, made on first use.
        private static Bitmap Image(string name, int size)
        {
            // The lock makes the check and the add one step; without it, two first reads of a name
            // could each make a bitmap, or corrupt the Dictionary, which is not safe for
            // concurrent writes.
            lock (Images)
            {
                if (!Images.TryGetValue(name, out Bitmap image))
                {
                    image = new Bitmap(size, size);
                    Images.Add(name, image);
                }

                // The cached object itself is returned, so every caller of one name shares it.
                return image;
            }
        }
    }
}
