/*
 * Keeps a group of UI controls in step with one integer typed into this object's InputField. When
 * editing ends, the text is parsed, and anything unparsable becomes 0. While checkIsOn is active,
 * the value then goes to a slider, to fields that show it and to fields that show its negation.
 * The ChangeValue overloads step the field's number by a given amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeInputValue : MonoBehaviour {

    InputField input;
    int value;

    public GameObject checkIsOn;
    public Slider sliderToSet;
    public InputField[] inputsPositive;
    public InputField[] inputsNegative;
    public int sliderMod;

	void Start () {
        input = GetComponent<InputField>();
        input.onEndEdit.AddListener(OnValueChanged);
	}

    /// <summary>
    /// Example: "3" with sliderMod 2 sets the slider to 6, positive fields to "3", negative fields
    /// to "-3", and "03" in this field is rewritten as "3".
    /// </summary>
    void OnValueChanged(string val)
    {
        if (int.TryParse(val, out value))
        {
            
        }
        else
        {
            value = 0;
            input.text = "0";
        }
        
        if(checkIsOn.activeInHierarchy)
        {
            if(sliderToSet.value != value * sliderMod)
            {
                sliderToSet.value = (float)value * sliderMod;
            }

            for (int i = 0; i < inputsPositive.Length; i++)
            {
                if(inputsPositive[i].text != value.ToString())
                {
                    inputsPositive[i].text = value.ToString();
                }
            }
            for (int i = 0; i < inputsNegative.Length; i++)
            {
                if (inputsNegative[i].text != (-value).ToString())
                {
                    inputsNegative[i].text = (-value).ToString();
                }
            }

            input.text = value.ToString();
        }
    }

    public void ChangeValue(float toAdd)
    {
        float val = 0;
        if(float.TryParse(input.text, out val))
        {
            val += toAdd;
            input.text = val.ToString();
        }
    }

    public void ChangeValue(int toAdd)
    {
        int val = 0;
        // Text such as "2.5" fails to parse here and is left unchanged, while the float overload
        // turns it into a new number.
        if (int.TryParse(input.text, out val))
        {
            val += toAdd;
            input.text = val.ToString();
        }
    }
}
