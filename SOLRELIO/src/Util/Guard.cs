/*
 * Throws ArgumentNullException for a null argument and, for a collection, ArgumentException when
 * it holds no items; the given name becomes the exception's parameter name.
 */
using System;
using System.Collections;

namespace SOLRELIO.Util
{
    /// <summary>Argument checks that throw when an argument is missing.</summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void CollectionNotNullOrEmpty(ICollection collection, string name)
        {
            ArgumentNotNull(collection, name);
            // Null is checked first, so Count is never read on null.
            if (collection.Count == 0)
            {
                throw new ArgumentException("The collection is empty.", name);
            }
        }
    }
}
