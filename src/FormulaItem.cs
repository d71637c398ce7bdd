using System;
using UnityEngine;

/// <summary>
/// One formula panel's saved state; UIController keeps them by panel name in formulas.json.
/// </summary>
[Serializable]
public class FormulaItem
{
    public string formula;
    public FormulaColor color = new FormulaColor();
    public bool isOpen;
    public bool isShowPlot;
}

/// <summary>
/// Plain r, g, b, a floats, so the colour serializes as a small JSON object.
/// </summary>
[Serializable]
public class FormulaColor
{
    public float r;
    public float g;
    public float b;
    public float a;

    public void SetColor(Color c)
    {
        r = c.r;
        g = c.g;
        b = c.b;
        a = c.a;
    }

    public Color GetColor()
    {
        return new Color(r, g, b, a);
    }
}
