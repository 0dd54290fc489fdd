/*
 * Holds obstacle prefabs that level building matches against obstacle ids.
 */
using UnityEngine;

namespace _SmashCube
{
    public class ObstacleGroup : MonoBehaviour
    {
        public GameObject[] obstacles;
    }
}
