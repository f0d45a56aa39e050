/*
 * Merges the meshes of this object's enabled child renderers into skinned meshes, one per shared
 * material, and disables the original renderers. Each source mesh is recorded with its transform
 * relative to this object and with the nearest BlockBones up its hierarchy. The meshes are grouped
 * by material and handed to MeshCombineUtility.Combine. The combine runs once, in Start.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Model.Level;
using UnityEngine;

namespace Assets.Scripts.Helper
{
public class CombineChildren : MonoBehaviour
{
	public bool TieWeights;

    // Use this for initialization
    private void Start()
    {
        var filters = GetComponentsInChildren(typeof(MeshFilter));
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		var materialToMesh = new Dictionary<Material, List<MeshCombineUtility.MeshInstance>>();

        for (var i = 0; i < filters.Length; i++)
		{
			var filter = (MeshFilter)filters[i];
			var curRenderer = filter.renderer;
			var instance = new MeshCombineUtility.MeshInstance(){mesh = filter.sharedMesh};
            if (curRenderer == null || !curRenderer.enabled || instance.mesh == null)
                continue;
			
			// The combiner's world-to-local matrix times the child's local-to-world matrix maps
			// the child mesh into this object's space.
			instance.transform = myTransform * filter.transform.localToWorldMatrix;
			instance.objectTransform = filter.transform;
			instance.bones = FindBones(filter.gameObject);

			var materials = curRenderer.sharedMaterials;
            for (var m = 0; m < materials.Length; m++)
			{
				// Materials beyond the mesh's sub-mesh count reuse the last sub-mesh, so three
				// materials on two sub-meshes give indices 0, 1, 1.
				instance.subMeshIndex = Math.Min(m, instance.mesh.subMeshCount - 1);

				List<MeshCombineUtility.MeshInstance> instances;
				if (!materialToMesh.TryGetValue(materials[m], out instances))
					materialToMesh.Add(materials[m], instances = new List<MeshCombineUtility.MeshInstance>());
				instances.Add(instance);
			}

			curRenderer.enabled = false;
        }

		foreach (var meshes in materialToMesh)
		{
			var combine = meshes.Value.ToArray();

			// A single material uses this object's own SkinnedMeshRenderer, added if absent;
			// several materials, or an object that already has another renderer, get one child
			// object each.
			if (materialToMesh.Count == 1 && (!renderer || renderer is SkinnedMeshRenderer))
			{
				if (!GetComponent(typeof(SkinnedMeshRenderer)))
				    gameObject.AddComponent<SkinnedMeshRenderer>();
				var skin = (SkinnedMeshRenderer)renderer;
				// TieWeights picks two bone influences per vertex instead of one, and it is also
				// passed to Combine.
				skin.quality = TieWeights ? SkinQuality.Bone2 : SkinQuality.Bone1;
				skin.sharedMesh = MeshCombineUtility.Combine(combine, skin, transform, TieWeights);
				skin.sharedMaterial = meshes.Key;
			    skin.enabled = true;
			}
			else
			{
				var skinObject = new GameObject("Combined Skinned Mesh");
				skinObject.transform.parent = transform;
				var skin = skinObject.AddComponent<SkinnedMeshRenderer>();
				
				skin.quality = TieWeights ? SkinQuality.Bone2 : SkinQuality.Bone1;
				skin.sharedMesh = MeshCombineUtility.Combine(combine, skin, transform, TieWeights);
				skin.sharedMaterial = meshes.Key;
				skin.enabled = true;
			}
		}
    }

    /// <summary>
    /// Walks up the parents until one carries BlockBones, and returns null if none does.
    /// </summary>
    private static BlockBones FindBones(GameObject gameObject)
    {
		var bones = gameObject.GetComponent<BlockBones>();
		if (bones)
			return bones;
		return gameObject.transform.parent != null ? FindBones(gameObject.transform.parent.gameObject) : null;
    }
}
}
