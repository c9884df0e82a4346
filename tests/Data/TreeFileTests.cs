/*
 * Checks the tree file layer directly, without the UI. A tree is written through the low-level
 * database managers, then reopened and read back through the data manager. Recorded commands are
 * undone and redone, and files that are not trees are refused. Each instance gets its own temp
 * folder, created in the constructor and deleted with its contents in Dispose. The helpers build a
 * person by saving name, gender and optional birth facts, each marked preferred.
 */
using FTM.Shared.Commands;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using FTM.Data;
using FTM.Data.Commands;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Person;
using FTM.Data.Commands.Tasks;
using FTM.Data.DB;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB;
using MyFamily.Shared.Interfaces;
using Xunit;

namespace FTM.Tests.Data
{
    public class TreeFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftm-tests-" + Guid.NewGuid().ToString("N"));

        public TreeFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Runs once with the tree built in memory and once written straight to the file.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ACreatedTreeHoldsWhatWasWrittenAfterItIsReopened(bool inMemory)
        {
            string file = Path.Combine(_folder, "Smith.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            // The five-argument Create picks the in-memory form; the plain Create writes to the
            // file.
            Assert.True(inMemory ? storage.Create(false, true, true, true, true) : storage.Create());
            IFtmDatabaseNext db = DbProviderFactory.Default.CreateDataProvider(storage, true);
            IDbPerson ann;
            using (IDQTransaction transaction = db.BeginTransaction())
            {
                // The people and the couple are saved in one transaction, committed only after all
                // rows and the child link are in place.
                ann = CreatePerson(db, "Ann /Smith/", Sex.Female, "1950-03-01");
                IDbPerson john = CreatePerson(db, "John /Smith/", Sex.Male, null);
                IDbRelationship couple = db.DbRelationshipManager.CreateRelationship(john, CreatePerson(db, "Mary /Jones/", Sex.Female, null));
                couple.Status = (int)RelationshipStatus.Marriage;
                db.DbRelationshipManager.SaveObject(couple);
                IDbChildRelationship child = couple.CreateChildRelationship(ann);
                // The daughter's preferred child link points at the new couple, and this link is
                // checked again after reopening.
                ann.PreferredChildRelationship = child;
                ann.Save();
                db.DbChildRelationshipManager.SaveObject(child);
                transaction.Commit();
            }

            // Built in memory, no file exists yet; written directly, it already does.
            Assert.Equal(!inMemory, File.Exists(file));
            // Writes the tree out to the file; the progress callback answers true for every step
            // it is given.
            Assert.True(storage.ForceSaveFromMemory2File(percent => true));
            var data = new DataManager(db);
            data.HomePerson = ann.ID;
            // Created through the home person, so after reopening the task's owner is that person.
            ITask task = data.People.Get(ann.ID).Tasks.Create(new TaskData { Text = "Find the baptism", Priority = 0, DueDate = new DateTime(2030, 5, 1) });
            task.Categories.Add("Church");
            // Closing the data manager is expected to close the storage as well.
            data.Close();
            Assert.False(storage.IsOpen);

            // The factory chosen by reading the file reports the default file kind.
            Assert.Equal(DbProviderFactory.Default.FileDescriptor, DbProviderFactory.GetFactoryForFile(file).GetFileDescriptor(file));
            // Read from the closed file: three people and the home person's stored name, with its
            // slashes.
            TreeFileInfo info = DbProviderFactory.Default.GetFileInfo(file);
            Assert.Equal(3, info.PeopleCount);
            Assert.Equal("Ann /Smith/", info.HomePersonName);

            storage = DbProviderFactory.Default.CreateStorageProvider(file);
            // Opened again with a new storage provider and data manager, so everything checked
            // below comes from the file.
            Assert.True(storage.Open(false));
            data = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            try
            {
                Assert.Equal(3, data.People.Count);
                IPerson home = data.People.Get(data.HomePerson);
                // The display text drops the slashes around the surname.
                Assert.Equal("Ann Smith", home.ToString());
                Assert.Equal(Sex.Female, home.Sex);
                // This format gives the birth year followed by a dash, with no death year.
                Assert.Equal("1950-", home.ToString("ls"));
                Assert.Equal(Sex.Female, data.NextDB.DbSettingsManager.HomePersonSex);
                IRelationship couple = data.Relationships.GetAll().Single();
                Assert.Equal(new[] { "John Smith", "Mary Jones" }, new[] { couple.Primary.ToString(), couple.Secondary.ToString() });
                Assert.Equal(1, data.MarriageCount);
                // The preferred child link read back still points at the couple written before.
                Assert.Equal((int)couple.ID, data.NextDB.DbPersonManager.Get(ann.ID).PreferredChildRelationship.RelationshipId);
                ITask stored = data.Tasks.GetAll().Single();
                Assert.Equal(new object[] { "Find the baptism", 0, new DateTime(2030, 5, 1), false, home },
                    new object[] { stored.Text, stored.Priority, stored.DueDate, stored.IsComplete, stored.Owner });
                Assert.Equal(new[] { "Church" }, stored.Categories);
                // The task's category is stored as a tag whose category type is the task one.
                Assert.Equal(CategoryType.Task, data.GetCategoryTypeById(data.NextDB.DbTagManager.GetUniqueNameSortedTagsForTable(9).Single().ID));
                Assert.NotEqual(Guid.Empty, data.Settings.ProjectID);
                // The media folder sits beside the tree file and is named after the file with
                // Media appended.
                Assert.Equal(Path.Combine(_folder, "Smith Media"), data.MediaDirectory);
            }
            finally
            {
                data.Close();
            }
        }

        [Fact]
        public void AnUndoneCommandLeavesTheDataAsItWas()
        {
            string file = Path.Combine(_folder, "Undo.ftm");
            IFtmFileDatabase storage = DbProviderFactory.Default.CreateStorageProvider(file);
            Assert.True(storage.Create());
            var data = new DataManager(DbProviderFactory.Default.CreateDataProvider(storage, true));
            // Holds the undo and redo lists checked below; the commands made by the creators in
            // this test are expected to appear there.
            var commands = new CommandManager();
            try
            {
                IPerson ann = data.People.Create(new PersonData { Name = "Ann /Smith/", Sex = Sex.Female });
                IPerson john = data.People.Create(new PersonData { Name = "John /Smith/", Sex = Sex.Male });
                data.HomePerson = ann.ID;

                // The change made inside the using block is what the command records, and Undo
                // restores the earlier home person with its stored name and sex.
                using (PersonCommandCreator.Create<CommandSetHomePerson>(john.ToString(), (int)john.ID))
                {
                    data.HomePerson = john.ID;
                }

                Assert.Equal("John /Smith/", data.NextDB.DbSettingsManager.HomePersonName);
                commands.Undo();
                Assert.Equal(ann.ID, data.HomePerson);
                Assert.Equal("Ann /Smith/", data.NextDB.DbSettingsManager.HomePersonName);
                Assert.Equal(Sex.Female, data.NextDB.DbSettingsManager.HomePersonSex);
                commands.Redo();
                Assert.Equal(john.ID, data.HomePerson);

                ITask task;
                using (var command = TaskCommandCreator.Create<CommandCreateTask>(CommandOwner.NoOwner))
                {
                    task = data.Tasks.Create(new TaskData { Text = "Visit the archive" });
                    // The created task is handed to the command, and the category added after this
                    // call is still inside the block.
                    command.Update(task);
                    task.Categories.Add("Archive");
                }

                // The description is built from the task's text at creation.
                Assert.Equal("Add task: Visit the archive", commands.UndoCommands.Last().Description);
                using (var command = TaskCommandCreator.Create<CommandEditTask>(task))
                {
                    task.Text = "Write to the archive";
                    task.IsComplete = true;
                    task.Categories.Remove("Archive");
                    task.Categories.Add("Letters");
                    // Updated after all the edits, so one undo reverts the text, the completion
                    // and the category change together.
                    command.Update(task);
                }

                commands.Undo();
                Assert.Equal(new object[] { "Visit the archive", false, "Archive" }, new object[] { task.Text, task.IsComplete, task.Categories.Single() });

                using (TaskCommandCreator.Create<CommandDeleteTask>(1, task))
                {
                    // Delete hands back the removed task.
                    Assert.Equal("Visit the archive", data.Tasks.Delete(task).Text);
                }

                Assert.Empty(data.Tasks.GetAll());
                commands.Undo();
                // Undoing the delete brings the task back with its category.
                Assert.Equal(new[] { "Archive" }, data.Tasks.Get(task.ID).Categories);
                // This second undo reverts the creation, because the edit was already undone;
                // recording the delete dropped that edit from the redo list, which ends with only
                // the delete and the create, newest first.
                commands.Undo();
                Assert.Empty(data.Tasks.GetAll());
                // The category tag goes away with the task.
                Assert.Empty(data.NextDB.DbTagManager.GetUniqueNameSortedTagsForTable(9));
                Assert.Equal(new[] { "Set home person: John Smith" }, commands.UndoCommands.Select(command => command.Description));
                Assert.Equal(new[] { "Delete task: Visit the archive", "Add task: Visit the archive" }, commands.RedoCommands.Select(command => command.Description));
            }
            finally
            {
                data.Close();
            }
        }

        [Fact]
        public void AFileThatIsNotATreeIsRefused()
        {
            string text = Path.Combine(_folder, "notes.txt");
            // A plain text file, and below a SQLite file holding only a settings-like table:
            // neither is a tree file.
            File.WriteAllText(text, "0 HEAD\n1 SOUR notes\n");
            string foreign = Path.Combine(_folder, "other.db");
            using (var connection = new SQLiteConnection("Data Source=" + foreign))
            {
                connection.Open();
                new SQLiteCommand("CREATE TABLE Setting (Name TEXT, Value TEXT)", connection).ExecuteNonQuery();
            }

            foreach (string file in new[] { text, foreign })
            {
                // Each is refused in three ways: no factory is found, Open fails, and Create fails
                // rather than replacing the file.
                Assert.ThrowsAny<Exception>(() => DbProviderFactory.GetFactoryForFile(file));
                Assert.False(DbProviderFactory.Default.CreateStorageProvider(file).Open(false));
                Assert.False(DbProviderFactory.Default.CreateStorageProvider(file).Create());
            }

            // The text file is left exactly as it was written.
            Assert.Equal("0 HEAD\n1 SOUR notes\n", File.ReadAllText(text));
            string missing = Path.Combine(_folder, "missing.ftm");
            // For a path with no file, no connection is made and the factory lookup throws
            // FileNotFoundException.
            Assert.Null(ConnectionGenerator.Generate(missing));
            Assert.Throws<FileNotFoundException>(() => DbProviderFactory.GetFactoryForFile(missing));
            Assert.False(DbProviderFactory.Default.CreateStorageProvider(missing).Open(false));
            // The failed open leaves no new file behind.
            Assert.False(File.Exists(missing));
        }

        private static IDbPerson CreatePerson(IFtmDatabaseNext db, string name, Sex sex, string birthDate)
        {
            IDbPerson person = db.DbPersonManager.CreatePerson(0, Guid.Empty);
            AddFact(db, person, FactTypeID.Name, name, null);
            // The "D" format writes the enum's number, so the gender fact holds a numeric string.
            AddFact(db, person, FactTypeID.Gender, sex.ToString("D"), null);
            if (birthDate != null)
            {
                AddFact(db, person, FactTypeID.Birth, null, birthDate);
            }

            return person;
        }

        private static void AddFact(IFtmDatabaseNext db, IDbPerson person, FactTypeID type, string text, string date)
        {
            IDbFact fact = db.DbFactManager.CreateFact(person, type);
            fact.Text = text;
            fact.Date = date;
            db.DbFactManager.SaveObject(fact);
            // Saved first, then marked preferred on the person.
            person.SetFactPreferred(fact);
        }
    }
}
