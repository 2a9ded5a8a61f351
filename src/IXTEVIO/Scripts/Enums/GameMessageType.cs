namespace IXTEVIO.Enums
{
    // Which fields a NetGameMessage carries; sent as a short
    [System.Flags]
    public enum GameMessageType : short
    {
        DEFAULT = 0,
        GROUNDED_ONLY = 1 << 0,
        NEGATIVE_BUFF_ONLY = 1 << 1,
        POSITION_ONLY = 1 << 2,
        VELOCITY_ONLY = 1 << 3,
        SPEED_ONLY = 1 << 4,
        FACING_DIR_ONLY = 1 << 5,
        HP_ONLY = 1 << 6,
        COMBO_ONLY = 1 << 7,
        RPC = 1 << 8
    }
}
