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

        public string Initials { get; }
        public string FullName { get; }

        public User(string id, string firstName, string lastName, string email)
        {
            // Ensure that none of the provided values are null or empty
            ArgumentException.ThrowIfNullOrEmpty(id);
            // Every value must be non-empty, which also makes the single-character Substring calls
            // below safe.
            ArgumentException.ThrowIfNullOrEmpty(firstName);
            ArgumentException.ThrowIfNullOrEmpty(lastName);
            ArgumentException.ThrowIfNullOrEmpty(email);

            Id = id;
            FirstName = firstName;
            LastName = lastName;
            Email = email;

            // Example: "Ada", "Byron" gives Initials "AB" and FullName "Ada Byron".
            Initials = FirstName.Substring(0, 1) + LastName.Substring(0, 1);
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
