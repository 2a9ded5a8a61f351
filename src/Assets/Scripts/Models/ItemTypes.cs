namespace IXTEVIO.Models
{
    // In the order of the equiped item lists
    public enum ItemTypes
    {
        Hat,
        Hair,
        Face,
        Glasses,
        EyeBrows,
        Eyes,
        Nose,
        Mouth,
        Shirt,
        Gloves,
        Bottom,
        Socks,
        Shoes,
        Mask
    }
}
