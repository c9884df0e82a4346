namespace FTM.Shared
{
    /// <summary>The program's user interface texts shared by its modules.</summary>
    public static class GlobalStrings
    {
        public static string Loading => "Loading...";
        public static string SyncStatus => "Sync Status";
        public static string ThereWasAnErrorUploadingYourTreeToAncestry => "There was an error uploading your tree: ";
        public static string TheLastProcessWasAborted => "The last process was aborted.";

        public static string PlanOpenDB_FileDoesNotExist => "The tree file \"{0}\" does not exist.";
        public static string PlanOpenDB_FileDoesNotExistTitle => "Tree Not Found";
        public static string MruListFileNowOpen => "Open now";

        public static string PlanRenameDB => "Rename Tree";
        public static string PlanRenameDB_NameEmpty => "Please enter a name for the tree.";
        public static string PlanRenameDB_TooLong => "The name \"{0}\" is too long for a file name.";
        public static string PlanRenameDB_InvalidCharacters => "The name \"{0}\" contains characters that a file name cannot hold.";
        public static string PlanRenameDB_FileExist => "A tree named \"{0}\" already exists in this folder.";

        public static string TasksCaptionLabel => "Research To-Do List";
        public static string FilteredTasksCaptionLabel => "Research To-Do List (filtered)";
        public static string TaskGeneral => "General";
        public static string TaskAddDlgTitle => "Add Task for {0}";
        public static string TaskEditDlgTitle => "Edit Task for {0}";
        public static string TaskCategorySeparator => ", ";
        public static string TaskStatusComplete => "Completed";
        public static string TaskStatusNotComplete => "Not completed";
        public static string TaskPriorityHeader1 => "High Priority";
        public static string TaskPriorityHeader2 => "Medium Priority";
        public static string TaskPriorityHeader3 => "Low Priority";
        public static string TaskCompleteHeader1 => "Not Completed";
        public static string TaskCompleteHeader2 => "Completed";
        public static string TaskLinkedHeader1 => "General Tasks";
        public static string TaskLinkedHeader2 => "Person Tasks";
        public static string TaskLinkedHeader3 => "Other Tasks";
        public static string DeleteTaskTitle => "Delete Task";
        public static string DeleteTasksConfirmation => "Are you sure you want to delete the selected tasks?";
        public static string DeleteTaskCompletedTitle => "Delete Completed Tasks";
        public static string DeleteTaskCompletedConfirmation => "Are you sure you want to delete all completed tasks?";

        public static string ProductName => "Family Tree Maker";
        public static string ErrorCaption => "Error";
        public static string PleaseWait => "Please wait...";
        public static string File => "File:";
        public static string Backup => "Backup";
        public static string BackupDialogTitle => "Back Up Tree";
        public static string BackupDialogDescription => "Makes a backup file of the open tree, to restore it if the tree is lost or damaged.";
        public static string BackupFileNameSameAsTreeName => "The backup file cannot have the name of the tree file itself. Please enter another name.";
        public static string BackupOverwriteFile => "The file \"{0}\" already exists. Do you want to replace it?";
        public static string BackupSelectValidDirectory => "Please select a folder that exists and can be written to.";
        public static string BackupCDTempFolderWarning => "This folder is where Windows keeps files waiting to be written to a CD. A backup saved here is lost if the files are not written to a disc.";
        public static string BackupRemovableMediaError => "The backup could not write to the selected drive. Check that the drive is ready and not full or write-protected.";
        public static string CannotCreateAFileInBecauseYouDoNotHaveRightsInThatDirectory => "Cannot create a file in \"{0}\" because you do not have rights in that folder.";
        public static string NoBackupDirectoryEntered => "Please select the folder to back up to.";
        public static string FailedToBackup => "The tree could not be backed up to ";
        public static string FileBackedUpTo => "The tree was backed up to ";
        public static string CheckCdRom => "Check that a writable disc is in the CD drive.";
        public static string WritingToCd => "Writing to CD";
        public static string PreparingCd => "Preparing the CD...";
        public static string BackUpAddingMessage => "Adding the backup to the CD...";
        public static string BackUpBurningMessage => "Writing the CD...";
        public static string RestoreDialogTitle => "Restore Tree";
        public static string RestoreBackupDamaged => "\"{0}\" is not a tree backup, or it is damaged, so it cannot be restored.";
        public static string RestoreBackupPasswordProtected => "\"{0}\" is protected by a password, so it cannot be restored.";
        public static string RestoreFailed => "The backup could not be restored to \"{0}\": {1}";
        public static string CompactDialogTitle => "Compact Tree";
        public static string CompactDialogText => "Compacting rebuilds the tree file without the space that deleted records left, so it is smaller and faster. The file is checked for errors first.";
        public static string CompactBackupFirst => "Back up the tree before compacting";
        public static string CompactExtendedAnalysis => "Check every record and index (slower)";
        public static string OK => "OK";
        public static string CompactTreeErrors => "The tree file has errors, so it was not compacted:";
        public static string CompactTreeFailed => "The tree file could not be compacted: {0}";
        public static string CompactTreeSummary => "The tree file was compacted from {0:N0} KB to {1:N0} KB.";

        public static string ProgressDialogCancel => "Cancel";
        public static string ProgressDialogPercentComplete => "{0}% complete";
        public static string CannotOpenOldFtmFiles => "This tree was made by an older version of Family Tree Maker, which this version cannot import.";
        public static string FileExtensionNotSupportedForImportFormat => "Files of type \"{0}\" cannot be imported. Choose a GEDCOM file (.ged).";
        public static string ErrorImportingFTW4OrOlder => "The format or version of this file cannot be imported. Save it as GEDCOM (.ged) in the program that made it, and import that file.";
        public static string LowMemoryImport => "The next import will build the tree directly in its file. This uses less memory but takes longer.";
        public static string LowMemoryImportTitle => "Low-Memory Import";
        public static string PlanImportError => "Import Error";
        public static string PlanImportError_FileAreadyExist => "The tree file could not be written. It may already exist and be in use, or the folder may be read-only.";
        public static string SuccessCaption => "Success";
        public static string ProjectName => "Tree name";
        public static string CannotCreateTree => "Cannot Create Tree";
        public static string CannotAccessDefaultProjectDestination => "The folder for the new tree cannot be reached. Choose another folder.";
        public static string PlanTreeExistsCaption => "Tree Exists";
        public static string PlanTreeExistsWarningFormat => "A tree named \"{0}\" already exists in this folder. Do you want to replace it?";

        public static string ExportOptionFamilyTreeMaker2019 => "Family Tree Maker 2019 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2019_v24_0 => "Family Tree Maker 2019 version 24.0 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2017 => "Family Tree Maker 2017 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2017_23 => "Family Tree Maker 2017 version 23 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2014_1 => "Family Tree Maker 2014.1 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2014 => "Family Tree Maker 2014 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2012 => "Family Tree Maker 2012 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2011 => "Family Tree Maker 2011 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2010 => "Family Tree Maker 2010 (.ftmb)";
        public static string ExportOptionFamilyTreeMaker2008_2009 => "Family Tree Maker 2008/2009 (.ftmb)";
        public static string GEDCOM => "GEDCOM 5.5.1 (.ged)";
        public static string GedcomOther => "Other (standard GEDCOM 5.5.1)";
        public static string GedcomFTM16 => "Family Tree Maker 16 (.ged)";
        public static string GedcomFTM2008 => "Family Tree Maker 2008";
        public static string GedcomFTM2009 => "Family Tree Maker 2009";
        public static string GedcomFTM2010 => "Family Tree Maker 2010";
        public static string GedcomFTM2011 => "Family Tree Maker 2011";
        public static string GedcomFTM2012 => "Family Tree Maker 2012";
        public static string ExportStatusTitle => "Export";
        public static string ExportSuccessMessage => "The export is complete.";
        public static string NotEnoughSpace => "The export file could not be written. There may not be enough space on the drive, or the folder may be read-only.";
        public static string UnknownExportError => "The export could not be completed because of an unexpected error.";
        public static string ExportToCDNotSupported => "Exporting directly to a CD or DVD is not supported. Export to another drive, then copy the file to the disc.";
        public static string SyncFileGenerationError => "The sync file cannot be made: no sync manager is running.";
        public static string Error => "Error";

        public static string GettingStartedNewTree => "Start your tree with yourself and your parents. You can add more people later.";
        public static string GettingStartedImportTree => "Start a new tree from a file made by Family Tree Maker or another family history program.";
        public static string GettingStartedDownloadTree => "Start a new tree from one of your online trees.";
        public static string Lets_Start_Download_From_FamilySearch => "Start a new tree from the FamilySearch Family Tree.";
        public static string Lets_Start_Download_From_TreeVault => "Start from a tree you backed up to the cloud.";
        public static string PlanCreateInfoTip => "Type your name, sex and birth, and your parents' names. These people become the first people of your new tree; you can change them later.";
        public static string CannotCreateFileInvalidCharacters => "The tree file \"{0}\" cannot be made. Its name may contain characters a file name cannot hold.";
        public static string CreatingFTMTree => "New Tree";
        public static string CancelUploading_Message => "Your tree is being backed up to the cloud. The backup must stop before another tree can be opened.";
        public static string StopAndOpen => "Stop the backup and go on";
        public static string StopSyncMessage => "Your tree is being synced with its online copy. Stop the sync and go on?";
        public static string Birth => "birth";
        public static string Male => "Male";
        public static string Female => "Female";
        public static string Other => "Other";
        public static string Unknown => "Unknown";
        public static string NewPerson => "the new person";
        public static string DateNotRecognized => "\"{0}\" is not a date. Type a date such as 12 Mar 1950, Mar 1950, 1950 or Abt. 1950.";
        public static string DateInFuture => "The date {0} is still to come.";
        public static string FactDateError => "The {0} date of {1}: {2}";
        public static string NameEmpty => "Type a name.";
        public static string NameSurnameMarks => "The name \"{0}\" has a slash that does not mark a surname; put slashes on both sides of the surname, as in John /Smith/.";
        public static string NameHasDigits => "The name \"{0}\" contains digits.";
        public static string NameHasUnusualCharacters => "The name \"{0}\" contains characters a name seldom holds.";
        public static string PlaceStandardized => "The place is saved as {0}.";
    }
}
