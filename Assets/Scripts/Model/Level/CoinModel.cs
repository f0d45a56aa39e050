/*
 * Drives one pooled coin from its place on a road to its collection. CoinGenerator calls Activate
 * to reset it to its in-game look; StartMovementMagnet or StartMovementInterface then begins the
 * flight. Both move the coin out of its road into the level's detached set. The magnet path first
 * flies the coin to the player. Both paths then fly it on the interface camera to the coin target,
 * and on arrival it leaves the detached set and returns to its pool.
 */
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Runtime;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class CoinModel : MonoBehaviour
	{
		[HideInInspector] public PoolObject PoolObject;
		[HideInInspector] public PoolObject ParentRoad;
		[HideInInspector] public int Amount;

		public GameObject InnerMesh;
		public Rotate Rotate;
		public Material GameMaterial;
		public Material InterfaceMaterial;

		private Collider coinCollider;
		private Transform innerMeshTransform;
		private MeshRenderer innerMeshRenderer;
		private Vector3 interfacePosition;
		private Vector3 interfaceTarget;
		private Vector3 meshScale;
		private Vector3 meshPosition;
		private Transform cachedTransform;

		private HashSet<PoolObject> detachedObjects;
		private bool movingInterface;
		private bool movingMagnet;
		private PlayerController playerController;
		private Transform playerTransform;

		void Awake()
		{
			cachedTransform = transform;
			innerMeshTransform = InnerMesh.transform;
			meshScale = innerMeshTransform.localScale;
			meshPosition = innerMeshTransform.localPosition;
			innerMeshRenderer = InnerMesh.GetComponent<MeshRenderer>();
			coinCollider = collider;
			if (rigidbody && !rigidbody.isKinematic)
				Debug.Log("non kinematic rigidbody on coin: " + name);
		}

		/// <summary>
		/// Undoes any earlier flight by resetting layer, mesh scale and position, material and
		/// collider, and disables Update until a movement starts. The spin's sign flips with even
		/// odds, relative to its current value.
		/// </summary>
		public void Activate(PoolObject parentRoad, int amount)
		{
			playerController = MainModel.Instance.PlayerController;
			playerTransform = playerController.RootTransform;
			ParentRoad = parentRoad;
			Amount = amount;
			Rotate.Velocity *= (Random.value <= 0.5f ? -1 : 1);

			enabled = false;
			PoolObject.GameObject.layer = Constants.LayerPickUp;
			InnerMesh.layer = Constants.LayerPickUp;
			innerMeshTransform.localScale = meshScale;
			innerMeshTransform.localPosition = meshPosition;
			innerMeshRenderer.sharedMaterial = GameMaterial;
			coinCollider.enabled = true;
			movingInterface = false;
			movingMagnet = false;
		}

		/// <summary>
		/// Ignored while pooled or already moving, so repeated calls start only one flight; the
		/// collider is turned off before the flight.
		/// </summary>
		public void StartMovementInterface()
		{
			if (PoolObject.IsInPool || movingMagnet || movingInterface)
				return;

			enabled = true;
			coinCollider.enabled = false;
			Detach();

			MoveInterface();
		}

		public void StartMovementMagnet()
		{
			if (PoolObject.IsInPool || movingMagnet || movingInterface)
				return;

			enabled = true;
			coinCollider.enabled = false;
			Detach();

			movingMagnet = true;
			movingInterface = false;
		}

		/// <summary>
		/// Removes the coin from its road's child list and transform hierarchy, and records it in
		/// the level's detached set, which MoveInterfaceUpdate clears on arrival.
		/// </summary>
		private void Detach()
		{
			if (ParentRoad.RoadModel.Children.Remove(PoolObject) == false)
				Debug.LogError("can't remove coin from child objects");

			LevelModel levelModel = MainModel.Instance.LevelController.Model;

			PoolObject.Transform.parent = null;

			detachedObjects = levelModel.DetachedObjects;
			if (detachedObjects.Add(PoolObject) == false)
				Debug.LogError("can't add coin to detached objects");
		}

		/// <summary>
		/// Maps the world position to a screen point with the main camera and back to world with
		/// the interface camera, so the flight starts where the coin appeared on screen. Both the
		/// start and the target use z = -5 times the UI camera's scale, and the mesh shrinks to a
		/// fifth of its size.
		/// </summary>
		private void MoveInterface()
		{
			PoolObject.GameObject.layer = Constants.LayerInterface;
			InnerMesh.layer = Constants.LayerInterface;
			innerMeshRenderer.sharedMaterial = InterfaceMaterial;

			CameraRepeater cameraRepeater = MainModel.Instance.CameraRepeater;
			Vector3 screenPoint = cameraRepeater.Camera.WorldToScreenPoint(transform.position);
			interfacePosition = cameraRepeater.InterfaceCamera.ScreenToWorldPoint(screenPoint);
			interfaceTarget = cameraRepeater.CoinTarget.position;
			interfaceTarget.z = -5 * UICamera.currentCamera.transform.lossyScale.z;
			interfacePosition.z = -5 * UICamera.currentCamera.transform.lossyScale.z;
			cachedTransform.position = interfacePosition;

			innerMeshTransform.localScale = meshScale * 0.2f;
			innerMeshTransform.localPosition = meshPosition * 0.2f;

			movingMagnet = false;
			movingInterface = true;
		}

		public void Update()
		{
			if (PoolObject.IsInPool)
				return;

			if (movingInterface)
				MoveInterfaceUpdate();
			else if (movingMagnet)
				MoveMagnetUpdate();
		}

		/// <summary>
		/// Moves at 35 units per second toward the point (HorizontalOffset, 1.5, 0) rotated by the
		/// player's rotation; within 0.1 units it switches to the interface flight.
		/// </summary>
		private void MoveMagnetUpdate()
		{
			Vector3 target = playerTransform.rotation * new Vector3(playerController.HorizontalOffset, 1.5f, 0);
			cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, target, 35.0f * Time.deltaTime);
			if (Vector3.SqrMagnitude(cachedTransform.position - target) <= 0.01f)
				MoveInterface();
		}

		/// <summary>
		/// Lerping by 7.5 * deltaTime covers that fraction of the remaining gap each frame, so the
		/// approach slows; the coin is released once it is within 0.01 units.
		/// </summary>
		private void MoveInterfaceUpdate()
		{
			Vector3 position = Vector3.Lerp(cachedTransform.position, interfaceTarget, 7.5f * Time.deltaTime);
			cachedTransform.position = position;

			if (Vector3.SqrMagnitude(position - interfaceTarget) > 0.0001f)
				return;

			// cleanup coin
			enabled = false;
			detachedObjects.Remove(PoolObject);
			PoolObject.ReturnToPool(false);
		}
	}
}
