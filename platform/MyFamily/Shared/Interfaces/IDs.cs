using System;

namespace MyFamily.Shared.Interfaces
{
    /// <summary>The row number of a person in the tree file; 0 is no record.</summary>
    public struct PersonID : IEquatable<PersonID>
    {
        private readonly int _value;

        public PersonID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator PersonID(int value) => new PersonID(value);
        /// <summary>The ID of a record of the sync model (for a fact or citation "personId:id", the part after the person's); 0 when it is none.</summary>
        public static implicit operator PersonID(string id) => new PersonID(int.TryParse(id?.Split(':')[id.Split(':').Length - 1], out int value) ? value : 0);
        public static explicit operator int(PersonID id) => id._value;
        public static bool operator ==(PersonID a, PersonID b) => a._value == b._value;
        public static bool operator !=(PersonID a, PersonID b) => a._value != b._value;
        public bool Equals(PersonID other) => _value == other._value;
        public override bool Equals(object obj) => obj is PersonID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a couple (relationship) in the tree file; 0 is no record.</summary>
    public struct RelationshipID : IEquatable<RelationshipID>
    {
        private readonly int _value;

        public RelationshipID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator RelationshipID(int value) => new RelationshipID(value);
        /// <summary>The ID of a record of the sync model (for a fact or citation "personId:id", the part after the person's); 0 when it is none.</summary>
        public static implicit operator RelationshipID(string id) => new RelationshipID(int.TryParse(id?.Split(':')[id.Split(':').Length - 1], out int value) ? value : 0);
        public static explicit operator int(RelationshipID id) => id._value;
        public static bool operator ==(RelationshipID a, RelationshipID b) => a._value == b._value;
        public static bool operator !=(RelationshipID a, RelationshipID b) => a._value != b._value;
        public bool Equals(RelationshipID other) => _value == other._value;
        public override bool Equals(object obj) => obj is RelationshipID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a research task in the tree file; 0 is no record.</summary>
    public struct TaskID : IEquatable<TaskID>
    {
        private readonly int _value;

        public TaskID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator TaskID(int value) => new TaskID(value);
        public static explicit operator int(TaskID id) => id._value;
        public static bool operator ==(TaskID a, TaskID b) => a._value == b._value;
        public static bool operator !=(TaskID a, TaskID b) => a._value != b._value;
        public bool Equals(TaskID other) => _value == other._value;
        public override bool Equals(object obj) => obj is TaskID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a place in the tree file; 0 is no record.</summary>
    public struct PlaceID : IEquatable<PlaceID>
    {
        private readonly int _value;

        public PlaceID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator PlaceID(int value) => new PlaceID(value);
        public static explicit operator int(PlaceID id) => id._value;
        public static bool operator ==(PlaceID a, PlaceID b) => a._value == b._value;
        public static bool operator !=(PlaceID a, PlaceID b) => a._value != b._value;
        public bool Equals(PlaceID other) => _value == other._value;
        public override bool Equals(object obj) => obj is PlaceID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a media file in the tree file; 0 is no record.</summary>
    public struct MediaID : IEquatable<MediaID>
    {
        private readonly int _value;

        public MediaID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator MediaID(int value) => new MediaID(value);
        /// <summary>The ID of a record of the sync model (for a fact or citation "personId:id", the part after the person's); 0 when it is none.</summary>
        public static implicit operator MediaID(string id) => new MediaID(int.TryParse(id?.Split(':')[id.Split(':').Length - 1], out int value) ? value : 0);
        public static explicit operator int(MediaID id) => id._value;
        public static bool operator ==(MediaID a, MediaID b) => a._value == b._value;
        public static bool operator !=(MediaID a, MediaID b) => a._value != b._value;
        public bool Equals(MediaID other) => _value == other._value;
        public override bool Equals(object obj) => obj is MediaID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a master source or a citation in the tree file; 0 is no record.</summary>
    public struct SourceID : IEquatable<SourceID>
    {
        private readonly int _value;

        public SourceID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator SourceID(int value) => new SourceID(value);
        /// <summary>The ID of a record of the sync model (for a fact or citation "personId:id", the part after the person's); 0 when it is none.</summary>
        public static implicit operator SourceID(string id) => new SourceID(int.TryParse(id?.Split(':')[id.Split(':').Length - 1], out int value) ? value : 0);
        public static explicit operator int(SourceID id) => id._value;
        public static bool operator ==(SourceID a, SourceID b) => a._value == b._value;
        public static bool operator !=(SourceID a, SourceID b) => a._value != b._value;
        public bool Equals(SourceID other) => _value == other._value;
        public override bool Equals(object obj) => obj is SourceID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a repository in the tree file; 0 is no record.</summary>
    public struct RepositoryID : IEquatable<RepositoryID>
    {
        private readonly int _value;

        public RepositoryID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator RepositoryID(int value) => new RepositoryID(value);
        /// <summary>The ID of a record of the sync model (for a fact or citation "personId:id", the part after the person's); 0 when it is none.</summary>
        public static implicit operator RepositoryID(string id) => new RepositoryID(int.TryParse(id?.Split(':')[id.Split(':').Length - 1], out int value) ? value : 0);
        public static explicit operator int(RepositoryID id) => id._value;
        public static bool operator ==(RepositoryID a, RepositoryID b) => a._value == b._value;
        public static bool operator !=(RepositoryID a, RepositoryID b) => a._value != b._value;
        public bool Equals(RepositoryID other) => _value == other._value;
        public override bool Equals(object obj) => obj is RepositoryID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a fact in the tree file; 0 is no record.</summary>
    public struct FactID : IEquatable<FactID>
    {
        private readonly int _value;

        public FactID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator FactID(int value) => new FactID(value);
        /// <summary>The ID of a record of the sync model (for a fact or citation "personId:id", the part after the person's); 0 when it is none.</summary>
        public static implicit operator FactID(string id) => new FactID(int.TryParse(id?.Split(':')[id.Split(':').Length - 1], out int value) ? value : 0);
        public static explicit operator int(FactID id) => id._value;
        public static bool operator ==(FactID a, FactID b) => a._value == b._value;
        public static bool operator !=(FactID a, FactID b) => a._value != b._value;
        public bool Equals(FactID other) => _value == other._value;
        public override bool Equals(object obj) => obj is FactID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }

    /// <summary>The row number of a note in the tree file; 0 is no record.</summary>
    public struct NoteID : IEquatable<NoteID>
    {
        private readonly int _value;

        public NoteID(int value)
        {
            _value = value;
        }

        public bool IsValid => _value > 0;
        public static implicit operator NoteID(int value) => new NoteID(value);
        /// <summary>The ID of a record of the sync model (for a fact or citation "personId:id", the part after the person's); 0 when it is none.</summary>
        public static implicit operator NoteID(string id) => new NoteID(int.TryParse(id?.Split(':')[id.Split(':').Length - 1], out int value) ? value : 0);
        public static explicit operator int(NoteID id) => id._value;
        public static bool operator ==(NoteID a, NoteID b) => a._value == b._value;
        public static bool operator !=(NoteID a, NoteID b) => a._value != b._value;
        public bool Equals(NoteID other) => _value == other._value;
        public override bool Equals(object obj) => obj is NoteID other && Equals(other);
        public override int GetHashCode() => _value;
        public override string ToString() => _value.ToString();
    }
}
