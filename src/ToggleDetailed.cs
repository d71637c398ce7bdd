/*
 * Swaps views when the toggle changes: on shows every detailed object and hides single, and off
 * does the reverse. Nothing is applied until the toggle first changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleDetailed : MonoBehaviour {

    Toggle toggle;

    public GameObject[] detailed;
    public GameObject single;

	void Start () {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnChanged);
	}
	
	void OnChanged(bool b)
    {
        for (int i = 0; i < detailed.Length; i++)
        {
            detailed[i].SetActive(b);
        }
        single.SetActive(!b);
    }
}
