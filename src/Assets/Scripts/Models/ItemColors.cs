/*
 * Item colour flags, one bit each; Colors combines several, and None means the item has no colour
 * variants.
 */
namespace IXTEVIO.Models
{
    [System.Flags]
    public enum ItemColors
    {
        None = 0,
        Black = 1 << 0,
        Blue = 1 << 1,
        Green = 1 << 2,
        Orange = 1 << 3,
        Purple = 1 << 4,
        Red = 1 << 5,
        White = 1 << 6,
        Yellow = 1 << 7,
        Rainbow = 1 << 8
    }
}
