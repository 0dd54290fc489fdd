/*
 * Keeps a Rigidbody moving at constant speed and reflects it off whatever it hits, staying in the
 * XY plane.
 */
using UnityEngine;

namespace _SmashCube
{
    public class PingPongVoxel : MonoBehaviour
    {
        [SerializeField]
        private float speed = 3;
        [SerializeField]
        private Vector3 initialVelocity = new Vector3(-0.7f, -1, 0);
        [SerializeField]
        private float bounciness = 0.5f;
        Rigidbody _rigid;
        Vector3 lastVelocity;

        private void Awake()
        {
            _rigid = GetComponent<Rigidbody>();
        }

        private void OnEnable()
        {
            _rigid.velocity = initialVelocity * speed;
        }

        void OnValidate()
        {
            // Normalized in the editor, so speed alone sets the launch magnitude.
            initialVelocity.Normalize();
        }

        private void FixedUpdate()
        {
            _rigid.velocity = _rigid.velocity.normalized * speed;
            // Saved each physics step so the bounce uses the heading from before the contact.
            lastVelocity = _rigid.velocity;
        }


        private void OnCollisionEnter(Collision col)
        {
            Vector3 normal = Vector3.zero;

            foreach (var item in col.contacts)
            {
                normal += item.normal;
            }
            normal.Normalize();

            var v = lastVelocity.normalized;

            // Reflects the incoming direction about the averaged contact normal: (0,-1,0) against
            // a floor normal of (0,1,0) gives (0,1,0), then z is zeroed and speed is restored.
            Vector3 bounceVelocity = bounciness * (-2 * Vector3.Dot(v, normal) * normal + v);
            bounceVelocity.z = 0;
            _rigid.velocity = bounceVelocity.normalized * speed;
        }
    }
}
