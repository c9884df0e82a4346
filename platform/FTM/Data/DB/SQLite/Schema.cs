/*
 * Holds the SQL from which SQLiteStorageProviderNext.Create builds a tree: Tables (which takes in
 * ChangeLog and seeds the Setting defaults), then Indexes unless the tree is in memory, then
 * whichever views are asked for. Every index uses IF NOT EXISTS, so IndexTables can run the script
 * on a tree that already has some of them. AncestorView and RelativeView both start from the
 * shared Parents WITH clause, so each view is one complete recursive query. AncestorView stops at
 * generation 100, which ends the recursion even if the parent links loop.
 */
namespace FTM.Data.DB.SQLite
{
    /// <summary>
    /// The tree file's schema: the one script that makes a tree. Table numbers in LinkTableID and
    /// Tag.TableID are NextDbUtil.TableID (1 person, 2 fact, 3 relationship, 9 task, ...); Sync_* tables
    /// belong to the sync layer and are not made here (any of them marks a tree as linked).
    /// </summary>
    internal static class Schema
    {
        /// <summary>
        /// Every table keys on INTEGER PRIMARY KEY, SQLite's rowid, so IDs are given on insert.
        /// Records of any table are linked through the pair LinkTableID, LinkID, with no foreign
        /// keys declared. The seeded settings start the tree with no home or current person (id 0).
        /// Setting.Name is UNIQUE, so inserting one of these names a second time fails.
        /// </summary>
        public const string Tables = @"
CREATE TABLE Setting (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL UNIQUE, StringValue TEXT);
CREATE TABLE Person (ID INTEGER PRIMARY KEY, PersonGUID TEXT, Name TEXT, FullName TEXT, Sex INTEGER NOT NULL DEFAULT 0,
    NameFactID INTEGER, PreferredMediaFileID INTEGER, PreferredMediaFileCrop TEXT,
    PreferredRelationshipID INTEGER, PreferredChildRelationshipID INTEGER);
CREATE TABLE Fact (ID INTEGER PRIMARY KEY, LinkTableID INTEGER NOT NULL, LinkID INTEGER NOT NULL, FactTypeID INTEGER NOT NULL,
    Text TEXT, Date TEXT, PlaceID INTEGER, Preferred INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Relationship (ID INTEGER PRIMARY KEY, Person1ID INTEGER, Person2ID INTEGER, Status INTEGER NOT NULL DEFAULT 0);
CREATE TABLE ChildRelationship (ID INTEGER PRIMARY KEY, RelationshipID INTEGER NOT NULL, PersonID INTEGER NOT NULL);
CREATE TABLE Place (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL);
CREATE TABLE Repository (ID INTEGER PRIMARY KEY, Name TEXT);
CREATE TABLE MasterSource (ID INTEGER PRIMARY KEY, Title TEXT, RepositoryID INTEGER);
CREATE TABLE Citation (ID INTEGER PRIMARY KEY, MasterSourceID INTEGER NOT NULL, Page TEXT);
CREATE TABLE CitationLink (ID INTEGER PRIMARY KEY, CitationID INTEGER NOT NULL, LinkTableID INTEGER NOT NULL, LinkID INTEGER NOT NULL);
CREATE TABLE MediaFile (ID INTEGER PRIMARY KEY, FileName TEXT, Caption TEXT, Thumbnail BLOB);
CREATE TABLE MediaLink (ID INTEGER PRIMARY KEY, MediaFileID INTEGER NOT NULL, LinkTableID INTEGER NOT NULL, LinkID INTEGER NOT NULL);
CREATE TABLE Note (ID INTEGER PRIMARY KEY, LinkTableID INTEGER, LinkID INTEGER, Text TEXT);
CREATE TABLE Task (ID INTEGER PRIMARY KEY, LinkTableID INTEGER, LinkID INTEGER, Text TEXT, Priority INTEGER NOT NULL DEFAULT 1,
    DueDate TEXT, IsComplete INTEGER NOT NULL DEFAULT 0, CreateDate TEXT);
CREATE TABLE Tag (ID INTEGER PRIMARY KEY, TableID INTEGER NOT NULL, Name TEXT NOT NULL);
CREATE TABLE TagLink (ID INTEGER PRIMARY KEY, TagID INTEGER NOT NULL, LinkID INTEGER NOT NULL);
CREATE TABLE Versions (ID INTEGER PRIMARY KEY, TreeVaultSyncID TEXT, VersionMergedToTreeVault TEXT, TreeVaultPendingJobID TEXT);
CREATE TABLE FilterGroup (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL);
CREATE TABLE FilterGroupPerson (ID INTEGER PRIMARY KEY, FilterGroupID INTEGER NOT NULL, PersonID INTEGER NOT NULL);
" + ChangeLog + @"
INSERT INTO Setting (Name, StringValue) VALUES ('HomePerson', '0'), ('HomePersonName', ''), ('HomePersonSex', 'Unknown'),
    ('HomePersonPicture', ''), ('CurrentPerson', '0'), ('TreeVaultAutoBackup', '0');";

        /// <summary>The changes the change log shows (see Journal.Log); a tree file made without it gets it when opened.</summary>
        public const string ChangeLog = "CREATE TABLE IF NOT EXISTS ChangeLog (ID INTEGER PRIMARY KEY, Date TEXT NOT NULL, Owner INTEGER NOT NULL, ItemID INTEGER, Description TEXT);";

        /// <summary>
        /// Each index covers the columns that the views and link lookups filter on, e.g. Fact
        /// (LinkTableID, LinkID) for a person's facts in PersonView.
        /// </summary>
        public const string Indexes = @"
CREATE INDEX IF NOT EXISTS IX_Fact_Link ON Fact (LinkTableID, LinkID);
CREATE INDEX IF NOT EXISTS IX_Relationship_Person1 ON Relationship (Person1ID);
CREATE INDEX IF NOT EXISTS IX_Relationship_Person2 ON Relationship (Person2ID);
CREATE INDEX IF NOT EXISTS IX_ChildRelationship_Relationship ON ChildRelationship (RelationshipID);
CREATE INDEX IF NOT EXISTS IX_ChildRelationship_Person ON ChildRelationship (PersonID);
CREATE INDEX IF NOT EXISTS IX_Place_Name ON Place (Name);
CREATE INDEX IF NOT EXISTS IX_CitationLink_Link ON CitationLink (LinkTableID, LinkID);
CREATE INDEX IF NOT EXISTS IX_MediaLink_Link ON MediaLink (LinkTableID, LinkID);
CREATE INDEX IF NOT EXISTS IX_Task_Link ON Task (LinkTableID, LinkID);
CREATE INDEX IF NOT EXISTS IX_TagLink_Tag ON TagLink (TagID, LinkID);";

        /// <summary>Each person with the dates of the preferred birth and death facts.</summary>
        public const string PersonView = @"
CREATE VIEW PersonView AS SELECT Person.ID, Person.FullName, Person.Sex,
    (SELECT Date FROM Fact WHERE LinkTableID = 1 AND LinkID = Person.ID AND FactTypeID = 3 AND Preferred = 1) AS BirthDate,
    (SELECT Date FROM Fact WHERE LinkTableID = 1 AND LinkID = Person.ID AND FactTypeID = 4 AND Preferred = 1) AS DeathDate
FROM Person;";

        /// <summary>
        /// Pairs each child with both partners of the couple it is a child of. A partner column
        /// that is null, or names no Person row, gives no row because of the join on Person. For
        /// example, child 5 of relationship (2, 3) gives the rows (5, 2) and (5, 3).
        /// </summary>
        private const string Parents = @"
WITH RECURSIVE Parent (ChildID, ParentID) AS (SELECT ChildRelationship.PersonID, Person.ID FROM ChildRelationship
    JOIN Relationship ON Relationship.ID = ChildRelationship.RelationshipID
    JOIN Person ON Person.ID IN (Relationship.Person1ID, Relationship.Person2ID))";

        /// <summary>Each person's ancestors, generation 1 being the parents.</summary>
        public const string AncestorView = @"
CREATE VIEW AncestorView AS" + Parents + @",
Ancestor (PersonID, AncestorID, Generation) AS (SELECT ChildID, ParentID, 1 FROM Parent
    UNION SELECT Ancestor.PersonID, Parent.ParentID, Ancestor.Generation + 1 FROM Ancestor
    JOIN Parent ON Parent.ChildID = Ancestor.AncestorID WHERE Ancestor.Generation < 100)
SELECT PersonID, AncestorID, Generation FROM Ancestor;";

        /// <summary>Each person's parents, children and partners.</summary>
        public const string RelativeView = @"
CREATE VIEW RelativeView AS" + Parents + @"
SELECT ChildID AS PersonID, ParentID AS RelativeID, 'Parent' AS Relation FROM Parent
UNION ALL SELECT ParentID, ChildID, 'Child' FROM Parent
UNION ALL SELECT Person1ID, Person2ID, 'Spouse' FROM Relationship WHERE Person1ID IS NOT NULL AND Person2ID IS NOT NULL
UNION ALL SELECT Person2ID, Person1ID, 'Spouse' FROM Relationship WHERE Person1ID IS NOT NULL AND Person2ID IS NOT NULL;";
    }
}
