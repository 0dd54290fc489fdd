/*
 * Prunes a voxel product's pieces by moving this object onto each piece in turn and destroying
 * pieces where no trigger contact is reported. Awake fetches the pieces from the product, and the
 * Optimize context menu runs the pass as a coroutine over physics steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace _SmashCube
{
    public class OptimizedVoxel : MonoBehaviour
    {
        [SerializeField]
        VoxelProduct product;
        [SerializeField]
        List<VoxelPiece> pieces = new List<VoxelPiece>();
        private Vector3 initialPosition;

        bool isTrigger;

        void Awake()
        {
            FetchVoxelPieces();
            initialPosition = transform.position;
        }

        public void FetchVoxelPieces()
        {
            product.FetchVoxelPieces();
            product.CalculateColliderBounds();
            pieces = product.Pieces;
        }

        [ContextMenu("Optimize")]
        public void OptimizeVoxel()
        {
            StartCoroutine(CR_Optimize());
        }

        private IEnumerator CR_Optimize()
        {
            for (int i = 0; i < pieces.Count; i++)
            {
                // The flag is cleared for each piece and set by the trigger callbacks, and three
                // physics steps pass before it is read.
                isTrigger = false;
                transform.position = pieces[i].transform.position;
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
                yield return new WaitForFixedUpdate();
                if (!isTrigger)
                {
                    Destroy(pieces[i].gameObject);
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            Debug.Log("Trigger");
            isTrigger = true;
        }

        private void OnTriggerStay(Collider other)
        {
            isTrigger = true;
        }
    }
}
