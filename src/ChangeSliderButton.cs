/*
 * Adds step to a slider on each click of this object's Button; a negative step lowers it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeSliderButton : MonoBehaviour {

    public Slider slider;
    public float step;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(ChangeValue);
    }

    void ChangeValue()
    {
        slider.value += step;
    }
}
