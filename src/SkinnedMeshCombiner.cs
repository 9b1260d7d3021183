/*
 * Merges several skinned meshes into one skinned mesh on this object, using a single material
 * whose texture is an atlas of the source textures. Other code must call StartCombine: it totals
 * the sizes of all source meshes, concatenates bones, bind poses and re-indexed bone weights, then
 * Combine appends vertices, normals, triangles and atlas-remapped UVs, disables the source
 * renderers and adds the new SkinnedMeshRenderer. The combiner then destroys itself as a
 * component.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinnedMeshCombiner : MonoBehaviour {
	
	int vertCount;
	int normCount;
	int triCount;
	int uvCount;
	int boneCount;
	int bpCount;
	int bwCount;
	
	public List<SkinnedMeshRenderer> SMRs;
	
	public Material material;
	
	//net vars
	Transform[] bones;
	Matrix4x4[] bindPoses;
	BoneWeight[] weights;
	
	Vector3[] verts;
	Vector3[] norms;
	int[] tris;
	Vector2[] uvs;
	 
	 List<Material> mats;
	 
	 int vertOffset;
	 int normOffset;
	 int triOffset;
	 int uvOffset;
	 int meshOffset;
	
	SkinnedMeshRenderer smr;
	SkinnedMeshRenderer newSMR;
	int[] bCount;
	
	// Use this for initialization
	public void StartCombine () {
		
		// With no list set, every SkinnedMeshRenderer under this object, including its own, is
		// used; if there are none, the combiner disables itself.
		if(SMRs == null || SMRs.Count == 0) {
			SMRs = new List<SkinnedMeshRenderer>();
			SMRs.AddRange(gameObject.GetComponentsInChildren<SkinnedMeshRenderer>());
			if(SMRs.Count == 0) {
				Debug.LogError("SkinnedMeshCombiner - No SkinnedMeshRenderer's found, deactivating SkinnedMeshCombiner");
				this.enabled = false;
				return;
			}
		}
		
		if(material == null) {
			//assume all materials are the same as the first one
			material = SMRs[0].material;	
		}
		
		
		foreach(SkinnedMeshRenderer smr in SMRs) {
			vertCount += smr.sharedMesh.vertices.Length;
			normCount += smr.sharedMesh.normals.Length;
			triCount += smr.sharedMesh.triangles.Length;
			uvCount += smr.sharedMesh.uv.Length;
			boneCount += smr.bones.Length;
			bpCount += smr.sharedMesh.bindposes.Length;
			bwCount += smr.sharedMesh.boneWeights.Length;
		}
		
		bCount = new int[3];
		bones = new Transform[boneCount];
		weights = new BoneWeight[bwCount];
		bindPoses = new Matrix4x4[bpCount];

		int offset = 0;
		foreach(SkinnedMeshRenderer smr in SMRs) {
			
			for(int i = 0; i < smr.bones.Length; i++) {
				bones[bCount[0]++] = smr.bones[i];
			}
			
            for (int i = 0; i < smr.sharedMesh.boneWeights.Length; i++)
            {
				weights[bCount[1]] = smr.sharedMesh.boneWeights[i];
				
				weights[bCount[1]].boneIndex0 += offset;
				weights[bCount[1]].boneIndex1 += offset;
				weights[bCount[1]].boneIndex2 += offset;
				weights[bCount[1]].boneIndex3 += offset;

				bCount[1]++;
            }

            // offset is updated only after this renderer's weights are copied, so each renderer's
            // bone indices shift by the bone count of earlier renderers: if A has 20 bones, B's
            // boneIndex 3 becomes 23. Bind poses are appended in the same order, so they line up
            // with the bones.
            offset = bCount[0];
			for(int i = 0; i < smr.sharedMesh.bindposes.Length; i++) {
				
				bindPoses[bCount[2]] = smr.sharedMesh.bindposes[i];
				bCount[2]++;
			}
		}
		
		verts = new Vector3[vertCount];
		norms = new Vector3[normCount];
		tris = new int[triCount];
		uvs = new Vector2[uvCount];
		
		Combine();
		
		Destroy(this);
	}
	
	void Combine () {
		mats = new List<Material>();
		int i = 0;
		int[] iMats = new int[SMRs.Count];

		foreach (SkinnedMeshRenderer smr in SMRs) {

			// iMats maps each renderer to a slot in the distinct-materials list, so renderers that
			// share a material share one atlas rectangle.
			if ((iMats[i] = FindIndex(mats, smr.sharedMaterial)) < 0) {
				mats.Add(smr.sharedMaterial);
				iMats[i] = mats.Count - 1;
			}
			i++;
		}

		List<Texture2D> textures = new List<Texture2D>();
		foreach(Material mat in mats) {
			textures.Add((Texture2D) mat.mainTexture);
		}
		
		Texture2D combinedTex = new Texture2D(1024, 1024);
		// Packs each material's main texture into an atlas of at most 1024 pixels per side with no
		// padding; rects gives each texture's area in 0–1 UV space, in the order of mats.
		Rect[] rects = combinedTex.PackTextures(textures.ToArray(), 0, 1024);
		combinedTex.Compress(false);


		i = 0;
		
		foreach (SkinnedMeshRenderer smr in SMRs) {
			
			foreach(int tri in smr.sharedMesh.triangles) {
				// Triangle indices are shifted before this mesh's vertices are appended, so
				// vertOffset still equals the number of vertices from earlier meshes.
				tris[triOffset++] = tri + vertOffset;
			}
			
			foreach(Vector3 vert in smr.sharedMesh.vertices) {
				verts[vertOffset++] = vert;
			}
			
			foreach(Vector3 norm in smr.sharedMesh.normals) {
				norms[normOffset++] = norm;
			}
			
			Rect packedRect = rects[iMats[i]];
			foreach(Vector2 uv in smr.sharedMesh.uv) {
				// Maps the source UV into the texture's rectangle: with rect x 0.5 and width 0.5,
				// u 0.2 becomes 0.6.
				float u = Mathf.Lerp(packedRect.x, packedRect.width + packedRect.x, uv.x);
				float v = Mathf.Lerp(packedRect.y, packedRect.height + packedRect.y, uv.y);
				uvs[uvOffset++] = new Vector2(u, v);
			}
			meshOffset++;
			i++;
			smr.enabled = false;
		}

		combinedTex.Apply();
		
		// The material is copied, so assigning the atlas leaves the original material unchanged.
		material = new Material(material);
		material.mainTexture = combinedTex;

		//combine our meshes into one mesh
		Mesh newMesh = new Mesh();
		newMesh.name = gameObject.name;
		
		newMesh.vertices = verts;
		newMesh.normals = norms;
		newMesh.boneWeights = weights;
		newMesh.uv = uvs;
		newMesh.triangles = tris;
		newMesh.bindposes = bindPoses;

		newSMR = gameObject.AddComponent(typeof (SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		
		newSMR.sharedMesh = newMesh;
		newSMR.bones = bones;
		
		renderer.sharedMaterial = material;
		newSMR.updateWhenOffscreen = true;
	}
	
	
	private int FindIndex(List<Material> listObjs, Material anObj) {
		for (int i = 0; i < listObjs.Count; i++) {
			if (anObj == listObjs[i])
				return i;
		}
		return -1;
	}
}
