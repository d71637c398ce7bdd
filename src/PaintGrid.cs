/*
 * Plots a two-variable formula as a grid of LineRenderers plus two meshes, and keeps its colour,
 * open state and visibility in a shared formula item. show() drives a plot: it clears old lines
 * and reads bounds and step from UIController. ReadInput then rewrites the text into a compact
 * form for RPN.Calculate, and PreparePlot seeds the value range, places markers and starts the
 * mesh coroutine. DrwX and DrwY start one coroutine per constant-y and constant-x line, and every
 * sample goes through CalcPoint, which substitutes numbers into the text and caches results for
 * the current plot. These coroutines share tasksRunning, isRunning and the minZ/maxZ range, and
 * the last one to finish recentres the plot and reports its size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One instance per formula: Start clones the line template, a container object and two mesh
/// controllers so each formula owns its drawing objects, and Dispose destroys them.
/// </summary>
public class PaintGrid : MonoBehaviour
{
	/// <summary>
	/// Holds the last value returned by RPN.Calculate in CalcPoint.
	/// </summary>
	private float z = 1;
	/// <summary>
	/// CalcPoint reports a result at or beyond ±100000 as undefined (NaN), and GenerateMesh clamps
	/// mesh heights to the same range.
	/// </summary>
	private const float MAX_VALUE = 100000;
	public string myStr;
	public InputField TextFormula;
	public float xMax;
	public float yMax;
	public float xMin;
	public float yMin;
	public float _step;
	public LineRenderer line1 = null;
	public LineRenderer linexyz = null;
	public float timeDraw = 0.01f;

	[SerializeField]private Toggle isShowPlotToggle;

	/// <summary>
	/// Minus the centre of the x bounds, minus the middle of the value range, minus the centre of
	/// the y bounds; set by RecalcOffset.
	/// </summary>
	private Vector3 _offset = Vector3.zero;
    /// <summary>
    /// Count of live drawing coroutines; EndRunningTasks finalises the plot only when it returns to
    /// zero.
    /// </summary>
    [SerializeField]private int tasksRunning = 0;
    /// <summary>
    /// Cleared by Stop; the line coroutines check it before each sample and finish early once it is
    /// false.
    /// </summary>
    private bool isRunning = false;
    public TouchRotateTransform scaler;
    private List<Vector3> _points;
    private List<LineRenderer> lines = new List<LineRenderer>();
    /// <summary>
    /// CalcPoint results keyed by "x_y"; show recreates it, so it must exist before any CalcPoint
    /// call and never carries values across formulas or bounds.
    /// </summary>
    private Dictionary<string, float> resultsCache;
    private LineRenderer[] linesXYZ = null;

	public Transform pointCoord = null;
	/// <summary>
	/// Digit alphabet for EncodeInt and DecodeString: the character at index d stands for decimal
	/// digit d.
	/// </summary>
	string dict = "aectbynumi";

	public Transform lineParent;
	public Transform[] arrowsAxis;
	public Button buttonDelete;
	Animator anim;
    /// <summary>
    /// Running value range across all samples; PreparePlot seeds it and the line coroutines widen
    /// it.
    /// </summary>
    private float maxZ = float.MinValue;
    private float minZ = float.MaxValue;
    [SerializeField]private bool isPlayOnStart;
    [SerializeField]private Image colorImage;
    private FormulaItem _fi;
    /// <summary>
    /// Formula value at the origin, passed to PlotsController.SetSizesZ.
    /// </summary>
    private float pointZ;
    /// <summary>
    /// Template width as first loaded; PreparePlot scales from it so widths don't compound across
    /// plots.
    /// </summary>
    private float lineWidth;

    public MeshController meshControllerPrimary;
    /// <summary>
    /// Clone of the mesh template with reversed normals, fed the same heights as the primary one.
    /// </summary>
    private MeshController meshControllerSecondary;
    /// <summary>
    /// Per-formula copy of the line material, so a colour change affects only this formula's lines.
    /// </summary>
    private Material mat;
    private float _offsetValue;

	/// <summary>
	/// OnEndEdit removes its own subscription, so each opening adds one handler that fires once.
	/// </summary>
	public void OpenKbd()
	{
		MathKeyboardController.instance.Open(TextFormula.text);
		MathKeyboardController.instance.onEditEnd += OnEndEdit;
	}

	/// <summary>
	/// Writes the edited text back and unsubscribes before onInputChanged, which replots only if
	/// the text differs from the last one seen.
	/// </summary>
	private void OnEndEdit(string str)
	{
		TextFormula.text = str;
		if(MathKeyboardController.instance!=null)MathKeyboardController.instance.onEditEnd -= OnEndEdit;
		onInputChanged();
	}

	private void Save()
	{
		UIController.instance.formulaItemSet(gameObject.name, _fi);
	}
    
    void Awake()
    {
    	anim = GetComponent<Animator>();
    }
    void Update()
    {
    }

    void Start()
    {
		if (scaler==null)
		{
			scaler = FindObjectOfType<TouchRotateTransform> ();
		}
		// The material is copied and the template is cloned into line1, so colour and width
		// changes leave the shared template alone; every line later clones this copy.
		mat = new Material(line1.material);
		line1 = Instantiate(line1, line1.transform.parent);    	
		line1.material = mat;

		// Gives this formula its own container under the given parent and redirects lineParent to
		// it, so Dispose can destroy all lines and meshes at once.
		GameObject o = new GameObject(gameObject.name + "_lines");
		o.transform.SetParent(lineParent);
		lineParent = o.transform;
		lineParent.localPosition = Vector3.zero;
		lineParent.localEulerAngles = Vector3.zero;


		MeshController mc = meshControllerPrimary;
		GameObject newMC = Instantiate(mc.gameObject, lineParent);
		meshControllerPrimary = newMC.GetComponent<MeshController>(); 
		meshControllerPrimary.transform.localPosition = Vector3.zero;
		meshControllerPrimary.formula = this;
		meshControllerPrimary.gameObject.SetActive(true);	

		// Second clone of the same template; both get identical heights in GenerateMesh.
		newMC = Instantiate(mc.gameObject, lineParent);
		meshControllerSecondary = newMC.GetComponent<MeshController>(); 
		meshControllerSecondary.transform.localPosition = Vector3.zero;
		meshControllerSecondary.formula = this;
		meshControllerSecondary.isReverseNormals = true;
		meshControllerSecondary.gameObject.SetActive(true);	

		// Read after cloning, before PreparePlot changes the width.
		lineWidth = line1.widthMultiplier;
		_fi = UIController.instance.formulaItem(gameObject.name);

		UIController.instance.onColoringMode += SetColors;
		
		isShowPlotToggle.onValueChanged.AddListener(OnToggleShowPlot);
		// The toggle is inverted: on means hidden. It is subscribed first, so setting isOn here
		// also runs OnToggleShowPlot when the value changes.
		isShowPlotToggle.isOn = !_fi.isShowPlot;

		anim.SetBool("isOpen", _fi.isOpen);

		TextFormula.text = _fi.formula;
		// Seeding prevInput with the stored text makes onInputChanged treat the restored formula
		// as unchanged.
		prevInput = _fi.formula;

		ChangeColor(_fi.color.GetColor());		
		if(_fi.isShowPlot)show();

		UIController.instance.onSomethingChanged += onSomethingChanged;

    }

    /// <summary>
    /// Replots after 0.2 s through Invoke, which finds show by its name string.
    /// </summary>
    public void onSomethingChanged()
    {
		Stop();
		if(_fi.isShowPlot)Invoke("show", 0.2f);
    }    

    /// <summary>
    /// true hides the plot: the container is deactivated and its offset and value range are
    /// withdrawn; false restores them from the last plot.
    /// </summary>
    private void OnToggleShowPlot(bool value)
    {
    	lineParent.gameObject.SetActive(!value);
    	PlotsController.instance.SetPointerInfo(false);
		if(value){
			UIController.instance.DelOffset(gameObject.name);
    		PlotsController.instance.SetSizesZ(gameObject.name, 0, 0, pointZ);	
		}else{
			UIController.instance.SetOffset(gameObject.name, _offset);
    		PlotsController.instance.SetSizesZ(gameObject.name, minZ, maxZ, pointZ);	
		}
    }

    /// <summary>
    /// Stops and clears lines, unsubscribes from UIController events, destroys the cloned objects
    /// and material, deletes the stored keys, clears the formula item, then destroys this object.
    /// </summary>
    public void Dispose()
    {
    	Clean();
		UIController.instance.onSomethingChanged -= show;
		UIController.instance.onColoringMode -= SetColors;
		UIController.instance.onSomethingChanged -= onSomethingChanged;
		PointsDispose();
		Destroy(line1.gameObject);    	
		Destroy(mat);    
		PlayerPrefs.DeleteKey(gameObject.name + "_color");
		PlayerPrefs.DeleteKey(gameObject.name + "_open");
		PlayerPrefs.DeleteKey(gameObject.name + "_show");
		UIController.instance.formulaItemSet(gameObject.name, null);
		Destroy(meshControllerPrimary.gameObject);
		Destroy(meshControllerSecondary.gameObject);
		Destroy(lineParent.gameObject);
		Destroy(gameObject);
    }

	/// <summary>
	/// Shows the colour picker, drops its earlier listeners and routes its changes to
	/// ChangeColor(Color).
	/// </summary>
	public void ChangeColor()
	{
		UIController.instance.colorPicker.gameObject.SetActive(true);
		UIController.instance.colorPicker.StopListeners();
		UIController.instance.colorPicker.onColorChanged += ChangeColor;
	}

	/// <summary>
	/// Applies the colour to the swatch, the formula item and the material, and also stores it as
	/// "r,g,b" floats under the name plus "_color".
	/// </summary>
	public void ChangeColor(Color c)
	{
		colorImage.color = c;
		_fi.color.SetColor(c);
		Save();
    	PlayerPrefs.SetString(gameObject.name + "_color", c.r + "," + c.g + "," + c.b);
		mat.SetColor("_Color",c);
	}

	public void ChangeState()
	{
		// Flips the animator's isOpen and persists the new state in PlayerPrefs and the formula
		// item.
		anim.SetBool("isOpen",!anim.GetBool("isOpen"));
    	PlayerPrefs.SetInt(gameObject.name + "_open", anim.GetBool("isOpen") ? 1 : 0);		
    	_fi.isOpen = anim.GetBool("isOpen");
    	UIController.instance.OnAnimation();
    	Save();
	}

    /// <summary>
    /// Maps each decimal digit to the dict character at that index: 42 gives dict[4] then dict[2],
    /// "bc". A negative value sends '-' to int.Parse, which throws.
    /// </summary>
    private string EncodeInt(int v)
    {
    	string s = v.ToString();
    	string res = string.Empty;
    	for (int i=0; i < s.Length; i++) 
        {
    		res += dict[int.Parse(s[i].ToString())];
    	}
    	return res;
    }

    /// <summary>
    /// Characters found in dict append their index as a digit, others are skipped, and the leading
    /// "0" makes an empty or unknown string give 0; "bc" gives "042", so 42. Too many digits
    /// overflow int.Parse and throw.
    /// </summary>
    private int DecodeString(string s)
    {
    	int res = 0;
    	string tmp = "0";
    	int tmp1;
    	foreach (char c in s)
    	{
    		tmp1 = dict.LastIndexOf(c);
    		if(tmp1!=-1)tmp += tmp1;
    	}
    	res = int.Parse(tmp);
    	return res;
    }

    /// <summary>
    /// Stops drawing, withdraws this formula's value range and offset, destroys every line and
    /// marks the plot hidden; show calls it first and then marks the plot shown again.
    /// </summary>
    public void Clean()
	{
    	Stop();
		PlotsController.instance.SetSizesZ(gameObject.name, 0, 0, 0);
		UIController.instance.DelOffset(gameObject.name);
        for (int i = 0; i < lines.Count; i++)
        {
            // DestroyImmediate removes the lines before show creates new ones in the same call.
            DestroyImmediate(lines[i].gameObject);
        }
        lines.Clear();
        PlayerPrefs.SetInt(gameObject.name + "_show", 0);
        _fi.isShowPlot = false;
        Save();
	}

	public void show()
	{
		PlotsController.instance.SetPointerInfo(false);
    	Clean();

        PlayerPrefs.SetInt(gameObject.name + "_show", 1);
        _fi.isShowPlot = true;
        Save();
        // A new cache per plot, since cached values depend on the formula and the bounds read
        // below.
        resultsCache = new Dictionary<string, float>();


		mat.SetColor("_Color",colorImage.color);
		UIController.instance.ReadBounds();
		xMax = UIController.instance.xMax;
		xMin = UIController.instance.xMin;
		yMax = UIController.instance.yMax;
		yMin = UIController.instance.yMin;
		_step = UIController.instance.step;

		// ReadInput returns null for unbalanced brackets or a log without a base; an empty formula
		// also stops here.
		myStr = ReadInput();
        if (string.IsNullOrEmpty(myStr))
        {
            Debug.Log("wrong brackets");
            return;
        }

		try{
			// A parse or evaluation failure starts no drawing; the next edit or settings change
			// plots again.
			PreparePlot();
		}catch{
			return;
		}

    	// Reset before starting the drivers; each driver and line coroutine adds itself.
    	tasksRunning = 0;
        PlotsController.instance.SetRunning(gameObject.name, true);
    	// StartCoroutine runs each driver to its first yield now; they check isRunning only after
    	// yielding, so setting it after them still takes effect.
    	StartCoroutine(DrwX());
		StartCoroutine(DrwY());
        isRunning = true;
    	PlotsController.instance.scaler.ResetCam();
		AdNetworksManager.instance.TickCounter();
	}

    private void GenerateMesh()
    {
		StartCoroutine(GenerateMesh(Vector3.zero));
    }

	/// <summary>
	/// Samples a 32 by 32 grid in row-major order (row i / 32, column i % 32), replacing undefined
	/// values with 0, and hands the heights to both mesh controllers. For x from -10 to 10 the
	/// spacing is 20 / 31, about 0.645. It yields every 128 samples, four rows, to spread work over
	/// frames.
	/// </summary>
	private IEnumerator GenerateMesh(Vector3 offset)
	{
		float w = Mathf.Abs(xMax - xMin);
		float h = Mathf.Abs(yMax - yMin);
		int pts = 32;
		float stpx = w / (pts - 1);
		float stpy = h / (pts - 1);
		float calc = 0;
		float[] val = new float[pts * pts];
		for (int i = 0; i < val.Length; i++) {
			int y = i / pts;
			int x = i % pts;
			calc = CalcPoint(xMin + x * stpx, yMin + y * stpy);
			if(float.IsNaN(calc))calc = 0;
			val[i] = Mathf.Clamp(calc, -MAX_VALUE, MAX_VALUE);
			if(i%(pts*4)==0)yield return null;
		}
		meshControllerPrimary.SetMesh(val, pts, stpx, stpy, w);

		meshControllerPrimary.SetOffset(offset);

		// The secondary mesh is built a frame after the primary.
		yield return null;
		meshControllerSecondary.SetMesh(val, pts, stpx, stpy, w);
		meshControllerSecondary.SetOffset(offset);
	}

    /// <summary>
    /// Only clears the flag and reports the state; running coroutines notice it at their next
    /// sample.
    /// </summary>
    public void Stop()
    {
    	isRunning = false;
        PlotsController.instance.SetRunning(gameObject.name, false);
    }

    /// <summary>
    /// Function names become single letters, log forms become a binary 'l', and implicit products
    /// get an explicit '*'. The lowercased raw text is saved to the formula item before any
    /// rewriting.
    /// </summary>
    string ReadInput()
    {
        string edit = TextFormula.text.ToLower();
		_fi.formula = edit;
		Save();
    	// Only the net count is checked, so ")(" passes.
    	int cntBracket = 0;
		for (int i = 0; i < edit.Length; i++)
		{
			if (edit[i] == '(')
				cntBracket++;
			else if (edit[i] == ')')
				cntBracket--;
		}

		if (cntBracket != 0)
            return null;
    	
    	if (edit.Length > 0)
        {
			// A leading sign gets a 0 operand: "-x" becomes "0-x".
			if (edit[0] == '-' || edit[0]=='+')
			{
	            edit = '0' + edit;
			}
		}
		if (edit.Contains(" "))
        {
	    	edit = edit.Replace(" ", string.Empty);			
    	}	
		// Replace does not overlap matches, hence the loops: "xxx" becomes "x*xx" and then
		// "x*x*x".
		while (edit.Contains("xy"))
        {
	    	edit = edit.Replace("xy", "x*y");			
    	}	
		while (edit.Contains("yx"))
        {
	    	edit = edit.Replace("yx", "y*x");			
    	}
		while (edit.Contains("xx"))
        {
	    	edit = edit.Replace("xx", "x*x");			
    	}
		while (edit.Contains("yy"))
        {
	    	edit = edit.Replace("yy", "y*y");			
    	}
		edit = edit.Replace("abs", "a");
		edit = edit.Replace("sin", "s");
    	edit = edit.Replace("cos", "c");
    	edit = edit.Replace("tan", "t");
		edit = edit.Replace("tg", "t");
    	// sqrt must be replaced before sqr, or "sqrt" would become "kt".
    	edit = edit.Replace("sqrt", "q");		
    	edit = edit.Replace("sqr", "k");
		// log(a,b) becomes (a)lb: "log(x,2)" becomes "lx,2)" and then "(x)l2". The rebuild works
		// on the last 'l' in the text, splitting its argument at the last comma.
		if (edit.Contains("log("))
        {
	    	edit = edit.Replace("log(", "l");
			string beg = edit.Substring(0, edit.LastIndexOf("l"));
	    	string end = edit.Substring(edit.LastIndexOf("l") + 1, edit.Length - edit.LastIndexOf("l") - 1);
	    	string conditionString = end.Substring(0, end.IndexOf(')'));
	    	// A log without a base is malformed.
	    	if (!conditionString.Contains(",")) return null;
	    	end = end.Substring(end.IndexOf(')') + 1);
	    	string conditionBefore = conditionString.Substring(0, conditionString.LastIndexOf(','));
	    	string conditionAfter = conditionString.Substring(conditionString.LastIndexOf(',') + 1, conditionString.Length - conditionString.LastIndexOf(',') - 1);
	    	edit = beg + '(' + conditionBefore + ')' + 'l' + conditionAfter + end;			
    	}
		// ln(a) becomes (a)l followed by e as text; lg(a) below becomes (a)l10.
		if (edit.Contains("ln("))
        {
	    	edit = edit.Replace("ln(", "l");
			string beg = edit.Substring(0, edit.LastIndexOf("l"));
	    	string end = edit.Substring(edit.LastIndexOf("l") + 1, edit.Length - edit.LastIndexOf("l") - 1);
	    	string conditionString = end.Substring(0, end.IndexOf(')'));
	    	end = end.Substring(end.IndexOf(')') + 1);
	    	edit = beg + '(' + conditionString + ')' + 'l' + System.Math.E.ToString() + end;			
    	}
		if (edit.Contains("lg("))
        {
	    	edit = edit.Replace("lg(", "l");
			string beg = edit.Substring(0, edit.LastIndexOf("l"));
	    	string end = edit.Substring(edit.LastIndexOf("l") + 1, edit.Length - edit.LastIndexOf("l") - 1);
	    	string conditionString = end.Substring(0, end.IndexOf(')'));
	    	end = end.Substring(end.IndexOf(')') + 1);
	    	edit = beg + '(' + conditionString + ')' + 'l' + "10" + end;			
    	}
		// A minus right after '(' also gets a 0 operand.
		edit = edit.Replace("(-", "(0-");
    	// Explicit '*' goes in before the '1' prefixes below; in the other order "1s" would become
    	// "1*s". For example "2s(x)" becomes "2*s(x)" and then "2*1s(x)".
    	strAddMultiplicationBefore(ref edit, 's');
    	strAddMultiplicationBefore(ref edit, 'c');
    	strAddMultiplicationBefore(ref edit, 't');
    	strAddMultiplicationBefore(ref edit, 'q');
    	strAddMultiplicationBefore(ref edit, 'k');
    	strAddMultiplicationBefore(ref edit, 'a');
    	strAddMultiplicationBefore(ref edit, '(');
    	// Every function letter gets a 1 in front, so each has a numeric token on its left.
    	edit = edit.Replace("s", "1s");
    	edit = edit.Replace("c", "1c");
    	edit = edit.Replace("t", "1t");	
    	edit = edit.Replace("q", "1q");	
    	edit = edit.Replace("k", "1k");	
    	edit = edit.Replace("a", "1a");
    	// Inserts '*' between a character RPN.IsNumber accepts and x or y: "2x" becomes "2*x".
    	for (int i = 1; i < edit.Length; i++)
        {
	    	if(edit[i] != '*' && edit[i] != '/')
            {
	    		if(edit[i] == 'x' || edit[i] == 'y')
                {
					if(RPN.IsNumber(edit[i - 1]))
                    {
						edit = edit.Insert(i, "*");
					}
	    		}
	    	}
    	}
    	return edit;
    }

    /// <summary>
    /// After an insert, index i+1 holds the symbol again with '*' before it, so the loop moves on
    /// without inserting twice.
    /// </summary>
    private void strAddMultiplicationBefore(ref string str, char symbol)
    {
    	for (int i = 1; i < str.Length; i++) 
        {
    		if(str[i] == symbol)
            {
    			if(RPN.IsNumber(str[i - 1])) 
                {
    				str = str.Insert(i, "*");
    			}
	    	}
    	}
    }

    public void ShowHide(GameObject ob)
    {
        ob.SetActive(!ob.activeSelf);
    }

    /// <summary>
    /// Seeds the value range and origin value, recentres, sets the line width for the step, places
    /// nine markers and starts the mesh, then empties the point list.
    /// </summary>
    void PreparePlot()
    {
        // Both extremes start from one shared sample at the centre of the bounds, so min <= max.
        // The line coroutines widen them. An undefined centre starts them from the opposite
        // limits, which the samples replace.
        maxZ = CalcPoint((xMax + xMin) * 0.5f, (yMax + yMin) * 0.5f);
        minZ = CalcPoint((xMax + xMin) * 0.5f, (yMax + yMin) * 0.5f);
        if (float.IsNaN(maxZ)) { maxZ = float.MinValue; minZ = float.MaxValue; }
        pointZ = CalcPoint( 0 , 0);

    	RecalcOffset();
        // Width grows with the step: step 0.5 with a template width of 0.1 gives 0.5.
        line1.widthMultiplier = _step * lineWidth * 10;
		PlotsController.instance.DrawAxis();

		// Markers are hidden first so GetPointObject finds nine free ones: origin, four edge
		// midpoints and four corners.
		HidePoints();
        ShowPoint(0, 0);
        ShowPoint(xMin, yMin + (yMax-yMin)/2);
        ShowPoint(xMax, yMin + (yMax-yMin)/2);
        ShowPoint(xMin + (xMax-xMin)/2, yMin);
        ShowPoint(xMin + (xMax-xMin)/2, yMax);
        ShowPoint(xMin, yMin);
        ShowPoint(xMin, yMax);
        ShowPoint(xMax, yMin);
        ShowPoint(xMax, yMax);
		SetScale();
		StartCoroutine(GenerateMesh(_offset));
        if (_points == null) _points = new List<Vector3>();
        else _points.Clear();
    }

	void RecalcOffset()
	{
		// With the untouched seeds float.MinValue and float.MaxValue the sum is 0. Bounds x
		// -10..10, y 0..4 and values -2..6 give an offset of (0, -2, -2).
		_offsetValue = (maxZ + minZ) * -0.5f; 
		_offset = new Vector3((xMax + xMin) * -0.5f, float.IsNaN(_offsetValue)||float.IsInfinity(_offsetValue) ? 0f : _offsetValue, (yMax + yMin) * -0.5f);
		UIController.instance.SetOffset(gameObject.name, _offset);
	}

	string resKey;
	Vector3 vectorPoint;
    public float CalcPoint(float x, float y)
    {
		// The key uses the exact floats, while the substituted text is formatted with "F".
		resKey = x + "_" + y;
        if (resultsCache.ContainsKey(resKey))
        {
            return resultsCache[resKey];
        }

    	string edit = myStr;
		// Negative values go in as (0-v), e.g. x = -1.5 gives "(0-1.50)", so a preceding operator
		// still parses.
		if(x<0)
		{
	    	edit = edit.Replace("x", "(0" + x.ToString("F") + ")");
		}else
		{
	    	// Abs turns -0, which .NET prints as "-0.00", into 0.
	    	edit = edit.Replace("x", Mathf.Abs(x).ToString("F"));
		}
		if(y<0)
		{
	    	edit = edit.Replace("y", "(0" + y.ToString("F") + ")");
		}else
		{
	    	edit = edit.Replace("y", Mathf.Abs(y).ToString("F"));
		}
    	// Only a divisor that is exactly zero, such as "/0.00" or "/0)", gives NaN; "/0.50" is
    	// evaluated.
    	if (System.Text.RegularExpressions.Regex.IsMatch(edit, @"/0(\.0*)?(?![\d.])"))
        {
            return float.NaN;
        }
    	
    	z = RPN.Calculate(edit);
        // Out-of-range results return NaN without being cached, like the zero-divisor case, so
        // such points are evaluated again on each call.
        if (z >= MAX_VALUE || z <= -MAX_VALUE)
        {
            return float.NaN;
        }
        resultsCache.Add(x + "_" + y, z);
        return z;
    }

	float pointValue;
    /// <summary>
    /// Starts one constant-y line per frame, then a final one at yMax, which float stepping may
    /// miss: yMin -1, yMax 1, step 0.3 gives rows -1, -0.7 … 0.8 and then 1. Its own count keeps
    /// tasksRunning above zero while lines are still being started.
    /// </summary>
    private IEnumerator DrwX()
    {
    	tasksRunning++;
    	yield return null; 
    	yield return null;
    	for (float i = yMin; i <= yMax; i += _step)
    	{
    		if(isRunning)
    		{
	    		StartCoroutine(DrwLineX(i, xMin, xMax, _step));
	    		yield return null;
	    	}
    	}
    	StartCoroutine(DrwLineX(yMax, xMin, xMax, _step));  
    	tasksRunning--;
    	yield return null; 
    }

    /// <summary>
    /// Same scheme for constant-x lines over the x range, run as two passes one after the other.
    /// </summary>
    private IEnumerator DrwY()
    {
    	tasksRunning++;
    	yield return null; 
    	for (float i = xMin; i <= xMax; i += _step)
    	{
    		if(isRunning)
    		{
	    		StartCoroutine(DrwLineY(i, xMin, xMax, _step));
	    		yield return null;
	    	}
    	}
    	StartCoroutine(DrwLineY(xMax, xMin, xMax, _step));    	
    	
    	for (float i = xMin; i <= xMax; i += _step)
    	{
    		if(isRunning)
    		{
	    		StartCoroutine(DrwLineY(i, yMin, yMax, _step));
	    		yield return null;
	    	}
    	}
    	StartCoroutine(DrwLineY(xMax, yMin, yMax, _step));        		
    	tasksRunning--;
    	yield return null; 
    }

    /// <summary>
    /// Samples one line at y = contpos from xMin to xMax and adds each defined value to a
    /// LineRenderer at (x, -y, value), widening minZ/maxZ. An undefined sample ends the current
    /// renderer and the next defined one starts a new clone, so gaps are not bridged.
    /// </summary>
    private IEnumerator DrwLineX(float contpos, float from, float to, float step)
    {
		int cntr = 0;
		tasksRunning++;
		LineRenderer linex = Instantiate(line1, lineParent);
        lines.Add(linex);

		float val = 0;
		bool isNewLine = false;
		float xprev = xMin;
		for (float x = xMin; x <= xMax; x += _step)
		{
			// Where x crosses into non-negative values the sample moves to exactly 0 and the real
			// x waits in xprev until the check below restores it. With xMin -1 and step 0.3 the
			// samples are -1, -0.7, -0.4, -0.1, 0, 0.5. Afterwards xprev is 0, which Mathf.Sign
			// counts as positive, so it happens once.
			if (Mathf.Sign(x) != Mathf.Sign(xprev))
			{
				xprev = x;
				x = 0f;
			}
			if (isRunning)
			{
				val = CalcPoint(x, contpos);
				if (!float.IsNaN(val))
				{
					if (isNewLine)
					{
						linex = Instantiate(line1, lineParent);
						isNewLine = false;
						lines.Add(linex);
					}
					if (val > maxZ)
					{
						maxZ = val;
					}
					else if (val < minZ)
					{
						minZ = val;
					}
					linex.positionCount++;
					vectorPoint.x = x;
					vectorPoint.y = -contpos;
					vectorPoint.z = val;
					linex.SetPosition(linex.positionCount - 1, vectorPoint);
				}else { isNewLine = true; }
            	// Each sample the line gives up its count, waits while the others exceed
            	// PlotsController.instance.maxTasks, then takes it back; it also yields every five
            	// samples.
            	tasksRunning--;
	        	while (PlotsController.instance.maxTasks < tasksRunning) yield return null;
				tasksRunning++;

				cntr++;
				if (cntr == 5)
				{
					cntr = 0; yield return null;
				}
			}
			else
			{
				// Once stopped, jumping to xMax ends the loop at the next step.
				x = xMax;
			}
			if (x == 0)
			{
				x = xprev;
				xprev = 0;
			}
		}
		// The end point is sampled exactly at xMax, which stepping may miss.
		val = CalcPoint(xMax, contpos);
		if(isRunning && !float.IsNaN(val))
		{
			if(isNewLine)
			{
				linex = Instantiate(line1, lineParent);
				isNewLine = false;
				lines.Add(linex);
			}

			if (val > maxZ)
			{
				maxZ = val;
			}
			else if (val < minZ)
			{
				minZ = val;
			}
			linex.positionCount++;
			vectorPoint.x = xMax;
			vectorPoint.y = -contpos;
			vectorPoint.z = val;
			linex.SetPosition(linex.positionCount-1, vectorPoint);
		}


    	// Only the last coroutine to finish sees zero in EndRunningTasks.
    	tasksRunning--;
    	EndRunningTasks();
    	yield return null; 
    }

    /// <summary>
    /// Mirror of DrwLineX for a line at x = contpos from yMin to yMax, with points at (x, -y,
    /// value).
    /// </summary>
    private IEnumerator DrwLineY(float contpos, float from, float to, float step)
    {
		int cntr = 0;
    	tasksRunning++;
    	LineRenderer liney = Instantiate(line1, lineParent);
        lines.Add(liney);

    	float val = 0;
    	bool isNewLine = false;
    	float yprev = yMin;
    	for (float y = yMin; y <= yMax; y += _step)
    	{
    		// Same zero-crossing substitution as in DrwLineX, on y.
    		if (Mathf.Sign(y) != Mathf.Sign(yprev))
    		{
    			yprev = y;
    			y = 0f;
    		}
    		if(isRunning)
    		{
				val = CalcPoint(contpos, y);
	    		if(!float.IsNaN(val))
	    		{
					if(isNewLine)
					{
						liney = Instantiate(line1, lineParent);
						isNewLine = false;
			            lines.Add(liney);
					}
		    		if(val>maxZ)
		    		{
		    			maxZ = val;
		    		}
		    		else if(val<minZ)
		    		{
		    			minZ = val;
		    		}
					liney.positionCount++;
					vectorPoint.x = contpos;
					vectorPoint.y = -y;
					vectorPoint.z = val;
					liney.SetPosition(liney.positionCount-1, vectorPoint);
	    		}else { isNewLine = true; }

            	tasksRunning--;
	        	while (PlotsController.instance.maxTasks < tasksRunning) yield return null;
				tasksRunning++;

				cntr++;
				if (cntr == 5)
				{
					cntr = 0; yield return null;
				}
			}
			else
    		{
    			y = yMax;
    		}
    		if(y==0)
    		{
    			y = yprev;
    			yprev = 0;
    		}
		}

		val = CalcPoint(contpos, yMax);
		if(isRunning)
		{
			if(!float.IsNaN(val))
    		{
				if(isNewLine)
				{
					liney = Instantiate(line1, lineParent);
					isNewLine = false;
		            lines.Add(liney);
				}
	    		if(val>maxZ)
	    		{
	    			maxZ = val;
	    		}
	    		else if(val<minZ)
	    		{
	    			minZ = val;
	    		}
				liney.positionCount++;
				vectorPoint.x = contpos;
				vectorPoint.y = -yMax;
				vectorPoint.z = val;
				liney.SetPosition(liney.positionCount-1, vectorPoint);
    		}else { isNewLine = true; }
		}    	

    	tasksRunning--;
    	EndRunningTasks();
    	yield return null; 
    }

    /// <summary>
    /// Runs once drivers and lines are all done: recentres with the full sampled range, reports it
    /// with the origin value and clears the running flag.
    /// </summary>
    void EndRunningTasks()
    {
    	if(tasksRunning == 0)
    	{
    		RecalcOffset();
        	PlotsController.instance.SetSizesZ(gameObject.name, minZ, maxZ, pointZ);	

	        PlotsController.instance.SetRunning(gameObject.name, false);


			UIController.instance.CheckRateUs();
    	}
    }

    public void SetColors(bool isColoringMode)
    {
    }

    /// <summary>
    /// Scales each marker to a tenth of the larger span: x -10..10 and y -5..5 give 20, so scale 2.
    /// </summary>
    void SetScale()
    {
    	float _w = Mathf.Max(Mathf.Abs((xMax - xMin) * 0.5f),Mathf.Abs((yMax - yMin) * 0.5f)) * 2;
		if(pointsObjList!=null)
		{
    		for (int i = 0; i < pointsObjList.Length; i++) 
	    	{
	    		pointsObjList[i].transform.localScale = Vector3.one * _w * 0.1f;
	    	}
		}
    }

    string prevInput;
    /// <summary>
    /// Places a reused marker at (x, -value, y), labels it "x y" and flips it vertically. The new
    /// height is taken only if its magnitude is below the marker's current height, so markers only
    /// move toward 0, and an undefined value keeps the old height.
    /// </summary>
    void ShowPoint(float x , float y)
    {
    	pointValue = CalcPoint(x , y);
    	Transform p = GetPointObject().transform;
    	float _val = -CalcPoint(x , y);
    	p.localPosition = new Vector3(x, Mathf.Abs(_val) < Mathf.Abs(p.localPosition.y) ? _val : p.localPosition.y, y);
		p.localScale = new Vector3(1,-1,1);
		p.gameObject.SetActive(true);
		p.GetComponentInChildren<TextMesh>().text = x + " " + y;
    }

    GameObject[] pointsObjList;
    [SerializeField]private GameObject point;
    
	void HidePoints()
	{
		if(pointsObjList!=null) for(int i = 0; i < pointsObjList.Length; i++)pointsObjList[i].SetActive(false);
	}

    void PointsDispose()
    {
    }

    /// <summary>
    /// Collects the objects tagged "point" once and hides them, then activates and returns the
    /// first inactive one, or null when all are in use.
    /// </summary>
    GameObject GetPointObject()
    {	
    	if(pointsObjList==null)
    	{
    		pointsObjList = GameObject.FindGameObjectsWithTag("point");
    		HidePoints();
    	}
    	for (int i = 0; i<pointsObjList.Length; i++) 
    	{
    		if(!pointsObjList[i].activeInHierarchy)
    		{
    			pointsObjList[i].SetActive(true);
    			return pointsObjList[i];
    		}
    	}
    	return null;

	}

	/// <summary>
	/// Replots only when the text differs from the last text seen.
	/// </summary>
	public void onInputChanged()
	{
		if(prevInput != TextFormula.text)
		{
			prevInput = TextFormula.text;
			onSomethingChanged();
		}
	}
}
