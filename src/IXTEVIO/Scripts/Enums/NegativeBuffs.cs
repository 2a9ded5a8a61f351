namespace IXTEVIO.Enums
{
    // Burn, Shock and BleedSide index the fighter's NegativeEffects (buff - 1)
    public enum NegativeBuffs
    {
        None = 0,
        Burn,
        Shock,
        BleedSide,
        BleedHead,
        FleshExplode,
        MiniShock
    }
}
