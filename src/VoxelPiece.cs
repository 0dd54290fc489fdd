/*
 * One breakable voxel that records its grid cell and owning VoxelProduct, and turns into a loose
 * physics body once it is hit or cut off. ShotByPlayer and Fall both run _PrepareToDeactive first.
 * Only ShotByPlayer then reports the cell back to the parent. The parent later polls ToStatic to
 * strip the Rigidbody once the body rests.
 */
namespace _SmashCube
{
    using UnityEngine;

    public class VoxelPiece : MonoBehaviour, IOutsideCollision
    {
        private Rigidbody _rigid;

        public Vector3Int internalPosition;

        [SerializeField]
        private VoxelProduct cachedParent;

        private bool hasFallen;

        private void OnValidate()
        {
        }

        public void SetInternalPosition(Vector3Int pos, VoxelProduct parent)
        {
            this.internalPosition = pos;
            this.cachedParent     = parent;
            this.hasFallen        = false;
        }

        public bool ShotByPlayer(float explosionForce, Vector3 point, float explosionRadius, int upwardsModifier, ForceMode forceMode)
        {
            // A piece that has already detached returns false, so a second hit neither pushes it
            // again nor removes its cell twice.
            if (this.hasFallen)
            {
                return false;
            }

            this._PrepareToDeactive();
            this._rigid?.AddExplosionForce(explosionForce, point, explosionRadius, upwardsModifier, forceMode);
            this.cachedParent.RemovePiece(this.internalPosition);

            return true;
        }

        public void Fall()
        {
            this._PrepareToDeactive();

            var pos = Random.onUnitSphere;
            // Fixing z at 1.5 puts the blast origin 1.5 units along +z with a random x/y offset,
            // so every falling piece is pushed toward -z.
            pos.z = 1.5f;
            this._rigid.AddExplosionForce(Random.Range(13f, 18f), transform.position + pos, 3.2f, 1, ForceMode.VelocityChange);
        }


        private void _PrepareToDeactive()
        {
            this._rigid = this.GetComponent<Rigidbody>();

            if (this._rigid == null)
            {
                this._rigid = this.gameObject.AddComponent<Rigidbody>();
            }

            this.gameObject.layer = LayerMask.NameToLayer(GameDefines.obsLayers[1]);
            // Reparenting to the grandparent takes the piece out from under its product, so the
            // product's own motion no longer carries it.
            this.transform.SetParent(this.transform.parent.parent);

            this.hasFallen = true;
        }

        public bool ToStatic()
        {
            if (this._rigid == null)
            {
                // No Rigidbody counts as already static, so the parent can drop it from its
                // polling list.
                return true;
            }

            if (this._rigid.IsSleeping())
            {
                Destroy(this._rigid);
                return true;
            }

            return false;
        }

        public void CollideWithOutsideDetector()
        {
            Destroy(this.gameObject, Random.Range(1.0f, 2.0f));
        }
    }
}
