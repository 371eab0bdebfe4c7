/*
 * Scrolls the object toward negative z at speed units per second, snapping back to its starting z
 * once it reaches zLoop.
 */
using UnityEngine;

namespace Ixritra {
	public class Background : MonoBehaviour {
		[SerializeField]int zLoop;
		[SerializeField]float speed;

		float original;

		void Start () {
			original = transform.position.z;
		}

		void Update () {
			transform.position -= new Vector3(0f, 0f, Time.deltaTime * speed);

			if (transform.position.z <= zLoop) {
				transform.position = new Vector3 (transform.position.x, transform.position.y, original);
			}
		}
	}
}
