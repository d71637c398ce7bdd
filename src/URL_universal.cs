using UnityEngine;
using UnityEngine.UI;

public class URL_universal : MonoBehaviour
{
    [SerializeField] private string URI_Android = string.Empty;
    [SerializeField] private string URI_iOS = string.Empty;
    [SerializeField] private string URI_WSA = string.Empty;

    /// <summary>
    /// Opens the link set in the inspector for the platform built for: URI_iOS on iOS, URI_WSA on
    /// the Windows Store, URI_Android otherwise.
    /// </summary>
    public void OpenUri()
    {
#if UNITY_IOS
        Application.OpenURL(URI_iOS);
#elif UNITY_WSA
        Application.OpenURL(URI_WSA);
#else
        Application.OpenURL(URI_Android);
#endif
    }
}
