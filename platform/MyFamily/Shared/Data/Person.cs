namespace MyFamily.Shared.Data
{
    /// <summary>A person of the tree that online hints are about.</summary>
    public class Person
    {
    }
}
