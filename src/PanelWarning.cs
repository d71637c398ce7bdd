/*
 * Shows a one-button message panel: ShowInfo activates it and sets the header and text, and the
 * button hides it and raises onClickOk.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelWarning : MonoBehaviour {

    public event Action onClickOk;

    [SerializeField]
    Text _textHeader;
    [SerializeField]
    Text _textInfo;
    [SerializeField]
    Button _buttonClick;

    void Start () {
        _buttonClick.onClick.AddListener(OnClickOk);
	}

    public void ShowInfo(string header, string info)
    {
        gameObject.SetActive(true);
        _textHeader.text = header;
        _textInfo.text = info;
    }

    void OnClickOk()
    {
        // Hiding comes first, so an onClickOk handler can call ShowInfo again and leave the panel
        // visible.
        gameObject.SetActive(false);
        if(onClickOk != null)
        {
            onClickOk();
        }
    }
}
