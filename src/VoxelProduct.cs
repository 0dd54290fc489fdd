/*
 * Tracks a voxel model's pieces in a 3D grid and decides which ones fall once a piece is shot.
 * RemovePiece marks the hit cell, then starts a one-frame-deferred flood fill from the root cells.
 * Every piece the flood fill does not reach is dropped by CR_FallMatrix, which works in batches.
 * Pieces with live Rigidbodies are polled once per second until they sleep. The fill also updates
 * the percentage label and ends the game when nothing stays connected.
 */
namespace _SmashCube
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Per-cell state: isStick means connected to the roots, and it also serves as the
    /// not-yet-visited mark during the flood fill; hasFallen stops a piece from being dropped
    /// twice.
    /// </summary>
    public class PieceInfo
    {
        public VoxelPiece piece;
        public bool       isStick;
        public bool       hasFallen;

        public PieceInfo(VoxelPiece piece)
        {
            this.piece = piece;

            this.isStick   = true;
            this.hasFallen = false;
        }
    }

    public class VoxelProduct : MonoBehaviour
    {
        [Header("This Product Children")]
        [SerializeField]
        private List<VoxelPiece> pieces = new List<VoxelPiece>();

        public List<VoxelPiece> Pieces
        {
            get
            {
                return pieces;
            }

            private set
            {
                this.pieces = value;
            }
        }

        [SerializeField]
        private VoxelPieceLeft pieceLeftUI;

        /// <summary>
        /// Grid cells the flood fill starts from; each one must hold a piece, because
        /// CheckConnected indexes them without a null check.
        /// </summary>
        [SerializeField]
        private List<Vector3Int> root;

        [Header("Configuration")]
        [SerializeField]
        private Bounds bounds;

        public Bounds Bounds
        {
            get
            {
                return this.bounds;
            }

            private set
            {
                this.bounds = value;
            }
        }

        /// <summary>
        /// Indexed [x][y][z] by each piece's internalPosition; cells without a piece stay null.
        /// </summary>
        private PieceInfo[][][] matrix;

        [Header("Voxel Configuration")]
        [SerializeField]
        private int xLength;

        [SerializeField]
        private int yLength;

        [SerializeField]
        private int zLength;

        private           int  total;
        private           int  pieceLeft;
        private           bool checkingConnected;
        private           bool checkingVoxelSleeping;
        private           bool isFallingMatrix;
        private           bool waitingForFallMatrix;
        /// <summary>
        /// Pieces whose Rigidbody is still awake; checkVoxelSleeping drains this list.
        /// </summary>
        private readonly  List<VoxelPiece> hasRigids = new List<VoxelPiece>();

        void Awake()
        {
            if (this.Pieces.Count == 0)
            {
                this.Pieces = new List<VoxelPiece>(this.GetComponentsInChildren<VoxelPiece>());
            }

            this.StartCoroutine(this._FetchMatrix());

            // Clamped to at least 1 so the percentage division in CheckConnected never divides by
            // zero.
            this.total = Mathf.Max(this.Pieces.Count, 1);

            this.CalculateColliderBounds();
        }

        void OnEnable()
        {
            pieceLeft = total;
        }

        [ContextMenu("Fetch Voxel Pieces")]
        public void FetchVoxelPieces()
        {
            this.Pieces.Clear();

            this.Pieces = new List<VoxelPiece>(this.GetComponentsInChildren<VoxelPiece>());
            this.total  = this.Pieces.Count;

            this.CalculateColliderBounds();
        }

        [ContextMenu("Calculate bounds")]
        public void CalculateColliderBounds()
        {
            // The box starts as a zero-size point at the product's position, so it always contains
            // that point even if the pieces lie elsewhere.
            this.bounds = new Bounds(transform.position, Vector3.zero);

            for (int i = 0; i < this.Pieces.Count; i++)
            {
                // Each piece needs a MeshRenderer; its world-space bounds are merged into the box.
                this.bounds.Encapsulate(this.Pieces[i].GetComponent<MeshRenderer>().bounds);
            }
        }

        public void SetLayer()
        {
            this.FetchVoxelPieces();

            for (int i = 0; i < this.Pieces.Count; i++)
            {
                // Intact pieces get the first obstacle layer, while detached pieces get the second
                // in VoxelPiece.
                this.Pieces[i].gameObject.layer = LayerMask.NameToLayer(GameDefines.obsLayers[0]);
            }
        }

        public void SetXYZ(int x, int y, int z)
        {
            this.xLength = x;
            this.yLength = y;
            this.zLength = z;
        }

        private IEnumerator _FetchMatrix()
        {
            // Waiting one frame means the grid size and each internalPosition are read after the
            // first frame's Awake and Start calls.
            yield return null;

            this.matrix = new PieceInfo[xLength][][];

            for (int x = 0; x < xLength; x++)
            {
                this.matrix[x] = new PieceInfo[yLength][];

                for (int y = 0; y < yLength; y++)
                {
                    this.matrix[x][y] = new PieceInfo[zLength];
                }
            }

            for (int i = 0; i < this.Pieces.Count; i++)
            {
                var p   = new PieceInfo(this.Pieces[i]);
                var pos = this.Pieces[i].internalPosition;

                // Every internalPosition must lie inside xLength × yLength × zLength, or this
                // indexing throws.
                this.matrix[pos.x][pos.y][pos.z] = p;
            }
        }

        private IEnumerator CheckConnected()
        {
            // A call made while a pass is pending is dropped, not queued, unlike CR_FallMatrix.
            if (this.checkingConnected)
            {
                yield break;
            }

            this.checkingConnected = true;

            // The deferral lets every removal made in the same frame be handled by one pass.
            yield return null;

            var dirs  = GameDefines.VectorList;
            var queue = new Queue<Vector3Int>();
            var list  = new List<Vector3Int>();

            for (int i = 0; i < this.root.Count; i++)
            {
                // Clearing isStick at enqueue time keeps a cell from entering the queue twice; the
                // removed piece already has isStick false, so it is never reached.
                if (this.matrix[this.root[i].x][this.root[i].y][this.root[i].z].isStick)
                {
                    queue.Enqueue(this.root[i]);
                    this.matrix[root[i].x][root[i].y][root[i].z].isStick = false;
                }
            }

            while (queue.Count != 0)
            {
                var cell = queue.Dequeue();

                list.Add(cell);
                for (int i = 0; i < dirs.Count; i++)
                {
                    var here = cell + dirs[i];
                    // The Vector3Int converts implicitly to the Vector3 parameter of _CheckInside.
                    if (this._CheckInside(here)
                        && this.matrix[here.x][here.y][here.z] != null
                        && this.matrix[here.x][here.y][here.z].isStick)
                    {
                        queue.Enqueue(here);
                        this.matrix[here.x][here.y][here.z].isStick = false;
                    }
                }
            }

            // After the fill every visited cell has isStick false, so all cells are reset and only
            // the reached ones are set back to true.
            this._ClearMatrix();

            //map fall vs root
            for (int i = 0; i < list.Count; i++)
            {
                matrix[list[i].x][list[i].y][list[i].z].isStick = true;
            }

            // Cells left with isStick false and hasFallen false are exactly the pieces that just
            // lost their connection.
            this.FallMatrix();

            // The game finishes only on the pass where the count drops from nonzero to zero;
            // pieceLeft is reset to total in OnEnable.
            if (this.pieceLeft != 0 && list.Count == 0)
            {
                GameManager.Instance.Finish(true);
            }

            this.pieceLeft = list.Count;
            // Example: with total 200 and 50 cells still reached, the label gets 0.25 and shows
            // 25%.
            this.pieceLeftUI?.SetPieceLeft((float)list.Count / this.total);

            this.checkingConnected = false;
        }

        private IEnumerator checkVoxelSleeping()
        {
            if (this.checkingVoxelSleeping)
            {
                yield break;
            }

            // checkingVoxelSleeping is only set after this 0.1-second wait.
            yield return new WaitForSeconds(0.1f);

            this.checkingVoxelSleeping = true;

            var checkingRate = new WaitForSeconds(1.0f);

            while (this.hasRigids.Count > 0)
            {
                // Iterating backwards keeps the indices valid while entries are removed.
                for (int i = this.hasRigids.Count - 1; i >= 0; i--)
                {
                    if (this.hasRigids[i].ToStatic())
                    {
                        this.hasRigids.RemoveAt(i);
                    }
                }

                yield return checkingRate;
            }

            this.checkingVoxelSleeping = false;
        }

        public void FallMatrix()
        {
            this.StartCoroutine(this.CR_FallMatrix());
        }

        private IEnumerator CR_FallMatrix()
        {
            // A request made during a running pass is recorded and served by one rerun afterwards;
            // several such requests collapse into that single rerun.
            if (this.isFallingMatrix)
            {
                this.waitingForFallMatrix = true;
                yield break;
            }

            this.isFallingMatrix = true;

            int count = 0;
            for (int i = 0; i < xLength; i++)
            {
                for (int j = 0; j < yLength; j++)
                {
                    for (int k = 0; k < zLength; k++)
                    {
                        if (matrix[i][j][k] != null && !matrix[i][j][k].isStick
                            && !matrix[i][j][k].hasFallen)
                        {
                            this.matrix[i][j][k].piece.Fall();
                            this.matrix[i][j][k].hasFallen = true;
                            this.hasRigids.Add(matrix[i][j][k].piece);

                            // Yields one frame after every 50th fall. Example: 120 loose pieces
                            // are spread over three frames, with pauses after 50 and 100.
                            if (++count % 50 == 0)
                            {
                                yield return null;
                            }
                        }
                    }
                }
            }

            this.isFallingMatrix = false;

            this.StartCoroutine(this.checkVoxelSleeping());

            if (this.waitingForFallMatrix)
            {
                this.waitingForFallMatrix = false;
                // The rerun catches cells that a newer CheckConnected pass cut off while this pass
                // was running.
                this.StartCoroutine(this.CR_FallMatrix());
            }
        }

        public void RemovePiece(Vector3Int internalPos)
        {
            // The matrix must already be built by _FetchMatrix, and this cell must hold a piece.
            var p = this.matrix[internalPos.x][internalPos.y][internalPos.z];
            p.isStick     = false;
            p.hasFallen   = true;
            hasRigids.Add(p.piece);
            this.StartCoroutine(this.checkVoxelSleeping());
            this.StartCoroutine(this.CheckConnected());
        }

        private bool _CheckInside(Vector3 here)
        {
            if (here.x < 0 || here.y < 0 || here.z < 0 || here.x >= xLength || here.y >= yLength || here.z >= zLength)
            {
                return false;
            }

            return true;
        }

        private void _ClearMatrix()
        {
            for (int i = 0; i < this.xLength; i++)
            {
                for (int j = 0; j < yLength; j++)
                {
                    for (int k = 0; k < zLength; k++)
                    {
                        if (this.matrix[i][j][k] != null)
                        {
                            this.matrix[i][j][k].isStick = false;
                        }
                    }
                }
            }
        }
    }
}
