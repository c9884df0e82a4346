using System.Collections.Generic;

namespace MyFamily.Shared.Interfaces
{
    /// <summary>The facts of one person.</summary>
    public interface IPersonFactManager
    {
        /// <summary>The person's facts of that type.</summary>
        IList<IFact> FindAll(FactTypeID factType);

        /// <summary>Adds a fact of that type holding the text.</summary>
        IFact Create(FactTypeID factType, Text value);
    }

    /// <summary>A record whose value is a text.</summary>
    public interface IText
    {
        string Text { get; }
    }
}
