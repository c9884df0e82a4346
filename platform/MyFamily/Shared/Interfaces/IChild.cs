namespace MyFamily.Shared.Interfaces
{
    /// <summary>A child of a person, with how the child is related to each parent.</summary>
    public interface IChild
    {
        IPerson Person { get; }

        IChildRelationship RelationshipWithFather { get; }

        IChildRelationship RelationshipWithMother { get; }
    }

    /// <summary>How a child is related to one parent.</summary>
    public interface IChildRelationship
    {
        RelationshipNature Nature { get; }
    }
}
