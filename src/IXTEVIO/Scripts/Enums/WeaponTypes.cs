/*
 * Four weapon categories: melee, short, throwable and heavy objects.
 */
namespace IXTEVIO.Enums
{
    public enum WeaponTypes
    {
        MeleeWeapons,
        ShortWeapons,
        ThrowableWeapons,
        HeavyObjects
    }
}
