namespace OblaDor.Maui.Core.Extensions
{
    /// <summary>
    /// Null-aware equality check.
    /// </summary>
    public static class ObjectExtensions
	{
        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise the first value's Equals decides.
        /// </summary>
        public static bool AreEqual(this object? s1, object? s2)
        {
            // Equal only if both are null
            if(s1 == null && s2 == null)
            {
                return true;
            }

            // Now, make sure neither one is null
            if(s1 != null && s2 != null)
            {
                return s1.Equals(s2);
            }

            return false;
		}
	}
}
