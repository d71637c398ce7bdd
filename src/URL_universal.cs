using UnityEngine;
using UnityEngine.UI;

public class URL_universal : MonoBehaviour
{
    [SerializeField] private string URI_Android = string.Empty;
    [SerializeField] private string URI_iOS = string.Empty;
    [SerializeField] private string URI_WSA = string.Empty;

    /// <summary>
    /// Opens the URI_Android link set in the inspector.
    /// </summary>
    public void OpenUri()
    {
        Application.OpenURL(URI_Android);
    }
}
