using System;
using System.Collections.Generic;
using System.Drawing;

namespace MyFamily.Shared.Interfaces
{
    /// <summary>A record or name with formats of its own.</summary>
    public interface IFormattableEx
    {
        /// <summary>"ls" gives a person's life span, e.g. "1900-1975".</summary>
        string ToString(string format);

        /// <summary>Formatted by the provider's ICustomFormatter when it has one.</summary>
        string ToString(IFormatProvider formatProvider);
    }

    public interface IPersonName : IFormattableEx
    {
        /// <summary>The name as stored in its Name fact.</summary>
        string Text { get; }

        /// <summary>The surname: the part of Text between slashes.</summary>
        string FamilyName { get; }

        /// <summary>The given names: the part of Text before the surname.</summary>
        string GivenName { get; }

        /// <summary>The suffix (Jr., III): the part of Text after the surname.</summary>
        string NameSuffix { get; }
    }

    /// <summary>A date as the user gave it (MyFamily.Shared.Date).</summary>
    public interface IDate
    {
        /// <summary>Earlier dates first (by year, month, day; an unknown month or day first).</summary>
        int CompareTo(IDate other);
    }

    /// <summary>A place name as standardized for the tree ("Town, County, State, Country").</summary>
    public interface IPlaceName
    {
        string Text { get; }
    }

    /// <summary>A record that belongs to another one (a task to a person or a place).</summary>
    public interface IOwned
    {
        object Owner { get; }
    }

    public interface ICategorized2<T>
    {
        ICollection<T> Categories { get; }

        void ResetCategoryCache();
    }

    public interface ITaskContainer
    {
        IObjectManager<TaskID, ITask, TaskData> Tasks { get; }
    }

    /// <summary>The records of one kind in the open tree.</summary>
    public interface IObjectManager<TId, T>
    {
        /// <summary>Null when there is no such record.</summary>
        T Get(TId id);

        IList<T> GetAll();

        int Count { get; }
    }

    public interface IObjectManager<TId, T, TData> : IObjectManager<TId, T>
    {
        T Create(TData data);

        /// <summary>Deletes the record and returns what it held.</summary>
        TData Delete(T item);
    }

    public interface IPerson : IFormattableEx, ITaskContainer
    {
        /// <summary>The person's children (of all the person's couples), each with how the child is related to the parents.</summary>
        IEnumerable<IChild> GetChildren();

        PersonID ID { get; }

        IPersonName Name { get; }

        Sex Sex { get; }

        /// <summary>The preferred media file, or null.</summary>
        IMedia Photo { get; }

        /// <summary>The part of the photo chosen by hand, or null.</summary>
        Rectangle? PreferredMediaFileCrop { get; }

        IPersonFactManager Facts { get; }
    }

    public interface ITask : IOwned, ICategorized2<string>
    {
        TaskID ID { get; }

        string Text { get; set; }

        /// <summary>0 high, 1 medium, 2 low.</summary>
        int Priority { get; set; }

        DateTime? DueDate { get; set; }

        bool IsComplete { get; set; }

        DateTime CreateDate { get; }
    }

    public interface IPlace
    {
        PlaceID ID { get; }

        string Name { get; }
    }

    public interface IMedia
    {
        string Caption { get; }

        MediaID ID { get; }

        string Filename { get; set; }

        /// <summary>The small picture stored with the record, or null.</summary>
        Image Thumbnail { get; }
    }

    public interface IMasterSource
    {
        SourceID ID { get; }

        string Title { get; }
    }

    public interface IRepository
    {
        RepositoryID ID { get; }

        string Name { get; }
    }

    public interface ICitation
    {
        /// <summary>The citation as text in that format (CitationFormatInfo).</summary>
        string ToString(string format);

        SourceID ID { get; }

        IMasterSource MasterSource { get; }

        string Page { get; }
    }

    public interface IFact
    {
        IFactType Type { get; }

        FactID ID { get; }

        FactTypeID FactType { get; }

        string Text { get; }

        /// <summary>The date as stored (DateExtensions.EncodeDate), or null.</summary>
        string Date { get; }
    }

    public interface INote
    {
        NoteID ID { get; }

        /// <summary>Setting it writes the note.</summary>
        string Text { get; set; }
    }

    /// <summary>A couple; either partner may be missing.</summary>
    public interface IRelationship
    {
        RelationshipNature Nature { get; }

        RelationshipID ID { get; }

        IPerson Primary { get; }

        IPerson Secondary { get; }

        RelationshipStatus Status { get; }
    }

    /// <summary>The saved lists of people of the tree (FilterGroup, FilterGroupPerson).</summary>
    public interface IDynamicFilterManager
    {
        /// <summary>The saved lists: ID and name, by name.</summary>
        IList<KeyValuePair<long, string>> GetGroups();

        /// <summary>The IDs of the people of a saved list, in the list's order.</summary>
        IList<long> GetPersonsForGroup(long groupId);
    }

    /// <summary>The open tree, as the program's views read and change it.</summary>
    public interface IDataService : ITaskContainer
    {
        IObjectManager<PersonID, IPerson, PersonData> People { get; }

        IObjectManager<RelationshipID, IRelationship> Relationships { get; }

        IObjectManager<PlaceID, IPlace> Places { get; }

        IObjectManager<MediaID, IMedia, MediaData> Media { get; }

        IObjectManager<SourceID, IMasterSource> MasterSources { get; }

        IObjectManager<RepositoryID, IRepository> Repositories { get; }

        IObjectManager<SourceID, ICitation> Citations { get; }

        IObjectManager<FactID, IFact> Facts { get; }

        IObjectManager<NoteID, INote> Notes { get; }

        /// <summary>The tree's saved lists of people.</summary>
        IDynamicFilterManager DynamicFilter { get; }

        PersonID HomePerson { get; set; }

        PersonID CurrentPerson { get; set; }

        /// <summary>The couples whose status is Marriage.</summary>
        int MarriageCount { get; }

        bool IsReadOnly { get; }

        string FileName { get; }

        /// <summary>The tree's media folder: "&lt;tree name&gt; Media" beside the file.</summary>
        string MediaDirectory { get; }

        CategoryType GetCategoryTypeById(int id);
    }
}
