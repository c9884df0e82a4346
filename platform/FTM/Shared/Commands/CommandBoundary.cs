namespace FTM.Shared.Commands
{
    /// <summary>Gathers the changes made to the tree until it is disposed into one command, undone as one.</summary>
    public sealed class CommandBoundary : FTM.Data.Commands.DataCommand
    {
        private readonly string _description;

        public CommandBoundary(string description)
        {
            _description = description;
            Description = description;
        }

        protected override string Action => _description;
    }
}
