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
    }
}
