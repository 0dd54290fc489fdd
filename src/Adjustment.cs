using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// A level's carrier for the cube: what moves the adjustment moves the linked voxel product.
    /// </summary>
    public class Adjustment : MonoBehaviour
    {
        public void Linking(GameObject voxel)
        {
            // The world pose is kept, so the cube stays where the level placed it.
            voxel.transform.SetParent(transform, true);
        }
    }
}
