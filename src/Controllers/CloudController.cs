/*
 * Moves a cloud sideways at a constant speed by overwriting its Rigidbody2D velocity every fixed
 * step, which also zeroes any vertical motion.
 */
using UnityEngine;

namespace Controllers
{
    public class CloudController : MonoBehaviour
    {
        private Rigidbody2D body;

        [field: SerializeField]
        public float Speed { get; set; }

        public void Awake()
        {
            body = GetComponent<Rigidbody2D>();
        }

        public void FixedUpdate()
        {
            body.linearVelocity = new Vector2(Speed, 0);
        }
    }
}
