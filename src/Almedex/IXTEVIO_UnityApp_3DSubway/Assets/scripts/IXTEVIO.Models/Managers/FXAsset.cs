namespace IXTEVIO.Models
{
    // An effect prefab and how many copies FXManager preloads
    [System.Serializable]
    public class FXAsset
    {
        public FXItem Prefab;
        public int Count = 1;
    }
}
