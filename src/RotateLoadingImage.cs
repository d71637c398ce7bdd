/*
 * Spins this element around z by speed degrees each second, scaled by frame time; a negative speed
 * turns it the other way.
 */
using UnityEngine;

public class RotateLoadingImage : MonoBehaviour {

    RectTransform r;
    Vector3 rot;
    public float speed;
	
    void Start () {
        r = GetComponent<RectTransform>();
	}

    void Update () {
        rot = r.eulerAngles;
        rot.z += speed * Time.deltaTime;
        r.eulerAngles = rot;
	}
}
