/*
 * Toggles a settings panel through its animator's "isOn" flag, and can slide the panel's anchored
 * x toward a target over about half a second.
 */
using System.Collections;
using UnityEngine;

public class SetPanelPos : MonoBehaviour
{
    private RectTransform rect;
    private Vector2 tmpPos;

    public Animator animatorSettings;

    private void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    public void SetPos()
    {
        // Each call writes the opposite of the current flag, so calls alternate open and closed.
        animatorSettings.SetBool("isOn", !animatorSettings.GetBool("isOn"));
    }

    private IEnumerator MovePanel(float to)
    {
        Vector2 startPos = rect.anchoredPosition;
        Vector2 pos = rect.anchoredPosition;
        float currentPos = 0f;

        while (currentPos < 1f)
        {
            pos.x = Mathf.Lerp(startPos.x, to, currentPos);
            rect.anchoredPosition = pos;
            // Progress grows by twice the frame time, so the slide takes about 0.5 seconds at any
            // frame rate.
            currentPos += Time.deltaTime * 2f;
            yield return null;
        }

        //도착 좌표 도착했을 때 보정용
        pos.x = to;
        rect.anchoredPosition = pos;
    }
}
