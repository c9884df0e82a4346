using System;
using System.Collections.Generic;
using FTM.Data.DB;
using MyFamily.Shared.Interfaces;

namespace FTM.Data.NextDB.Managers
{
    /// <summary>The tree's own settings (the Setting table).</summary>
    public interface IDbSettingsManager
    {
        /// <summary>The home person's ID (0 none). Setting it alone leaves the home person's name, sex and picture as they were.</summary>
        int HomePerson { get; set; }

        string HomePersonName { get; set; }

        /// <summary>Stored by name (an FTM.Services.SexType name).</summary>
        Sex HomePersonSex { get; set; }

        /// <summary>Thumbnail image bytes, stored as base64 (empty for none).</summary>
        byte[] HomePersonPicture { get; set; }

        int CurrentPerson { get; set; }

        /// <summary>The tree's GUID, made when the tree is created.</summary>
        string ProjectId { get; set; }

        /// <summary>The task categories the task list shows, as a list string.</summary>
        string TasksFilteredCategoriesList { get; set; }

        /// <summary>The name the tree file is being renamed to.</summary>
        string RenameToFileName { get; set; }

        /// <summary>The online tree an upload made and has not finished (empty: none), so a later upload can remove it.</summary>
        string AncestryTempTree { get; set; }
        DbSettingsProvider SettingsProvider { get; }
    }

    public interface IDbPersonManager
    {
        /// <summary>Adds a person now: id 0 takes the next number, Guid.Empty a new GUID.</summary>
        IDbPerson CreatePerson(int id, Guid guid);

        /// <summary>Null when there is no such person.</summary>
        IDbPerson Get(int id);

        void SaveObject(IDbPerson person);
    }

    public interface IDbFactManager
    {
        IDbFact Get(int id);

        /// <summary>Adds a fact of the person now, not yet preferred.</summary>
        IDbFact CreateFact(IDbPerson person, FactTypeID factType);

        /// <summary>Adds a fact (an event) of the couple now.</summary>
        IDbFact CreateFact(IDbRelationship relationship, FactTypeID factType);

        void SaveObject(IDbFact fact);
    }

    public interface IDbRelationshipManager
    {
        /// <summary>Adds a couple now; either partner may be null.</summary>
        IDbRelationship CreateRelationship(IDbPerson person1, IDbPerson person2);

        IDbRelationship Get(int id);

        void SaveObject(IDbRelationship relationship);
    }

    public interface IDbChildRelationshipManager
    {
        void SaveObject(IDbChildRelationship childRelationship);
    }

    public interface IDbPlaceManager
    {
        /// <summary>The place of that name, added when there is none.</summary>
        IDbPlace GetOrCreate(string name);
    }

    public interface IDbMediaFileManager
    {
        IDbMediaFile Get(int id);

        int MediaCount { get; }

        /// <summary>Adds a media file record now; returns its ID.</summary>
        int CreateMediaFile(string fileName, string caption);

        /// <summary>Links the media file to a record of a table (NextDbUtil.TableID).</summary>
        void LinkMediaFile(int mediaFileId, NextDbUtil.TableID linkTable, int linkId);
    }

    /// <summary>Repositories, sources and the citations of sources; each Create adds a row now and returns its ID.</summary>
    public interface IDbSourceManager
    {
        int CreateRepository(string name);

        /// <summary>A source (MasterSource) of that title, kept at the repository (0 none).</summary>
        int CreateMasterSource(string title, int repositoryId);

        /// <summary>Cites the source, at that page, for a record of a table (NextDbUtil.TableID).</summary>
        int CreateCitation(int masterSourceId, string page, NextDbUtil.TableID linkTable, int linkId);
    }

    public interface IDbNoteManager
    {
        /// <summary>Adds a note of a record of a table (NextDbUtil.TableID) now; returns its ID.</summary>
        int CreateNote(NextDbUtil.TableID linkTable, int linkId, string text);
    }

    public interface IDbTagManager
    {
        /// <summary>The categories of a table (NextDbUtil.TableID), one per name, sorted by name.</summary>
        IEnumerable<IDbTag> GetUniqueNameSortedTagsForTable(int tableId);

        /// <summary>Adds a category of that name to a table, when it has none.</summary>
        void AddTag(int tableId, string name);

        /// <summary>Takes the categories of that name out of a table, with their links to records.</summary>
        void DeleteTag(int tableId, string name);
    }
}
