/*
 * Subscribes OnChanged to each text edit of this object's InputField, but only if that field and a
 * PaintGrid in the scene both exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckChangedValue : MonoBehaviour {

    PaintGrid painter;

    void Start()
    {
        painter = FindObjectOfType<PaintGrid>();
        InputField input = GetComponent<InputField>();
        if (input != null && painter != null)
        {
            input.onValueChanged.AddListener(OnChanged);   
        }
    }

    void OnChanged(string s)
    {
    }

}
