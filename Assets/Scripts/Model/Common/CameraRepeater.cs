/*
 * Inspector-set references to the game camera, interface camera and coin target.
 */
using UnityEngine;

namespace Assets.Scripts.Model.Common
{
	public class CameraRepeater : MonoBehaviour
	{
		public Camera Camera;
		public Camera InterfaceCamera;
		public Transform CoinTarget;
	}
}
