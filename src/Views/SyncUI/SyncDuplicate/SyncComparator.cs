/*
 * Decides whether a local FTM record and an online record describe the same fact, citation,
 * repository or source, so that duplicates on both sides can be coupled. IsEqual checks the
 * runtime type of both arguments and hands them to the matching IsInternalEqual overload. It
 * returns false when the two types differ or none of the listed types fits. Each overload compares
 * field by field, with plain text going through ComparisonUtils and notes, dates and places going
 * through the helpers below. Dates are parsed by one static DateAuthority shared by every
 * instance.
 */
using FTM.Sync.Data;
using FTM.Sync.Manager;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System;
using System.Linq;
using Date = FTM.Sync.Data.Date;
using Place = FTM.Sync.Data.Place;
using Citation = FTM.Sync.Data.Citation;

namespace FTM.UI.PlanModule.Views.SyncUI.SyncDuplicate
{
    public partial class SyncComparator
    {
        public SyncComparator(SyncManager syncManager)
        {
            _syncManager = syncManager;
        }

        private readonly SyncManager _syncManager;

        /// <summary>
        /// All instances share this object. AreDatesEqual attaches its failure handler on each call
        /// and detaches it in finally, so handlers do not pile up on it.
        /// </summary>
        private static readonly DateAuthority Dauth = new DateAuthority();

        /// <summary>
        /// Both arguments must be of the same listed type. A Fact paired with a Source, for
        /// example, falls through to false.
        /// </summary>
        public bool IsEqual<T>(T ftm, T amt) where T : Identity
        {
            if (ftm is Fact && amt is Fact)
            {
                return IsInternalEqual(ftm as Fact, amt as Fact);
            }
            if (ftm is Citation && amt is Citation)
            {
                return IsInternalEqual(ftm as Citation, amt as Citation);
            }
            if (ftm is Artifact && amt is Artifact)
            {
                return IsInternalEqual(ftm as Artifact, amt as Artifact);
            }
            if (ftm is Repository && amt is Repository)
            {
                return IsInternalEqual(ftm as Repository, amt as Repository);
            }
            if (ftm is Source && amt is Source)
            {
                return IsInternalEqual(ftm as Source, amt as Source);
            }

            return false;
        }

        protected virtual bool IsInternalEqual(Citation a, Citation b)
        {
            if (a == null || b == null) { return false; }

            // The local citation's SourceId is checked against the online citation's SourceAmtId
            // through the sync manager, not compared directly.
            return ComparisonUtils.AreValuesEqual(a.Page, b.Page) &&
                ComparisonUtils.AreValuesEqual(a.Link, b.Link) &&
                ComparisonUtils.AreValuesEqual(a.Text, b.Text) &&
                AreNotesEqual(a.Note, b.Note) &&
                AreDatesEqual(a.Date, b.Date) &&
                _syncManager.IsSourceEqualById(a.SourceId, b.SourceAmtId);
        }

        protected virtual bool IsInternalEqual(Fact a, Fact b)
        {
            if (a == null || b == null) { return false; }

            // Token and preferred flag must match before any value is looked at.
            if (a.Token != b.Token) { return false; }
            if (a.Preferred != b.Preferred) { return false; }

            switch (a.Token)
            {
                // Names match on family, given and suffix only, so date and place are ignored for
                // these tokens.
                case FactTokenName.Name:
                case FactTokenName.FT_name_other:
                    return ComparisonUtils.AreValuesEqual(a.Family, b.Family) &&
                    ComparisonUtils.AreValuesEqual(a.Given, b.Given) &&
                    ComparisonUtils.AreValuesEqual(a.Suffix, b.Suffix);
                // Only the first letter counts, ignoring case: "Male" and "m" match, while an
                // empty value on either side never matches.
                case FactTokenName.FT_local_designation:
                    if (string.IsNullOrEmpty(a.Value) || string.IsNullOrEmpty(b.Value)) { return false; }
                    return char.ToLowerInvariant(a.Value[0]) == char.ToLowerInvariant(b.Value[0]);
                default:
                    // Other facts must match on value, date and place; the break then leads to the
                    // final true.
                    if (!AreStringValuesEqual(a.Value, b.Value)) { return false; }
                    if (!AreDatesEqual(a.Date, b.Date)) { return false; }
                    if (!ArePlacesEqual(a.Place, b.Place)) { return false; }
                    break;
            }

            return true;
        }

