using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The math keyboard panel, reachable through the static instance. Its keys are wired in the scene
/// to the screen's AddText, Backspace and ResetAll; Close hands the screen's text to onEditEnd.
/// </summary>
public class MathKeyboardController : MonoBehaviour
{
    public static MathKeyboardController instance;

    public event Action<string> onEditEnd;

    [SerializeField] private InputFieldScreen screen;

    private void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public void Open(string text)
    {
        gameObject.SetActive(true);
        StartCoroutine(LoadText(text));
    }

    /// <summary>
    /// Waits a frame so that the screen's own Start has built its row and caret, then loads the
    /// text one character a piece.
    /// </summary>
    private IEnumerator LoadText(string text)
    {
        yield return null;
        screen.ResetAll();
        for (int i = 0; i < text.Length; i++)
        {
            screen.AddText(text[i].ToString());
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        if (onEditEnd != null)
        {
            onEditEnd(screen.text);
        }
    }
}
