/*
 * Operating system codes stored as ints starting at 1.
 */
namespace TorreRa.Models
{
    public enum OSType : int
    {
        Android = 1,
        iOS = 2,
        Windows = 3
    }
}
