// Replaces: the GEDCOM X / FamilySearch SDK model (Gx.*), which no registry serves: the user record only.
using System.Collections.Generic;

namespace Gx.Fs
{
    /// <summary>A FamilySearch answer that holds users.</summary>
    public class FamilySearchPlatform
    {
        public List<Users.User> Users { get; set; } = new List<Users.User>();
    }
}

namespace Gx.Fs.Users
{
    /// <summary>A FamilySearch user: the tree person who is the user, and the user's names.</summary>
    public class User
    {
        public string PersonId { get; set; }

        public string DisplayName { get; set; }

        public string FullName { get; set; }

        public string FamilyName { get; set; }
    }
}
