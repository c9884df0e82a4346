using System.Collections.Generic;
using System.Linq;
using MyFamily.Shared.Interfaces;

namespace MyFamily.Shared.DataChecker
{
    /// <summary>Why a name looks wrong.</summary>
    public enum ImprobableName
    {
        SurnameMarks,
        Digits,
        UnusualCharacters
    }

    /// <summary>Finds data that is probably a typing mistake.</summary>
    public class DataChecker
    {
        private const string UnusualCharacters = "?!@#$%^*_=+<>[]{}|\\~;:";

        public static DataChecker Default { get; } = new DataChecker();

        /// <summary>The reasons the person's name looks wrong, the worst first; empty when it looks right.</summary>
        public List<ImprobableName> CheckPersonForErrors(IPerson person, IPersonName name, NameParseError parseError)
        {
            var found = new List<ImprobableName>();
            string text = (name ?? person?.Name)?.Text ?? string.Empty;
            if (parseError != NameParseError.None)
                found.Add(ImprobableName.SurnameMarks);
            if (text.Any(char.IsDigit))
                found.Add(ImprobableName.Digits);
            if (text.Any(c => UnusualCharacters.IndexOf(c) >= 0))
                found.Add(ImprobableName.UnusualCharacters);
            return found;
        }
    }
}
