/*
 * Builds a width-by-height grid of vertices spanning -1 to 1 on both axes and splits each cell
 * into two triangles, filling the Mesh owned by the base class. Update compares the size against
 * the last one it saw and rebuilds when either dimension differs; the remembered size starts at 0,
 * so the first Update always rebuilds.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[ExecuteInEditMode]
public class C4PostProcessScreenAlignedPlane : C4PostProcessScreenMesh
{
    /// <summary>
    /// The lower bound of 2 keeps width - 1 and height - 1 nonzero, so the position division below
    /// is defined.
    /// </summary>
    [Range(2, 160)]
    public int width = 80;
    [Range(2, 90)]
    public int height = 45;
    int previousWidth, previousHeight;


    protected override void updateMesh()
    {
        Mesh _mesh = Mesh;
        _mesh.Clear();
        Vector3[] pos = new Vector3[width * height];
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                pos[i + width * j] = new Vector3((float)i / (float)(width - 1) - 0.5f , (float)j / (float)(height - 1) - 0.5f);
				pos[i + width * j]*=2;
            }
        }

        int[] index = new int[(width - 1) * (height - 1) * 6];
        for (int i = 0; i < width - 1; ++i)
        {
            for (int j = 0; j < height - 1; ++j)
            {
                // Cell (i, j) gives triangles (i,j),(i,j+1),(i+1,j+1) and (i,j),(i+1,j+1),(i+1,j);
                // at 80 by 45 that is 79 * 44 * 6 = 20856 indices.
                index[i * 6 + (width - 1) * 6 * j] = i + width * j;
                index[i * 6 + (width - 1) * 6 * j + 1] = i + width * (j + 1);
                index[i * 6 + (width - 1) * 6 * j + 2] = i + 1 + width * (j + 1);
                index[i * 6 + (width - 1) * 6 * j + 3] = index[i * 6 + (width - 1) * 6 * j];
                index[i * 6 + (width - 1) * 6 * j + 4] = index[i * 6 + (width - 1) * 6 * j + 2];
                index[i * 6 + (width - 1) * 6 * j + 5] = index[i * 6 + (width - 1) * 6 * j] + 1;
            }
        }
        _mesh.vertices = pos;
        _mesh.triangles = index;
    }

    void Update()
    {
        if (width != previousWidth || height != previousHeight)
        {
            updateMesh();
        }
        previousWidth = width;
        previousHeight = height;
    }

}
