using UnityEngine;

namespace IXTEVIO.Models
{
    // A fighter spawns between the two points, at the start point's height
    [System.Serializable]
    public class SpawnPoints
    {
        public Transform StartPoint;
        public Transform EndPoint;
    }
}
