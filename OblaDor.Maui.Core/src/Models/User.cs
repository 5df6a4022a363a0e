namespace OblaDor.Maui.Core.Models
{
    /// <summary>
    /// Immutable signed-in user. Equality depends only on Id.
    /// </summary>
    public class User
    {
        public string Id { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string Email { get; }

        public string Type { get; }

        public string Initials { get; }
        public string FullName { get; }

        public User(string id, string firstName, string lastName, string email)
            : this(id, firstName, lastName, email, string.Empty)
        {
        }

        public User(string id, string firstName, string lastName, string email, string type)
        {
            // The id must not be null or empty; the other values may be empty (a missing claim)
            // but not null.
            ArgumentException.ThrowIfNullOrEmpty(id);
            ArgumentNullException.ThrowIfNull(firstName);
            ArgumentNullException.ThrowIfNull(lastName);
            ArgumentNullException.ThrowIfNull(email);
            ArgumentNullException.ThrowIfNull(type);

            Id = id;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Type = type;

            // Example: "Ada", "Byron" gives Initials "AB" and FullName "Ada Byron"; an empty name
            // adds no initial.
            Initials = FirstName[..Math.Min(1, FirstName.Length)] + LastName[..Math.Min(1, LastName.Length)];
            FullName = FirstName + " " + LastName;
        }

        public override bool Equals(object? obj)
        {
            if (obj is not User user)
            {
                return false;
            }

            // Ordinal comparison of Id only, so the same Id with a different name or email is
            // still equal.
            return user.Id.Equals(Id);
        }

        public override int GetHashCode()
        {
            // Must stay in step with Equals, so it hashes only the Id.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return $"Id: {Id} FirstName: {FirstName} LastName: {LastName} Email: {Email}";
        }
    }
}
