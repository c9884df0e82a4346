/*
 * A DataCommand whose description begins "Set home person".
 */
namespace FTM.Data.Commands.Person
{
    public class CommandSetHomePerson : DataCommand
    {
        protected override string Action => "Set home person";
    }
}
