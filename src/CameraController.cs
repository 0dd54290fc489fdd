/*
 * Moves the camera in LateUpdate according to a state: trailing the player, chasing a followed
 * target, or pulling back for a timed wide view, while a coroutine shake runs on its own.
 * FollowTarget, StopFollowTarget and DoWideView switch the state, and Follow falls back to Playing
 * once the target is gone. All states share one SmoothDamp velocity, so motion carries over across
 * a state change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace _SmashCube
{
    public class CameraController : MonoBehaviour
    {
        [SerializeField] private float shakeDuration = 0.1f;
        [SerializeField] private float shakeAmount = 0.2f;
        [SerializeField] private float decreaseFactor = 0.3f;
        [Header("Shaking config")]
        Vector3 originLocalPos;

        [Header("Target offset")]
        [SerializeField]
        private Vector3 distanceFollowingOffset = new Vector3(0, 0.2f, -1.5f);
        [SerializeField]
        private CameraState state;

        [SerializeField]
        private Vector3 distanceStayingOffset = new Vector3(0, 0.2f, -1.5f);

        [Header("References")]
        [SerializeField]
        private Transform player = null;

        private Transform target = null;

        private Vector3 initialRotation;
        [SerializeField]
        private Vector3 rotateOffset = new Vector3(25, 0, 0);

        private Vector3 initialPosition;

        private bool isShaking;
        private Vector3 positionVelocity;
        private Vector3 rotationVelocity;

        void Start()
        {
            initialRotation = transform.eulerAngles;
        }

        public void ShakeCamera()
        {
            StartCoroutine(Shake());
        }

        /// <summary>
        /// Unless a shake is running, jolts the camera by up to shakeAmount each frame for shakeDuration, run
        /// down at decreaseFactor, then puts it back.
        /// </summary>
        IEnumerator Shake()
        {
            if (isShaking) yield break;
            isShaking = true;
            originLocalPos = transform.localPosition;
            // The countdown shrinks by deltaTime times decreaseFactor, so with 0.1 and 0.3 the
            // shake lasts about 0.33 seconds.
            for (float left = shakeDuration; left > 0; left -= Time.deltaTime * decreaseFactor)
            {
                transform.localPosition = originLocalPos + Random.onUnitSphere * Random.Range(0f, shakeAmount);
                yield return null;
            }

            transform.localPosition = originLocalPos;
            isShaking = false;
        }

        private void LateUpdate()
        {

            if (state == CameraState.Playing)
            {
                // Trails the player at the staying offset and eases the tilt back to the rotation
                // recorded in Start.
                transform.position = Vector3.SmoothDamp(transform.position, player.position + distanceStayingOffset, ref positionVelocity, 0.3f);
                transform.rotation = Quaternion.Euler(Vector3.SmoothDamp(transform.rotation.eulerAngles, initialRotation, ref rotationVelocity, 1));
            }
            if (state == CameraState.Follow)
            {
                // A destroyed target also compares equal to null here, which hands control back to
                // Playing.
                if (target != null)
                {
                    // The camera advances only while the followed spot stays ahead of the player
                    // in z; otherwise it stops moving without leaving Follow.
                    if (target.position.z + distanceFollowingOffset.z > player.position.z)
                    {
                        transform.position = Vector3.SmoothDamp(transform.position, target.position + distanceFollowingOffset, ref positionVelocity, 0.3f);
                    }
                }
                else state = CameraState.Playing;
            }
            else if (state == CameraState.VoxelView)
            {
                // Backs toward the spot 10 units behind where DoWideView was called and tilts
                // toward rotateOffset until wideViewRate seconds have passed.
                transform.position = Vector3.SmoothDamp(transform.position, wideViewPosition, ref positionVelocity, 0.5f);
                transform.rotation = Quaternion.Euler(Vector3.SmoothDamp(transform.rotation.eulerAngles, rotateOffset, ref rotationVelocity, 1));
                if (wideViewTime < Time.time)
                {
                    state = CameraState.Playing;
                }
            }
        }

        public void FollowTarget(Transform target)
        {
            this.target = target;
            state = CameraState.Follow;
        }

        public void StopFollowTarget()
        {
            target = null;
            state = CameraState.Playing;
        }

        float wideViewRate = 1.5f;
        private Vector3 wideViewPosition;
        private float wideViewTime;

        public void DoWideView()
        {
            // Only an active follow can switch to the wide view.
            if (state != CameraState.Follow) return;

            state = CameraState.VoxelView;
            wideViewPosition = transform.position - (transform.forward * 10);
            wideViewTime = Time.time + wideViewRate;
        }
    }
}
