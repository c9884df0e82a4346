using System;

namespace MyFamily.Shared.Interfaces
{
    /// <summary>The type of a fact: its number (FactTypeID), its label and what kind of fact it is.</summary>
    public interface IFactType
    {
        int ID { get; }

        string Label { get; }

        FactTypeFlags Info { get; }
    }

    [Flags]
    public enum FactTypeFlags
    {
        None = 0,
        /// <summary>A fact of a couple, shared by both partners.</summary>
        SharedFact = 1
    }

    /// <summary>The fact types a person's name and sex are kept in.</summary>
    public enum PersonFactType
    {
        Name = FactTypeID.Name,
        Sex = FactTypeID.Gender
    }
}
