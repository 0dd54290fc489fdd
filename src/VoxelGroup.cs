/*
 * Holds voxel product prefabs that level building picks by name.
 */
using UnityEngine;

namespace _SmashCube
{
    public class VoxelGroup : MonoBehaviour
    {
        public VoxelProduct[] voxelProducts;
    }
}
