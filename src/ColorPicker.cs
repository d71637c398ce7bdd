using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Palette of swatches, each an Image with a Button among this object's children. A tap raises
/// onColorChanged with the swatch's colour and hides the picker.
/// </summary>
public class ColorPicker : MonoBehaviour
{
    public event Action<Color> onColorChanged;

    private void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Image swatch = transform.GetChild(i).GetComponent<Image>();
            Button button = transform.GetChild(i).GetComponent<Button>();
            if (swatch != null && button != null)
            {
                button.onClick.AddListener(() => PickColor(swatch.color));
            }
        }
    }

    /// <summary>
    /// Drops every subscriber, so the next one is the only one told.
    /// </summary>
    public void StopListeners()
    {
        onColorChanged = null;
    }

    private void PickColor(Color color)
    {
        if (onColorChanged != null)
        {
            onColorChanged(color);
        }
        gameObject.SetActive(false);
    }
}
