/*
 * Spins its object each frame by rotationSpeed degrees per second in relativeTo space;
 * ForcedRotation rotates by that rate times a given time.
 */
using UnityEngine;

namespace ParticleFX03 {
	public class Rotating : MonoBehaviour
	{
		public Vector3 rotationSpeed = Vector3.zero;
		public Space relativeTo = Space.Self;

		private void Update ()
		{
			transform.Rotate (rotationSpeed * Time.deltaTime, relativeTo);
		}

		public void ForcedRotation (float time)
		{
			transform.Rotate (rotationSpeed * time, relativeTo);
		}
	}
}