        protected virtual bool IsInternalEqual(Repository a, Repository b)
        {
            if (a == null || b == null) { return false; }

            return AreNotesEqual(a.Note, b.Note) &&
                ComparisonUtils.AreValuesEqual(a.Name, b.Name) &&
                ComparisonUtils.AreValuesEqual(a.Phone, b.Phone) &&
                ComparisonUtils.AreValuesEqual(a.Address, b.Address) &&
                ComparisonUtils.AreValuesEqual(a.Email, b.Email) &&
                ComparisonUtils.AreValuesEqual(a.CallNumber, b.CallNumber);
        }

        protected virtual bool IsInternalEqual(Source a, Source b)
        {
            if (a == null || b == null) { return false; }

            return ComparisonUtils.AreValuesEqual(a.Author, b.Author) &&
                ComparisonUtils.AreValuesEqual(a.CallNumber, b.CallNumber) &&
                ComparisonUtils.AreValuesEqual(a.PublishDate, b.PublishDate) &&
                ComparisonUtils.AreValuesEqual(a.PublishLocation, b.PublishLocation) &&
                ComparisonUtils.AreValuesEqual(a.Publisher, b.Publisher, 255) &&
                ComparisonUtils.AreValuesEqual(a.Title, b.Title) &&
                AreNotesEqual(a.Note, b.Note);
        }

        private bool AreNotesEqual(Note a, Note b)
        {
            // Two missing note values count as equal. One missing and one blank value also end up
            // equal through AreStringValuesEqual.
            if ((a?.Value == null) && (b?.Value == null)) { return true; }

            return AreStringValuesEqual(a?.Value, b?.Value);
        }

        private bool AreDatesEqual(Date a, Date b)
        {
            if ((a?.Value == null) && (b?.Value == null)) { return true; }

            // Any parse error or other exception makes the dates unequal instead of failing the
            // whole comparison.
            try
            {
                Dauth.ParseFailure += Dauth_ParseFailure;

                IDate aDate = Dauth.ParseDate(a?.Value);
                IDate bDate = Dauth.ParseDate(b?.Value);

                // Dates are equal only when the parsed values compare as zero.
                return aDate.CompareTo(bDate) == 0;
            }
            catch (DateParseException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Dauth.ParseFailure -= Dauth_ParseFailure;
            }
        }

        /// <summary>
        /// Does nothing; it is attached only for the duration of one date comparison.
        /// </summary>
        private void Dauth_ParseFailure(object sender, DateParseEventArgs e)
        {
        }

        private bool ArePlacesEqual(Place a, Place b)
        {
            if ((a?.Value == null) && (b?.Value == null)) { return true; }

            return AreStringValuesEqual(a?.Value, b?.Value);
        }

        private static bool AreStringValuesEqual(string a, string b)
        {
            char[] ignoredChars = new char[] { '.', ',', ' ', '\r', '\n', '\t' };

            // Null, empty and whitespace-only text are all treated as blank.
            var textAIsEmpty = string.IsNullOrWhiteSpace(a);
            var textBIsEmpty = string.IsNullOrWhiteSpace(b);

            if (textAIsEmpty && textBIsEmpty)
            {
                return true;
            }
            else if (!textAIsEmpty && !textBIsEmpty)
            {
                // Removing periods, commas and whitespace before a case-insensitive compare makes
                // "St. Louis" equal "st louis" and "1,000" equal "1000".
                var compA = new string(a.Where(c => !ignoredChars.Contains(c)).ToArray());
                var compB = new string(b.Where(c => !ignoredChars.Contains(c)).ToArray());

                return string.Equals(compA, compB, StringComparison.InvariantCultureIgnoreCase);
            }

            // Reached when exactly one side is blank, which counts as unequal.
            return false;
        }
    }
}
