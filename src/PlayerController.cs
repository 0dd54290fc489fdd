using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// Turns a drag on the screen into a throw: the aim line is drawn while the button is held, and on release a
    /// ball flies along it and on past its end, blowing pieces off the cube where it hits.
    /// </summary>
    [RequireComponent(typeof(AimLine))]
    public class PlayerController : MonoBehaviour
    {
        public static event Action<int> e_ProjectileNumberChanged = delegate { };
        public static event Action<int> SetDataPlayer = delegate { };
        public static event Action<bool> FiringProjectile = delegate { };

        [Header("References")]
        public CameraController camController;
        [SerializeField] private GameObject projectile;

        [Header("Throw Configuration")]
        [Tooltip("Depth in front of the camera at which the drag is read")]
        [SerializeField] private float drawDepth = 1;
        [SerializeField] private float projectileSpeed = 20;
        [SerializeField] private float flyOnDistance = 30;
        [SerializeField] private float hitRadius = 0.3f;
        [SerializeField] private float explosionForce = 10;
        [SerializeField] private float explosionRadius = 1.5f;
        [SerializeField] private float loseDelay = 2;

        private AimLine aimLine;
        private Camera cam;
        private Transform target;
        private int bulletAmount;
        private int bulletLeft;
        private bool isFlying;

        void Awake()
        {
            aimLine = GetComponent<AimLine>();
            cam = camController.GetComponent<Camera>();
        }

        public void SetData(Vector3 position, Quaternion rotation, int bulletAmount, Transform target)
        {
            transform.position = position;
            transform.rotation = rotation;
            this.bulletAmount = bulletAmount;
            this.target = target;
            SetDataPlayer(bulletAmount);
        }

        public void SetBulletUseForRound()
        {
            bulletLeft = bulletAmount;
            e_ProjectileNumberChanged(bulletLeft);
        }

        void Update()
        {
            if (GameManager.Instance.GameState != GameState.Playing || GameManager.Instance.IsLockIngameInteraction
                || isFlying || bulletLeft <= 0)
            {
                return;
            }

            var mouse = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                aimLine.Clean();
            }

            if (Input.GetMouseButton(0))
            {
                aimLine.Draw(cam.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, drawDepth)), mouse);
            }

            Vector3 first = Vector3.zero, center = Vector3.zero;
            if (Input.GetMouseButtonUp(0) && aimLine.GetValidLine(ref first, ref center))
            {
                StartCoroutine(CR_Fire());
            }
        }

        /// <summary>
        /// One ball a throw. It follows the world points and then the last direction for flyOnDistance; when no
        /// ball is left, the round is lost after loseDelay unless the cube was won first.
        /// </summary>
        private IEnumerator CR_Fire()
        {
            aimLine.Spawn(cam, target.position);
            var path = new List<Vector3>(aimLine.worldPoints);
            var last = path[path.Count - 1];
            var direction = path.Count > 1 ? last - path[path.Count - 2] : last - cam.transform.position;
            path.Add(last + direction.normalized * flyOnDistance);

            isFlying = true;
            bulletLeft--;
            FiringProjectile(true);
            e_ProjectileNumberChanged(bulletLeft);
            var ball = Instantiate(projectile, path[0], Quaternion.identity).transform;
            ball.gameObject.SetActive(true);
            camController.FollowTarget(ball);

            bool hit = false;
            for (int i = 1; i < path.Count && !hit; i++)
            {
                while (!hit && Vector3.Distance(ball.position, path[i]) > 0)
                {
                    ball.position = Vector3.MoveTowards(ball.position, path[i], projectileSpeed * Time.deltaTime);
                    hit = Explode(ball.position);
                    yield return null;
                }
            }

            if (!hit)
            {
                camController.StopFollowTarget();
            }

            Destroy(ball.gameObject);
            isFlying = false;
            FiringProjectile(false);
            if (bulletLeft == 0)
            {
                yield return new WaitForSeconds(loseDelay);
                GameManager.Instance.Finish(false);
            }
        }

        /// <summary>A hit is a piece still on the cube within hitRadius; every piece within explosionRadius is shot.</summary>
        private bool Explode(Vector3 point)
        {
            int cubeLayer = LayerMask.NameToLayer(GameDefines.obsLayers[0]);
            if (!Array.Exists(Physics.OverlapSphere(point, hitRadius), c => c.gameObject.layer == cubeLayer && c.GetComponent<VoxelPiece>() != null))
            {
                return false;
            }

            foreach (var item in Physics.OverlapSphere(point, explosionRadius))
            {
                item.GetComponent<VoxelPiece>()?.ShotByPlayer(explosionForce, point, explosionRadius, 1, ForceMode.VelocityChange);
            }

            GameManager.Instance.ShakeCamera();
            GameManager.Instance.DoSlowMotion();
            camController.DoWideView();
            return true;
        }
    }
}
