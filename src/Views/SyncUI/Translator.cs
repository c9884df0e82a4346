/*
 * Converts sync-side values (facts, places, dates, notes, sex, relationship natures) into the
 * shared family-data interfaces and maps between conflict resolutions and merge flags.
 * ConflictManager uses the fact translation to check that an Amt fact can be built on the FTM
 * fact's type before resolving it.
 */
using FTM.Research;
using MyFamily.Shared.Interfaces;
using FTM.Sync.Data;
using Date = FTM.Sync.Data.Date;
using Sex = MyFamily.Shared.Interfaces.Sex;
using RelationshipNature = MyFamily.Shared.Interfaces.RelationshipNature;
using SyncData = FTM.Sync.Data;
using MyFamilyShared = MyFamily.Shared;

namespace FTM.UI.PlanModule.Views.SyncUI
{
    internal static class Translator
    {
        /// <summary>
        /// Builds a fact on the FTM fact's type but with the sync fact's id, date, place and text.
        /// Name and sex types get their own fact classes, and every other type a plain Fact.
        /// ftmFact is dereferenced first, so it must not be null.
        /// </summary>
        public static IFact Translate(IFact ftmFact, Fact syncFact)
        {
            var d = new FactData(new FactTypeData(ftmFact.Type));
            d.ID = (FactID) syncFact.Id;

            if (syncFact.Date != null)
                d.Date = MyFamilyShared.Date.CreateInstance(syncFact.Date.Value);
            d.Place = Translate(syncFact.Place);
            if (d.Type.ID == (int) PersonFactType.Name)
            {
                // Name facts take their text from the PersonName built from given, family and
                // suffix, not from syncFact.Value.
                IPersonName name = new MyFamilyShared.PersonName(syncFact.Given,
                    syncFact.Family,
                    syncFact.Suffix);
                d.Text = new MyFamilyShared.Text(name.Text);
                return new MyFamilyShared.Data.NameFact(null, d);
            }

            if (d.Type.ID == (int) PersonFactType.Sex)
            {
                // The parsed sex goes through the private mapping below, so anything other than
                // Male or Female is stored as Unknown text.
                d.Text = new MyFamilyShared.Text(Translate(SexHelper.Parse(syncFact.Value)).ToString());
                return new MyFamilyShared.Data.SexFact(null, d);
            }

            d.Text = new MyFamilyShared.Text(syncFact.Value);
            return new MyFamilyShared.Data.Fact(null, d);
        }

        private static Sex Translate(SyncData.Sex amtSex)
        {
            switch (amtSex)
            {
                case SyncData.Sex.Male:
                    return Sex.Male;
                case SyncData.Sex.Female:
                    return Sex.Female;
                default:
                    return Sex.Unknown;
            }
        }

        public static IDate Translate(Date date)
        {
            return MyFamilyShared.Date.CreateInstance(date.Value);
        }

        /// <summary>
        /// A null place or a null place value both give no place; otherwise the stored value is
        /// decoded into a place name.
        /// </summary>
        public static IPlace Translate(Place place)
        {
            if (place == null)
                return null;
            if (place.Value == null)
                return null;
            return new MyFamilyShared.Place { Name = MyFamilyShared.PlaceNameExtensions.DecodePlaceName(place.Value) };
        }

        public static INote Translate(Note note)
        {
            // The note is always created with NoteType.Note, whatever kind of note it came from.
            NoteData noteData = new NoteData(NoteType.Note, note.Value, false);
            return new MyFamilyShared.Data.Note(null, noteData);
        }

        /// <summary>
        /// Only UseLeft and UseRight map to flags, each combined with ApplyToAll: UseLeft to
        /// KeepUsing and UseRight to KeepTarget. Every other resolution returns default(MergeFlag),
        /// the enum's zero value.
        /// </summary>
        public static MergeFlag Translate(ConflictResolutionType conflictResolutionType)
        {
            switch (conflictResolutionType)
            {
                case ConflictResolutionType.UseLeft:
                    return MergeFlag.KeepUsing | MergeFlag.ApplyToAll;
                case ConflictResolutionType.UseRight:
                    return MergeFlag.KeepTarget | MergeFlag.ApplyToAll;
                default:
                    return default(MergeFlag);
            }
        }

        /// <summary>
        /// Switches on the action returned by GetMergeAction rather than on the raw flags.
        /// KeepOlder and KeepNewer map to UseOlder and UseNewest, and any unmatched action falls
        /// back to UseLeft.
        /// </summary>
        internal static ConflictResolutionType Translate(MergeFlag mergeFlag)
        {
            MergeFlag action = MergeFact.GetMergeAction(mergeFlag);

            switch (action)
            {
                case MergeFlag.KeepTarget:
                    return ConflictResolutionType.UseRight;
                case MergeFlag.KeepUsing:
                    return ConflictResolutionType.UseLeft;
                case MergeFlag.KeepOlder:
                    return ConflictResolutionType.UseOlder;
                case MergeFlag.KeepNewer:
                    return ConflictResolutionType.UseNewest;
                default:
                    return ConflictResolutionType.UseLeft;
            }
        }
        /// <summary>
        /// Maps each listed sync nature to the shared nature of the same name. Any value not listed
        /// returns Midwife.
        /// </summary>
        internal static RelationshipNature Translate(SyncData.RelationshipNature nature)
        {
            if (nature == SyncData.RelationshipNature.Birth)
                return RelationshipNature.Birth;

            if (nature == SyncData.RelationshipNature.Unknown)
                return RelationshipNature.Unknown;

            if (nature == SyncData.RelationshipNature.Adopt)
                return RelationshipNature.Adopt;

            if (nature == SyncData.RelationshipNature.Foster)
                return RelationshipNature.Foster;

            if (nature == SyncData.RelationshipNature.Sealing)
                return RelationshipNature.Sealing;

            if (nature == SyncData.RelationshipNature.ImmigrationSponsor)
                return RelationshipNature.ImmigrationSponsor;

            if (nature == SyncData.RelationshipNature.Inlaw)
                return RelationshipNature.Inlaw;

            if (nature == SyncData.RelationshipNature.Step)
                return RelationshipNature.Step;

            if (nature == SyncData.RelationshipNature.Physical)
                return RelationshipNature.Physical;

            if (nature == SyncData.RelationshipNature.Sponsor)
                return RelationshipNature.Sponsor;

            if (nature == SyncData.RelationshipNature.God)
                return RelationshipNature.God;

            if (nature == SyncData.RelationshipNature.WitnessFriend)
                return RelationshipNature.WitnessFriend;

            if (nature == SyncData.RelationshipNature.CombinePss)
                return RelationshipNature.CombinePss;

            return RelationshipNature.Midwife;
        }
    }
}
