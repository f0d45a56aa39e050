/*
 * On every enable, sets a random whole-degree yaw from 0 to 358.
 */
using UnityEngine;

namespace Assets.Scripts.Helper
{
	public class RotateOnce : MonoBehaviour
	{
		private void OnEnable()
		{
			transform.localEulerAngles = new Vector3(0f, Random.Range(0, 359), 0f);
		}
	}
}
