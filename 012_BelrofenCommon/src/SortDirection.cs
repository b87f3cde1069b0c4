/*
 * Names the two sort orders; Ascending has value 0 and Descending 1.
 */
namespace Belrofen.Common
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
