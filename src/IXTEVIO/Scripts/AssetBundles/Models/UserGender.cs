/*
 * Integer gender codes, with female as 0 and male as 1.
 */
namespace IXTEVIO.Models
{
    // Values of UserProgress.Gender
    public static class UserGender
    {
        public const int Female = 0;
        public const int Male = 1;
    }
}
