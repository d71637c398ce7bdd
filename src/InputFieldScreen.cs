/*
 * Builds a formula field from separate Text objects, one per inserted string, laid out left to
 * right, with a blinking caret that tapping a symbol moves. AddText inserts at the caret and moves
 * the caret past the new Text, Backspace removes the one before it, and ResetAll clears all. text
 * joins the symbols in order, and caretPosition turns the caret's symbol index into a character
 * index. Start must run first, as it creates the layout parent and the caret the other calls use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputFieldCaret : MonoBehaviour
{
    /// <summary>
    /// Number of symbol Texts to the left of the caret, from 0 up to the symbol count.
    /// </summary>
    int _caretPos;
    public int position { get { return _caretPos; } }
    RectTransform _caret;
    bool isCaretBlink;

    void Awake()
    {
        InitCaret();
    }

    void OnDisable()
    {
        isCaretBlink = false;
    }

    void OnEnable()
    {
        if (_caret != null)
        {
            StartCoroutine(CaretBlinking());
        }
    }

    /// <summary>
    /// Puts the caret at the right edge of r, or at its left edge when isBefore is set, and records
    /// the symbol count to its left; e.g. a symbol at sibling index 2 gives position 3 after it and
    /// 2 before it.
    /// </summary>
    public void SetCaretAfterRect(RectTransform r, bool isBefore = false)
    {
        if (isBefore)
        {
            _caret.anchoredPosition = new Vector2(r.anchoredPosition.x - _caret.sizeDelta.x, _caret.anchoredPosition.y);
        }
        else
        {
            _caret.anchoredPosition = new Vector2(r.anchoredPosition.x + r.sizeDelta.x, _caret.anchoredPosition.y);
        }
        _caretPos = r.transform.GetSiblingIndex() + (isBefore ? -1 : 0) + 1;
    }

    public void SetCaretToZero()
    {
        _caret.anchoredPosition = new Vector2(0, _caret.anchoredPosition.y);
        _caretPos = 0;
    }

    void InitCaret()
    {
        if (_caret == null)
        {
            var img = gameObject.AddComponent<Image>();
            var texture = new Texture2D(2, 2);
            texture.SetPixels(0, 0, 2, 2, new Color[] { Color.white, Color.white, Color.white, Color.white });
            texture.Apply();
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            img.sprite = sprite;
            img.transform.localScale = Vector3.one;
            //setting up layout element
            var le = img.gameObject.AddComponent<LayoutElement>();
            // ignoreLayout keeps any layout group on the parent from moving the caret, so only
            // SetCaretAfterRect positions it.
            le.ignoreLayout = true;
            //getting rectTransform and setting up all params
            var rect = img.rectTransform;
            rect.anchoredPosition = Vector2.zero;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.up;
            rect.offsetMin = Vector2.up * 10;
            rect.offsetMax = Vector2.down * 10;
            rect.pivot = Vector2.one * 0.5f;
            // Anchored to the parent's left edge and stretched vertically, the caret ends up 4
            // units wide and as tall as the parent.
            rect.sizeDelta = new Vector2(4, 0);
            _caret = rect;
            StartCoroutine(CaretBlinking());
        }
    }

    /// <summary>
    /// Shows the bar for 0.3 s and hides it for 0.3 s until isCaretBlink is cleared, which
    /// OnDisable does.
    /// </summary>
    IEnumerator CaretBlinking()
    {
        var imgCaret = _caret.GetComponent<Image>();
        Color cnormal = Color.white;
        Color chide = Color.white; chide.a = 0;
        WaitForSeconds delay = new WaitForSeconds(0.3f);
        isCaretBlink = true;
        while (isCaretBlink)
        {
            yield return delay;
            imgCaret.color = cnormal;
            yield return delay;
            imgCaret.color = chide;
        }
    }
}

public class InputFieldScreen : MonoBehaviour
{
    InputFieldCaret _caret;

    /// <summary>
    /// One Text per inserted string, kept in the same order as their siblings under the Texts
    /// object, so the caret position doubles as a list index.
    /// </summary>
    List<Text> _list = new List<Text>();
    public string text
    {
        get
        {
            string result = string.Empty;
            for (int i = 0; i < _list.Count; ++i)
            {
                result += _list[i].text;
            }
            return result;
        }
    }

    /// <summary>
    /// Sums the lengths of the symbols left of the caret; e.g. symbols "sin", "(", "x" with the
    /// caret at 2 give 4.
    /// </summary>
    public int caretPosition
    {
        get
        {
            int result = 0;
            for (int i = 0; i < _caret.position; i++)
            {
                result += _list[i].text.Length;
            }
            return result;
        }
    }

    public Font font;
    public int size = 40;
    public Color colorDefault = Color.white;
    struct SymbolText
    {
        public int id;
        public Text text;
    }
    Text _textPrefab;
    RectTransform _parentText;

    void Start()
    {
        _AddLayout();
        _caret = InitCaret();
    }

    InputFieldCaret InitCaret()
    {
        var objcaret = new GameObject("caret");
        objcaret.transform.parent = transform;
        return objcaret.AddComponent<InputFieldCaret>();
    }

    void _AddLayout()
    {
        var layout = new GameObject("Texts").AddComponent<HorizontalLayoutGroup>();
        layout.transform.SetParent(transform);
        var rectText = layout.GetComponent<RectTransform>();
        var rect = GetComponent<RectTransform>();
        rectText.anchorMax = rect.anchorMax;
        rectText.anchorMin = rect.anchorMin;
        rectText.anchoredPosition = Vector2.zero;
        rectText.offsetMin = Vector2.zero;
        rectText.offsetMax = Vector2.zero;
        rectText.localScale = Vector3.one;
        _parentText = rectText;
        layout.childControlWidth = true;
        layout.childControlHeight = true;
        layout.childForceExpandHeight = true;
        layout.childForceExpandWidth = false;
        layout.childAlignment = TextAnchor.MiddleLeft;
    }

    /// <summary>
    /// Clones a lazily built, inactive Text template into the Texts container and gives the clone a
    /// pointer-down handler that moves the caret.
    /// </summary>
    Text _GetTextPrefab()
    {
        if (_textPrefab == null)
        {
            _textPrefab = new GameObject("txt").AddComponent<Text>();
            _textPrefab.fontSize = size;
            _textPrefab.font = font;
            _textPrefab.supportRichText = false;
            _textPrefab.alignment = TextAnchor.MiddleCenter;
            _textPrefab.rectTransform.pivot = Vector2.up * 0.5f;
            _textPrefab.gameObject.SetActive(false);
        }

        var tx = Instantiate(_textPrefab, _parentText.transform);
        tx.gameObject.SetActive(true);
        tx.transform.localScale = Vector3.one;
        var trigger = tx.gameObject.AddComponent<EventTrigger>(); //событие, когда нажали на символ - перемещаем каретку
        var triggerObject = new EventTrigger.Entry();
        triggerObject.eventID = EventTriggerType.PointerDown;
        triggerObject.callback.AddListener((e) =>
        {
            // The pivot sits on the symbol's left edge, so this tests whether the press fell in
            // its right half (caret after it) or its left half (caret before it).
            if (Input.mousePosition.x > tx.rectTransform.position.x + (tx.rectTransform.sizeDelta.x * 0.5f))
            {
                _caret.SetCaretAfterRect(tx.rectTransform);
            }
            else
            {
                _caret.SetCaretAfterRect(tx.rectTransform, true);
            }
        });
        trigger.triggers.Add(triggerObject);
        return tx;
    }
    public void AddText(string text)
    {
        AddText(text, colorDefault);
    }

    public void AddText(string text, Color color)
    {
        var txt = _GetTextPrefab();
        txt.gameObject.name = text;
        txt.transform.parent = _parentText.transform;
        txt.transform.SetSiblingIndex(_caret.position);

        txt.text = text;
        txt.color = color;
        // Forces a layout pass so the new Text already has its laid-out position and size when the
        // caret reads them.
        Canvas.ForceUpdateCanvases();
        _list.Insert(_caret.position, txt);
        _caret.SetCaretAfterRect(txt.rectTransform);
    }

    /// <summary>
    /// Removes the symbol just left of the caret; with the caret at 0 there is nothing to remove.
    /// </summary>
    public void Backspace()
    {
        if(_caret.position == 0)
        {
            return;
        }
        var _caretPosition = _caret.position;
        var go = _list[_caretPosition - 1].gameObject;
        // The caret moves to the removed symbol's left edge before the list shrinks, so its index
        // drops by one; e.g. position 3 becomes 2.
        _caret.SetCaretAfterRect(_list[_caretPosition - 1].rectTransform, true);
        _list.RemoveAt(_caretPosition - 1);
        Destroy(go);
    }

    public void ResetAll()
    {
        for (int i = 0; i < _list.Count; i++)
        {
            DestroyImmediate(_list[i].gameObject);
        }
        _list.Clear();
        _caret.SetCaretToZero();
        Canvas.ForceUpdateCanvases();
    }

    IEnumerator DoOnNextFrame(System.Action a)
    {
        yield return null;
        a();
    }
}
