/*
 * Makes the camera follow a target with a smoothed offset that can be pushed downward and later
 * restored. Start saves the inspector offset, and DownOffset lowers it step by step and raises
 * IsNeedReset. ResetOffset copies the saved offset back only when that flag is set.
 */
using UnityEngine;

namespace Controllers
{
    public class CameraController : MonoBehaviour
    {
        private Vector3 startOffset;

        [field: SerializeField]
        public Transform Target { get; set; }

        [field: SerializeField]
        public Vector3 Offset { get; set; }

        [field: SerializeField]
        public float Smoothing { get; set; }

        [field: SerializeField]
        public float Speed { get; set; }

        public bool IsNeedReset { get; private set; }

        public void Start()
        {
            startOffset = new Vector3(Offset.x, Offset.y, Offset.z);
        }

        public void Update()
        {
            // Lerps by a fixed fraction each frame, so Smoothing 0.1 closes a tenth of the
            // remaining gap per frame and 1 snaps straight to the target.
            transform.position = Vector3.Lerp(transform.position, Target.position + Offset, Smoothing);
        }

        public void DownOffset()
        {
            IsNeedReset = true;
            // Distance is taken on x and y only; lowering stops once the offset is more than 5
            // units from the start, so it can pass 5 by up to one step.
            if (Vector2.Distance(startOffset, Offset) <= 5)
            {
                Offset += Vector3.down * (Speed * Time.fixedDeltaTime);
            }
        }

        public void ResetOffset()
        {
            if (IsNeedReset)
            {
                Offset = new Vector3(startOffset.x, startOffset.y, startOffset.z);
                IsNeedReset = false;
            }
        }
    }
}
