/*
 * Links child sliders named SliderMin and SliderMax with two input fields, keeping min at least 1
 * below max and mirroring values both ways. Start hides the object unless isOnByDefault is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderMinMax : MonoBehaviour {

    Slider _sliderMin;
    Slider _sliderMax;
    public InputField _inputMin;
    public InputField _inputMax;

    public bool isOnByDefault;

	void Start () {
        _sliderMin = transform.Find("SliderMin").GetComponent<Slider>();
        _sliderMax = transform.Find("SliderMax").GetComponent<Slider>();
        _sliderMin.onValueChanged.AddListener(OnChangedMin);
        _sliderMax.onValueChanged.AddListener(OnChangedMax);
        _inputMin.onEndEdit.AddListener(OnChangedMinText);
        _inputMax.onEndEdit.AddListener(OnChangedMaxText);
        gameObject.SetActive(isOnByDefault);
	}

    void OnChangedMin(float value)
    {
        if(value > (_sliderMax.value - 1))
        {
            // Setting the value here raises this handler again with the clamped value; e.g. max 5
            // and min dragged to 7 leaves min at 4.
            _sliderMin.value = _sliderMax.value - 1;
        }
        _inputMin.text = _sliderMin.value == 0 ? "0" : _sliderMin.value.ToString("#.##");
    }

    void OnChangedMax(float value)
    {
        if(value < (_sliderMin.value + 1))
        {
            _sliderMax.value = _sliderMin.value + 1;
        }
        _inputMax.text = _sliderMax.value == 0 ? "0" : _sliderMax.value.ToString("#.##");
    }

    void OnChangedMinText(string value)
    {
        int i;
        if(int.TryParse(value, out i))
        {
            // Clamping to max lets min equal max for a moment; OnChangedMin then pulls it to max
            // minus 1, so typing 5 with max 5 shows 4.
            if(i > _sliderMax.value)
            {
                i = (int)_sliderMax.value;
            }
            _sliderMin.value = i;
        }
    }

    void OnChangedMaxText(string value)
    {
        int i;
        if (int.TryParse(value, out i))
        {
            if (i < _sliderMin.value)
            {
                i = (int)_sliderMin.value;
            }
            _sliderMax.value = i;
        }
    }
}
