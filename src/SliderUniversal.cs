/*
 * Sets four range sliders from this one: value v makes both minimums -v and both maximums v, so 5
 * gives -5 to 5. It then asks UIController to recalculate its step.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderUniversal : MonoBehaviour {

    public InputField _inputMinX;
    public InputField _inputMinY;
    public InputField _inputMaxX;
    public InputField _inputMaxY;

    public Slider minx;
    public Slider miny;
    public Slider maxx;
    public Slider maxy;

    void Start () {
        GetComponent<Slider>().onValueChanged.AddListener(OnChanged);
    }

    void OnChanged(float value)
    {
        minx.value = -value;
        maxx.value = value;

        miny.value = -value;
        maxy.value = value;
        UIController.instance.RecalculateStep();
    }
}
