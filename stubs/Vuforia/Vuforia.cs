// Stand-in for the Vuforia AR SDK, not the SDK itself: a marker's tracking status, which the camera's
// stand-in (the example, a test) sets.
using UnityEngine;

namespace Vuforia
{
    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, NOT_FOUND, NO_POSE, LIMITED, TRACKED, EXTENDED_TRACKED }

        public Status CurrentStatus { get; set; } = Status.NOT_FOUND;
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
    }
}
