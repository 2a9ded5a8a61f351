namespace IXTEVIO.Models
{
    // Layer masks
    public enum Layers
    {
        Human = 1 << 8
    }
}
