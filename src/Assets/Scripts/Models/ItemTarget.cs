namespace IXTEVIO.Models
{
    // Same values as UserProgress.Gender
    public enum ItemTarget
    {
        Female = 0,
        Male = 1
    }
}
