/*
 * Builds status-bar messages from localized format strings, filling in the person's name or the
 * fact's details; Default is one shared instance.
 */
using MyFamily.Shared;
using MyFamily.Shared.DataChecker;
using MyFamily.Shared.Interfaces;

namespace FTM.Shared
{
    /// <summary>The status bar texts about data the user typed.</summary>
    public class StatusFormatter
    {
        public static StatusFormatter Default { get; } = new StatusFormatter();

        public string PersonNameImprobableError(IPerson person, IPersonName name, ImprobableName reason)
        {
            // SurnameMarks and Digits have their own texts; any other reason gets the
            // unusual-characters text.
            string format = reason == ImprobableName.SurnameMarks ? GlobalStrings.NameSurnameMarks
                : reason == ImprobableName.Digits ? GlobalStrings.NameHasDigits : GlobalStrings.NameHasUnusualCharacters;
            return string.Format(format, (name ?? person?.Name)?.ToString());
        }

        public string PersonFactDateError(string personName, string factName, DateParseError error)
        {
            // A person without a name yet is shown as the new-person text.
            return string.Format(GlobalStrings.FactDateError, factName, string.IsNullOrEmpty(personName) ? GlobalStrings.NewPerson : personName, error?.Message);
        }
    }
}
