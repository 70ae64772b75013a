using System.Collections.Generic;
using System.Linq;

namespace PELDEBEX.ServerCluster.Common
{
    /// <summary>
    /// Helpers shared across the server cluster
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Two nulls are equal, one null is not; otherwise the same items in the same order
        /// </summary>
        public static bool IsListEqual<T>( IList< T > list1, IList< T > list2 )
        {
            if ( list1 == null || list2 == null )
            {
                return list1 == list2;
            }

            return list1.SequenceEqual( list2 );
        }
    }
}
