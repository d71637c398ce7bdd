/*
 * Stores the rotation speed of a TouchRotateTransform under the "scrollSpeed" PlayerPrefs key and,
 * on Awake, restores it into both the rotator and this slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderScrollSpeed : MonoBehaviour {

    [SerializeField]
    TouchRotateTransform trt;

    void Awake()
    {
        trt.rotateSpeed = speed;
        GetComponent<Slider>().value = speed;
    }

    public void OnChanded(float value)
    {
        speed = value;
    }

    float speed
    {
        get
        {
            // With nothing stored, the rotator's current speed is the default.
            return PlayerPrefs.GetFloat("scrollSpeed", trt.rotateSpeed);
        }
        set
        {
            PlayerPrefs.SetFloat("scrollSpeed", value);
            trt.rotateSpeed = value;
        }
    }
}
