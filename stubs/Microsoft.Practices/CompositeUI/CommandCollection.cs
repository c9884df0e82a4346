// Stand-in for the composite UI framework (not served by any registry): the commands by name, one set for a WorkItem tree, created on first use.
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.SmartClient.Library.Commands;

namespace Microsoft.Practices.CompositeUI
{
    public class CommandCollection
    {
        private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>();

        internal CommandCollection() { }

        public Command this[string name]
        {
            get
            {
                lock (_commands)
                {
                    if (!_commands.TryGetValue(name, out var command))
                        _commands.Add(name, command = new MyCommand());
                    return command;
                }
            }
        }
    }
}
