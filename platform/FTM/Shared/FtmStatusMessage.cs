namespace FTM.Shared
{
    public enum FtmStatusType
    {
        Information,
        Warning
    }

    /// <summary>A message for the program's status bar (the StatusUpdate event), about a field of the control that sent it.</summary>
    public class FtmStatusMessage
    {
        public FtmStatusMessage(FtmStatusType type, string field, string message, object source)
        {
            Type = type;
            Field = field;
            Message = message;
            Source = source;
        }

        public FtmStatusType Type { get; }

        public string Field { get; }

        public string Message { get; }

        public object Source { get; }
    }
}
