using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The surface of one formula, built from PaintGrid's pts × pts samples. A tap on it shows the
/// value at the tapped point through UIController.
/// </summary>
public class MeshController : MonoBehaviour, IPointerClickHandler
{
    public PaintGrid formula;
    public bool isReverseNormals;

    private Mesh mesh;

    /// <summary>
    /// Sample i lies at column i % pts and row i / pts. The vertices are centred on the grid, with
    /// rows going to -Y as the lines do; two triangles a cell, wound the other way when
    /// isReverseNormals.
    /// </summary>
    public void SetMesh(float[] val, int pts, float stpx, float stpy, float w)
    {
        float h = stpy * (pts - 1);
        Vector3[] vertices = new Vector3[pts * pts];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3((i % pts) * stpx - w * 0.5f, h * 0.5f - (i / pts) * stpy, val[i]);
        }
        int[] triangles = new int[(pts - 1) * (pts - 1) * 6];
        int t = 0;
        for (int y = 0; y < pts - 1; y++)
        {
            for (int x = 0; x < pts - 1; x++)
            {
                int i = y * pts + x;
                int[] cell = isReverseNormals
                    ? new int[] { i, i + pts, i + 1, i + 1, i + pts, i + pts + 1 }
                    : new int[] { i, i + 1, i + pts, i + 1, i + pts + 1, i + pts };
                cell.CopyTo(triangles, t);
                t += 6;
            }
        }
        if (mesh == null)
        {
            mesh = new Mesh();
            GetComponent<MeshFilter>().mesh = mesh;
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
    }

    /// <summary>
    /// offset is PaintGrid's centring offset: minus the x centre in x, minus the y centre in z. The
    /// centre goes to (x centre, -y centre), so sample (X, Y) lies at (X, -Y, value) as on the lines.
    /// </summary>
    public void SetOffset(Vector3 offset)
    {
        transform.localPosition = new Vector3(-offset.x, offset.z, 0);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector3 p = transform.parent.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition);
        UIController.instance.SetPointText(p.x, -p.y, formula.CalcPoint(p.x, -p.y));
    }
}
