/*
 * Records the outcome of comparing one field between the Amt and Ftm sides. The non-generic base
 * carries the resolution, and the generic subclass adds the two values. CreateFieldConflict
 * derives the resolution with CompareObjects, while CreateForceFieldConflict takes it from the
 * caller.
 */
using FTM.Sync.Data;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    public class FieldConflict
    {
        public ConflictResolutionType ConflictResolutionType;

        protected FieldConflict() { }

        public static FieldConflict<T> CreateFieldConflict<T>(T amtType, T ftmType)
        {
            return new FieldConflict<T>
                       {
                           AmtField = amtType,
                           FtmField = ftmType,
                           ConflictResolutionType = CompareObjects(amtType, ftmType)
                       };
        }

        public static FieldConflict<T> CreateForceFieldConflict<T>(T amtType, T ftmType, ConflictResolutionType conflictResolutionType)
        {
            return new FieldConflict<T>
            {
                AmtField = amtType,
                FtmField = ftmType,
                ConflictResolutionType = conflictResolutionType
            };
        }

        /// <summary>
        /// Returns None when both values are null or Amt equals Ftm. For Note and string values it
        /// also returns None when both texts are empty, and UseRight when the Amt text contains the
        /// Ftm text. Everything else gives UseLeft. For example, Amt "Smith, John" against Ftm
        /// "John" gives UseRight, the reverse gives UseLeft, and an empty Ftm text is contained in
        /// any Amt text, so it gives UseRight.
        /// </summary>
        private static ConflictResolutionType CompareObjects<T>(T amtType, T ftmType)
        {
            if (amtType == null && ftmType == null)
                return ConflictResolutionType.None;

            if (amtType != null && amtType.Equals(ftmType))
                return ConflictResolutionType.None;

            if (amtType is Note)
            {
                string ftmString = ftmType is Note ? ((ftmType as Note).Value ?? "") : "";
                string amtString = (amtType as Note).Value ?? "";
                if (string.IsNullOrEmpty(ftmString) && string.IsNullOrEmpty(amtString))
                    return ConflictResolutionType.None;
                // A null note value is treated as empty text.
                if (amtString.Contains(ftmString))
                    return ConflictResolutionType.UseRight;
            }

            if (amtType is string)
            {
                string ftmString = ftmType is string ? (ftmType as string) : "";
                if (string.IsNullOrEmpty(ftmString) && string.IsNullOrEmpty(amtType as string))
                    return ConflictResolutionType.None;
                if (amtType.ToString().Contains(ftmString))
                    return ConflictResolutionType.UseRight;
            }

            return ConflictResolutionType.UseLeft;
        }

    }
    public class FieldConflict<T> : FieldConflict
    {
        public T AmtField;
        public T FtmField;

        public FieldConflict() { }
    }
}
