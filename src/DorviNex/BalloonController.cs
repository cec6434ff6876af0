using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// The balloon tied to the player: it floats above the body it is joined to until it is
    /// disconnected, then it stays or flies away.
    /// </summary>
    public class BalloonController : MonoBehaviour
    {
        public Rigidbody jointTo;
        // Position relative to the joined body
        public Vector3 offset = new Vector3(0f, 1.5f, 0f);
        // Rise speed after a fly-away disconnect
        public float flySpeed = 3f;

        private bool _flyAway;

        void LateUpdate()
        {
            if (jointTo != null)
            {
                transform.position = jointTo.transform.position + offset;
            }
            else if (_flyAway)
            {
                transform.position += Vector3.up * flySpeed * Time.deltaTime;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        // Lets go of the body; with flyAway the balloon rises from here on
        public void Disconnect(bool flyAway)
        {
            jointTo = null;
            _flyAway = flyAway;
        }
    }
}
