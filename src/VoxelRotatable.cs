/*
 * Spins the object about a vertical axis through its VoxelProduct's bounds centre, taken once at
 * Start, at speed degrees per second.
 */
namespace _SmashCube
{
    using UnityEngine;

    public class VoxelRotatable : MonoBehaviour
    {
        [SerializeField]
        private float speed = 128;

        private Vector3 _center;

        void Start()
        {
            this._center = this.GetComponent<VoxelProduct>().Bounds.center;
        }

        float RandomSign(float value)
        {
            // The integer Random.Range(-1, 1) gives -1 or 0, and Mathf.Sign(0) is 1, so the result
            // is -value or value.
            return Mathf.Sign(Random.Range(-1, 1)) * value;
        }

        void FixedUpdate()
        {
            this.transform.RotateAround(_center, Vector3.up, speed * Time.deltaTime);
        }
    }
}
