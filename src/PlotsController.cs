using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared state of all plots, reachable through the static instance: which formulas are still
/// drawing, the z range of each, and the three axes drawn in the plot space of the lines.
/// </summary>
public class PlotsController : MonoBehaviour
{
    public static PlotsController instance;

    /// <summary>
    /// Raised on every SetRunning with whether any formula is still drawing.
    /// </summary>
    public event Action<bool> onPlotsDrawing;

    public int maxTasks = 10;
    public TouchRotateTransform scaler;

    [SerializeField] private LineRenderer axisX;
    [SerializeField] private LineRenderer axisY;
    [SerializeField] private LineRenderer axisZ;

    private HashSet<string> running = new HashSet<string>();
    private Dictionary<string, Vector2> sizesZ = new Dictionary<string, Vector2>();

    private void Awake()
    {
        instance = this;
    }

    public void SetRunning(string name, bool isRunning)
    {
        if (isRunning)
        {
            running.Add(name);
        }
        else
        {
            running.Remove(name);
        }
        if (onPlotsDrawing != null)
        {
            onPlotsDrawing(running.Count > 0);
        }
    }

    public void SetSizesZ(string name, float minZ, float maxZ, float pointZ)
    {
        sizesZ[name] = new Vector2(minZ, maxZ);
        DrawAxis();
    }

    /// <summary>
    /// x over the bounds, y over the bounds mapped to -Y as the lines do, z from the lowest to the
    /// highest value held.
    /// </summary>
    public void DrawAxis()
    {
        float minZ = 0;
        float maxZ = 0;
        foreach (Vector2 size in sizesZ.Values)
        {
            minZ = Mathf.Min(minZ, size.x);
            maxZ = Mathf.Max(maxZ, size.y);
        }
        UIController ui = UIController.instance;
        SetLine(axisX, new Vector3(ui.xMin, 0, 0), new Vector3(ui.xMax, 0, 0));
        SetLine(axisY, new Vector3(0, -ui.yMin, 0), new Vector3(0, -ui.yMax, 0));
        SetLine(axisZ, new Vector3(0, 0, minZ), new Vector3(0, 0, maxZ));
    }

    private void SetLine(LineRenderer line, Vector3 from, Vector3 to)
    {
        line.positionCount = 2;
        line.SetPosition(0, from);
        line.SetPosition(1, to);
    }

    public void SetPointerInfo(bool isOn)
    {
        UIController.instance.pointClickUI.SetActive(isOn);
    }
}
