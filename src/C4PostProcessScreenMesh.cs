/*
 * Base for components that own a lazily built screen mesh, filled by the subclass's updateMesh,
 * and a fixed two-triangle quad over -1..1; both meshes are destroyed on disable.
 */
using UnityEngine;
public abstract class C4PostProcessScreenMesh : MonoBehaviour
{

	Mesh _mesh;
	
	public Mesh Mesh
	{
		get
		{
			if (!_mesh)
			{
				// _mesh is assigned before updateMesh runs, so a subclass that reads Mesh inside
				// updateMesh gets this mesh back without recursing.
				_mesh = new Mesh();
				updateMesh();
			}
			return _mesh;
		}
	}

	Mesh _minimumMesh;

	public Mesh MinimumMesh
	{
		get
		{
			if (!_minimumMesh)
			{
				_minimumMesh = new Mesh();
				_minimumMesh.Clear();
				Vector3[] pos = new Vector3[4];
				pos[0] = new Vector3(-1f, -1f);
				pos[1] = new Vector3(-1f, 1f);
				pos[2] = new Vector3(1f, 1f);
				pos[3] = new Vector3(1f, -1f);

				int[] index = new int[] {
					0,1,2,0,2,3
				};
				_minimumMesh.vertices = pos;
				_minimumMesh.triangles = index;
			}
			return _minimumMesh;
		}
	}

	protected abstract void updateMesh();

	private void OnDisable()
	{
		DestroyImmediate(Mesh);
		DestroyImmediate(MinimumMesh);
	}
}
