/*
 * Central singleton for the plotting screen. It reads the axis bounds and step from input fields,
 * keeps formula items in a dictionary saved as JSON under the app's persistent data path, and
 * spawns one formula panel per stored key. Awake sets the static instance, reloads formulas and
 * computes the step; Start then spawns panels and reapplies the saved background color. Per-plot
 * offsets are reduced to one centering offset that a coroutine eases the line parent toward.
 * WaitAnimation merges overlapping animation requests into a single onAnimationPlayed true/false
 * pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.IO;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Once the dictionary holds this many items, the add button is hidden.
    /// </summary>
    private const int FORMULAS_MAX_COUNT = 4;
    private const string SAVEFILE = "formulas.json";
    private const float ANIMATION_TIME = 0.5f;
    /// <summary>
    /// Assigned in Awake, so the last instance to run Awake is the one other scripts reach.
    /// </summary>
    public static UIController instance;

    [SerializeField] private Camera cameraMain;

    [SerializeField] private Text MaxX;
    [SerializeField] private Text MaxY;
    [SerializeField] private Text MinX;
    [SerializeField] private Text MinY;
    [SerializeField] private Slider sliderStep;
    [SerializeField] private InputField TextStepC;
    [SerializeField] private GameObject loadingImage;
    [SerializeField] private GameObject addFormulaButton;

    /// <summary>
    /// These objects are forced active during SetColors because FindObjectsOfType skips inactive
    /// objects; each one's previous active state is restored afterwards.
    /// </summary>
    [SerializeField] private GameObject[] hiddenColoredObjs;

    public event Action<bool> onColoringMode;
    public event Action onSomethingChanged;
    public event Action<bool> onAnimationPlayed;

    [SerializeField] private Transform scrollContent;
    [SerializeField] private GameObject formulaPrefab;
    [SerializeField] private Transform lineParent;
    [SerializeField] private ColorPicker _colorPicker;
    [SerializeField] private GameObject panelExit;
    public GameObject panelGetFull;
    [SerializeField] private Color[] plotColors;

    /// <summary>
    /// A new formula item picks its expression at random from this pool.
    /// </summary>
    private string[] frmls = new string[]{
                "sin(cos(x+y))",
                "sin(x^2+y^2)*0.2",
                "sqrt(sin(x)+cos(y))",
                "sin(cos(x*y)*sin(x-y))",
                "sin(sqrt(x*y))*3",
                "sin(x^2-y^2)*0.5",
                "2*sin(x)+cos(y)",
                "sqrt(x*sin(y))"
        };

    private float _step;
    private float _xMax;
    private float _yMax;
    private float _xMin;
    private float _yMin;

    public float step { get { return _step; } }
    public float xMin { get { return _xMin; } }
    public float xMax { get { return _xMax; } }
    public float yMin { get { return _yMin; } }
    public float yMax { get { return _yMax; } }
    public ColorPicker colorPicker { get { return _colorPicker; } }

    /// <summary>
    /// Formula items keyed by panel name. formulaItem and formulaItemSet rewrite the save file
    /// after each change they make.
    /// </summary>
    private Dictionary<string, FormulaItem> formulas;

    private int _counterWorkingPlots;

    /// <summary>
    /// Index into plotColors for the next new formula. It is persisted under colorCounter, so
    /// colors keep cycling across sessions.
    /// </summary>
    private int _colorCounter;

    private bool _isSomethingChanged;

    /// <summary>
    /// While true, only the running WaitAnimation coroutine counts down; later calls only extend
    /// _waitingAnimTime.
    /// </summary>
    private bool _lockAnimationWaiting;
    private float _waitingAnimTime;

    /// <summary>
    /// Per-plot offsets keyed by name, which UpdOffset reduces to a single centering offset.
    /// </summary>
    private Dictionary<string, Vector3> _offsets = new Dictionary<string, Vector3>();
    /// <summary>
    /// True while a SettingOffset coroutine is easing the line parent, so later calls only change
    /// its target.
    /// </summary>
    private bool lockSettingOffset;
    private Vector3 _offset;
    public Vector3 offset { get { return _offset; } }

    public GameObject pointClickUI;
    public Text pointClickCoordText;
    public Text pointClickCoordValue;
    public Material matSph;

    /// <summary>
    /// Returns the item stored under name, or creates, stores and saves a new one with a random
    /// formula and the next palette color. Example with four plotColors: a counter of 3 picks color
    /// 3, becomes 4, is saved as 4, then wraps to 0 in memory. The check at the top handles that
    /// saved 4 when it is loaded on the next run.
    /// </summary>
    public FormulaItem formulaItem(string name)
    {
        if (formulas.ContainsKey(name))
        {
            return formulas[name];
        }
        else
        {
            FormulaItem result = new FormulaItem();
            if (_colorCounter >= plotColors.Length)
            {
                _colorCounter = 0;
            }
            result.formula = frmls[UnityEngine.Random.Range(0, frmls.Length)];
            result.color.SetColor(plotColors[_colorCounter]);
            _colorCounter++;
            PlayerPrefs.SetInt("colorCounter", _colorCounter);
            if (_colorCounter >= plotColors.Length)
            {
                _colorCounter = 0;
            }
            result.isOpen = true;
            result.isShowPlot = true;
            formulas.Add(name, result);
            SaveFormulas(formulas);
            addFormulaButton.SetActive(formulas.Count < FORMULAS_MAX_COUNT);
            return result;
        }
    }

    /// <summary>
    /// Shows the upsell panel unless DontShowGetFull has set notifyGetFull to 0; the flag defaults
    /// to 1.
    /// </summary>
    public void ShowPanelGetFull()
    {
        if (PlayerPrefs.GetInt("notifyGetFull", 1) == 1)
        {
            panelGetFull.SetActive(true);
        }
    }

    public void HideGetFull()
    {
        panelGetFull.SetActive(false);
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public void DontShowGetFull()
    {
        PlayerPrefs.SetInt("notifyGetFull", 0);
        PlotsController.instance.SetPointerInfo(false);
    }

    /// <summary>
    /// Replaces or adds the item under name, or removes it when fi is null, then refreshes the add
    /// button and rewrites the save file. A null fi for an unknown name changes nothing but still
    /// saves.
    /// </summary>
    public void formulaItemSet(string name, FormulaItem fi)
    {
        if (formulas.ContainsKey(name))
        {
            if (fi != null)
            {
                formulas[name] = fi;
            }
            else
            {
                formulas.Remove(name);
            }
        }
        else
        {
            if (fi != null)
            {
                formulas.Add(name, fi);
            }
        }
        addFormulaButton.SetActive(formulas.Count < FORMULAS_MAX_COUNT);
        SaveFormulas(formulas);
    }

    private void Awake()
    {
        instance = this;
        _colorCounter = PlayerPrefs.GetInt("colorCounter", 0);
        formulas = new Dictionary<string, FormulaItem>();
        ReadFormulas();
        RecalculateStep();
        // RecalculateStep sets this flag, so it is cleared here to keep the initial values from
        // counting as a user change.
        _isSomethingChanged = false;
    }

    /// <summary>
    /// Falls back to an empty dictionary when the file is missing or deserializes to null. A
    /// malformed file makes JsonConvert throw.
    /// </summary>
    private void ReadFormulas()
    {
        formulas = new Dictionary<string, FormulaItem>();
        if (File.Exists(Application.persistentDataPath + "/" + SAVEFILE))
        {
            string textJson = File.ReadAllText(Application.persistentDataPath + "/" + SAVEFILE);
            Dictionary<string, FormulaItem> fm = JsonConvert.DeserializeObject<Dictionary<string, FormulaItem>>(textJson);
            if (fm != null)
            {
                formulas = fm;
            }
        }
    }

    private void SaveFormulas(Dictionary<string, FormulaItem> formulas)
    {
        File.WriteAllText(Application.persistentDataPath + "/" + SAVEFILE, JsonConvert.SerializeObject(formulas));
    }

    /// <summary>
    /// Panels are named after the saved keys. When nothing is saved, a single panel with a
    /// generated name is spawned instead.
    /// </summary>
    private void Start()
    {
        PlotsController.instance.onPlotsDrawing += OnPlotsRunningChanged;
        if (formulas.Count > 0)
        {
            // Keys are copied into a list so the loop indexes a fixed snapshot.
            List<string> name = new List<string>(formulas.Keys);
            for (int i = 0; i < formulas.Count; i++)
            {
                SpawnPanel(name[i]);
            }
        }
        else
        {
            SpawnPanel();
        }
        SetColors();

        // CheckRateUs returns early while Time.time is below 30 s, so it normally does nothing
        // when called here at launch.
        CheckFirstPopup();
        
        CheckRateUs();
    }

    private void Update()
    {
        // Escape, which is also the Android back button, toggles the exit panel.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            panelExit.SetActive(!panelExit.activeInHierarchy);
        }
    }

    public void SetPointText(float coordinateX, float coordinateY, float value)
    {
        pointClickUI.SetActive(true);
        pointClickCoordText.text = coordinateX + ", " + coordinateY;
        pointClickCoordValue.text = value.ToString();
    }

    /// <summary>
    /// This parameterless overload hides the point readout.
    /// </summary>
    public void SetPointText()
    {
        pointClickUI.SetActive(false);
    }

    private void OnPlotsRunningChanged(bool isRunning)
    {
        loadingImage.SetActive(isRunning);
    }

    public void DelOffset(string name)
    {
        if (_offsets.ContainsKey(name))
        {
            _offsets.Remove(name);
        }
        UpdOffset();
    }

    public void SetOffset(string name, Vector3 offset)
    {
        if (_offsets.ContainsKey(name))
        {
            _offsets[name] = offset;
        }
        else
        {
            _offsets.Add(name, offset);
        }
        UpdOffset();
    }

    /// <summary>
    /// Takes the per-axis minimum and maximum over all stored offsets and targets their midpoint,
    /// with y negated. Example: offsets (0,2,0) and (4,6,2) give the midpoint (2,4,1), so the
    /// target is (2,-4,1). With no offsets the target is zero.
    /// </summary>
    private void UpdOffset()
    {
        _offset = Vector3.zero;
        Vector3 max, min = Vector3.zero;
        if (_offsets.Count != 0)
        {
            min.x = _offsets.Aggregate((l, r) => l.Value.x < r.Value.x ? l : r).Value.x;
            min.y = _offsets.Aggregate((l, r) => l.Value.y < r.Value.y ? l : r).Value.y;
            min.z = _offsets.Aggregate((l, r) => l.Value.z < r.Value.z ? l : r).Value.z;
            max.x = _offsets.Aggregate((l, r) => l.Value.x > r.Value.x ? l : r).Value.x;
            max.y = _offsets.Aggregate((l, r) => l.Value.y > r.Value.y ? l : r).Value.y;
            max.z = _offsets.Aggregate((l, r) => l.Value.z > r.Value.z ? l : r).Value.z;
            _offset = (max + min) / 2;
            _offset.y *= -1;
        }
        else
        {
            _offset = Vector3.zero;
        }
        // A coroutine starts on every call, but SettingOffset exits at once while another one is
        // running; the running one reads the updated _offset each frame.
        StartCoroutine(SettingOffset());
    }

    private IEnumerator SettingOffset()
    {
        if (!lockSettingOffset)
        {
            lockSettingOffset = true;
            while (Vector3.Distance(lineParent.localPosition, _offset) > 0.01f)
            {
                // Each frame covers a fraction of 0.1 + 0.3 × deltaTime of the remaining distance,
                // about 0.105 at 60 fps. Each step also keeps the animation window open for 0.3 s.
                lineParent.localPosition = Vector3.Lerp(lineParent.localPosition, _offset, Time.deltaTime * 0.3f + 0.1f);
                OnAnimation(0.3f);
                yield return null;
            }
            // Snaps to the exact target once within 0.01, so no residual error is left.
            lineParent.localPosition = _offset;
            lockSettingOffset = false;
        }
    }

    /// <summary>
    /// Listeners are notified and the axes redrawn only if the step or bounds changed since the
    /// last close.
    /// </summary>
    public void OnSettingClosed()
    {
        if (_isSomethingChanged)
        {
            if (onSomethingChanged != null)
            {
                onSomethingChanged();
            }
            PlotsController.instance.DrawAxis();
        }
        _isSomethingChanged = false;
    }

    public void SpawnPanel()
    {
        // The random suffix, from 0 to 9998, separates panels created within the same second.
        SpawnPanel("Formula_" + System.DateTime.Now.DayOfYear + "" + System.DateTime.Now.Hour + "" + System.DateTime.Now.Minute + "" + System.DateTime.Now.Second + "_" + UnityEngine.Random.Range(0, 9999).ToString());
    }

    public void SpawnPanel(string name = "")
    {
        // Sibling index 1 puts the panel second in the scroll list, after whatever sits at index
        // 0.
        GameObject panel = Instantiate(formulaPrefab, scrollContent);
        panel.transform.SetSiblingIndex(1);
        panel.name = name;
        panel.SetActive(true);
    }

    /// <summary>
    /// Reparses the step and bounds, then rescales the slider range to the plot area while keeping
    /// the handle's relative position. Example: bounds of -10..10 on both axes give an area of 100
    /// and a square root of 10, so the range is 0.25 to 1.25, and a slider at normalized 0.5 reads
    /// 0.75. If any field fails to parse, the slider is left unchanged.
    /// </summary>
    public void RecalculateStep()
    {
        OnAnimation(ANIMATION_TIME * 0.4f);
        if (float.TryParse(TextStepC.text, out _step))
        {
            if (ReadBounds())
            {
                _isSomethingChanged = true;
                float sliderValue;
                float area = (_xMax - _xMin) * (_yMax - _yMin) * 0.25f;
                float sqrtArea = Mathf.Sqrt(area);
                if (sqrtArea == float.NaN)
                {
                    sqrtArea = 0;
                }
                float predictTimeLoad = sqrtArea * 0.025f;
                // NaN comes from the square root of a negative area when a minimum exceeds its
                // maximum. NaN and very small values are both clamped to 0.01.
                if (float.IsNaN(predictTimeLoad) || predictTimeLoad < 0.01f)
                {
                    predictTimeLoad = 0.01f;
                }
                sliderValue = sliderStep.normalizedValue;
                sliderStep.minValue = predictTimeLoad;
                sliderStep.maxValue = predictTimeLoad * 5f;
                sliderStep.normalizedValue = sliderValue;
            }
        }
    }

    /// <summary>
    /// Parses the fields in order, and &amp;&amp; stops at the first failure. The failing field's
    /// value becomes 0 while later fields keep their previous values.
    /// </summary>
    public bool ReadBounds()
    {
        return (float.TryParse(MaxX.text, out _xMax) && float.TryParse(MaxY.text, out _yMax) && float.TryParse(MinX.text, out _xMin) && float.TryParse(MinY.text, out _yMin));
    }

    /// <summary>
    /// Shows the value with two decimals but stores the unrounded value as the step.
    /// </summary>
    public void SetText(float value)
    {
        _isSomethingChanged = true;
        TextStepC.text = value.ToString("0.00");
        _step = value;
    }

    public void CloseApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Saves the background color and applies it, along with a black or white foreground, to tagged
    /// Images, Texts and TextMeshes. onColoringMode is raised true before the search and false
    /// after it. The prefab and hidden objects are activated so the search finds them.
    /// </summary>
    public void SetColors(Color back)
    {
        if (onColoringMode != null)
        {
            onColoringMode(true);
        }

        formulaPrefab.SetActive(true);
        bool[] wasActive = new bool[hiddenColoredObjs.Length];
        for (int i = 0; i < hiddenColoredObjs.Length; i++)
        {
            wasActive[i] = hiddenColoredObjs[i].activeSelf;
            hiddenColoredObjs[i].SetActive(true);
        }

        // Invariant culture keeps the decimal separator a dot, so the comma-separated value parses
        // back in any locale.
        PlayerPrefs.SetString("color", back.r.ToString(CultureInfo.InvariantCulture) + "," + back.g.ToString(CultureInfo.InvariantCulture) + "," + back.b.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();

        // Foreground is black when the mean channel exceeds 0.35 and white otherwise; for example,
        // (0.5, 0.4, 0.3) averages 0.4 and gets black.
        float v = (back.r + back.g + back.b) / 3 > 0.35f ? 0 : 1;

        Color foreground = new Color(v, v, v, 1);

        loadingImage.SetActive(true);
        cameraMain.backgroundColor = back;
        matSph.color = foreground;
        Image[] images = FindObjectsOfType<Image>();
        for (int i = 0; i < images.Length; i++)
        {
            if (images[i].gameObject.CompareTag("UiColored"))
            {
                // Each image keeps its own alpha; only the RGB channels change.
                foreground.a = images[i].color.a;
                images[i].color = foreground;
            }
            else if (images[i].gameObject.CompareTag("UiColoredBack"))
            {
                back.a = images[i].color.a;
                images[i].color = back;
            }
        }

        // Alpha is reset after the image loop so texts get a fully opaque foreground.
        foreground.a = 1;

        Text[] texts = FindObjectsOfType<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i].gameObject.CompareTag("UiColored"))
            {
                texts[i].color = foreground;
            }
        }
        
        loadingImage.SetActive(false);
        TextMesh[] textsMesh = FindObjectsOfType<TextMesh>();
        for (int i = 0; i < textsMesh.Length; i++)
        {
            if (textsMesh[i].gameObject.CompareTag("UiColored"))
            {
                textsMesh[i].color = foreground;
            }
        }

        if (onColoringMode != null)
        {
            onColoringMode(false);
        }

        formulaPrefab.SetActive(false);
        for (int i = 0; i < hiddenColoredObjs.Length; i++)
        {
            hiddenColoredObjs[i].SetActive(wasActive[i]);
        }
    }

    private void SetColors()
    {
        // Defaults to black. A saved string that is not three invariant-culture floats makes
        // float.Parse throw.
        string[] col = PlayerPrefs.GetString("color", "0,0,0").Split(',');
        Color initialColor = new Color(float.Parse(col[0], CultureInfo.InvariantCulture), float.Parse(col[1], CultureInfo.InvariantCulture), float.Parse(col[2], CultureInfo.InvariantCulture));
        SetColors(initialColor);
    }

    [SerializeField] PanelWarning _panelWarning;
    /// <summary>
    /// Counts OK clicks during the first-run warning sequence; it is not persisted.
    /// </summary>
    private byte license = 0;

    /// <summary>
    /// On the first run, shows the first of three warning messages; each later OK click advances
    /// the sequence through OnWarningClickOk.
    /// </summary>
    private void CheckFirstPopup()
    {
        if (PlayerPrefs.GetInt("isLicenseAccepted", 0) == 0)
        {
            _panelWarning.onClickOk += OnWarningClickOk;
            _panelWarning.ShowInfo("Warning", "Simple entertaining and educational app.");

        }
    }

    /// <summary>
    /// The third OK click records acceptance and unsubscribes, so the sequence does not show again.
    /// Quitting before that restarts the sequence at the next launch.
    /// </summary>
    private void OnWarningClickOk()
    {
        license++;
        switch (license)
        {
            case 1:
                _panelWarning.ShowInfo("Warning", "New features currently in Beta");
                break;
            case 2:
                _panelWarning.ShowInfo("Warning", "Thanks for choosing us!");
                break;
            case 3:
                PlayerPrefs.SetInt("isLicenseAccepted", 1);
                _panelWarning.onClickOk -= OnWarningClickOk;
                break;
        }
    }

    public void OnAnimation()
    {
        StartCoroutine(WaitAnimation(ANIMATION_TIME));
    }

    public void OnAnimation(float time)
    {
        StartCoroutine(WaitAnimation(time));
    }

    /// <summary>
    /// Every caller extends the shared countdown to at least its own time, but only the first
    /// running coroutine raises the events and counts down. Example: a 0.5 s request followed 0.1 s
    /// later by a 0.2 s request leaves 0.4 s remaining, so the window still ends 0.5 s after it
    /// started.
    /// </summary>
    private IEnumerator WaitAnimation(float time)
    {
        if (time > _waitingAnimTime)
        {
            _waitingAnimTime = time;
        }
        if (!_lockAnimationWaiting)
        {
            _lockAnimationWaiting = true;
            if (onAnimationPlayed != null)
            {
                onAnimationPlayed(true);
            }
            while (_waitingAnimTime > 0f)
            {
                yield return null;
                _waitingAnimTime -= Time.deltaTime;
            }
            if (onAnimationPlayed != null)
            {
                onAnimationPlayed(false);
            }
            _lockAnimationWaiting = false;
        }
    }

    [SerializeField] private GameObject _panelRateUs;

    const string RATETIME_KEY = "RateTime";
    const string URI_RATE = "https://play.google.com/store/apps/details?id=com.example.plotgrapher";
    const string URI_RATE_WSA = "https://www.microsoft.com/store/apps/STORE_APP_ID_PLACEHOLDER";
    /// <summary>
    /// Shows the rate panel once the stored time has passed, first storing a time five minutes
    /// ahead if none exists. Does nothing during the first 30 s of play time.
    /// </summary>
    public void CheckRateUs()
    {
        if (Time.time < 30f)
            return;
        // add time to PlayerPrefs
        if (!PlayerPrefs.HasKey(RATETIME_KEY))
        {
            PlayerPrefs.SetString(RATETIME_KEY, DateTime.Now.AddMinutes(5).ToString());
        }
        // The time is stored and parsed with the current culture; a string that fails to parse
        // shows nothing.
        if (DateTime.TryParse(PlayerPrefs.GetString(RATETIME_KEY), out DateTime time))
        {
            if (DateTime.Compare(time, DateTime.Now) < 0)
            {
                _panelRateUs.SetActive(true);
            }
        }
    }

    /// <summary>
    /// A rating of 4 or more opens the store page, and a rating from 0 to 3 only thanks the user.
    /// Both push the next prompt to DateTime.MaxValue. A negative value just dismisses the panel
    /// and sets the next prompt one day later.
    /// </summary>
    public void SetRate(int rate)
    {
        if (rate >= 4)
        {
            Application.OpenURL(URI_RATE);
            PlayerPrefs.SetString(RATETIME_KEY, DateTime.MaxValue.ToString());
            _panelRateUs.SetActive(false);
            _panelWarning.ShowInfo("Thanks!", "Thank your for feedback!");
        }
        else if (rate >= 0 && rate < 4)
        {
            _panelWarning.ShowInfo("Thanks!", "Thank your for feedback! In next update application will be better.");
            _panelRateUs.SetActive(false);
            PlayerPrefs.SetString(RATETIME_KEY, DateTime.MaxValue.ToString());
        }
        else
        {
            _panelRateUs.SetActive(false);
            PlayerPrefs.SetString(RATETIME_KEY, DateTime.Now.AddDays(1).ToString());
        }
    }

}
