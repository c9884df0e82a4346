// Stand-in for the composite UI framework (not served by any registry): a named command, its status and its [CommandHandler] methods.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.CompositeUI.Commands
{
    public enum CommandStatus { Enabled, Disabled, Unavailable }

    public class Command
    {
        private readonly List<EventHandler> _handlers = new List<EventHandler>();

        public CommandStatus Status { get; set; } = CommandStatus.Enabled;

        // Runs the handlers (nothing happens while the command is not enabled).
        public void Execute() => Invoke(EventArgs.Empty);

        protected void Invoke(EventArgs e)
        {
            if (Status != CommandStatus.Enabled) return;
            EventHandler[] handlers;
            lock (_handlers) handlers = _handlers.ToArray();
            foreach (var handler in handlers) handler(this, e);
        }

        internal void AddHandler(EventHandler handler)
        {
            lock (_handlers) _handlers.Add(handler);
        }

        internal void RemoveHandler(EventHandler handler)
        {
            lock (_handlers) _handlers.Remove(handler);
        }
    }

    // Marks a method (object sender, EventArgs e) that runs when the named command executes.
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandHandlerAttribute : Attribute
    {
        public CommandHandlerAttribute(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; }
    }
}
