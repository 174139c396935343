/*
 * Internal two-value enum that selects ascending or descending sort order.
 */
namespace UniLinq
{
    internal enum SortDirection
    {
        Ascending,
        Descending
    }
}
