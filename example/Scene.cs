/*
 * Builds in code the scene the app's scripts expect. It creates four roots (Canvas, Plot, Main and
 * Camera), then the plot container, formula list and panel prefab, settings, colour picker, math
 * keyboard and prompt panels. Private fields are wired by reflection through Set, and button,
 * field and slider events through persistent listeners. Host.SetDataFolder and Host.Clear run
 * first and Host.Load last, so the scripts wake only on a fully wired scene. The helpers Obj,
 * Label, Field, Button, Slider and Pair give each kind of object its tag, active state and
 * components.
 */
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the main scene in code as the inspector would have it (objects,
/// components, field values and the buttons', fields' and sliders' persistent calls), then loads it.
/// </summary>
public static class Scene
{
    const string URI_FULL = "https://play.google.com/store/apps/details?id=com.example.plotgrapher.full";
    const string URI_MORE = "https://play.google.com/store/apps/developer?id=Example";

    public static void Build(string dataFolder)
    {
        // Setting both the process default and the current thread to the invariant culture makes
        // number text that the scripts parse or print use '.' whatever the machine's settings.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.SetDataFolder(dataFolder);
        // Clear must come before every Obj call, because objects made from here on get no
        // lifecycle calls until Load.
        Host.Clear();

        GameObject canvas = Obj("Canvas", null), plot = Obj("Plot", null), main = Obj("Main", null);
        UIController ui = main.AddComponent<UIController>();
        PlotsController plots = main.AddComponent<PlotsController>();
        main.AddComponent<AdNetworksManager>();
        TouchRotateTransform rotate = plot.AddComponent<TouchRotateTransform>();
        // PlotsController's scaler is the same TouchRotateTransform that the scroll-speed slider
        // later receives as trt.
        plots.scaler = rotate;
        Set(ui, "cameraMain", Obj("Camera", null).AddComponent<Camera>());

        // Plot space: the common line container with its templates, axes and point markers.
        GameObject lines = Obj("Lines", plot);
        LineRenderer template = Obj("LineTemplate", lines).AddComponent<LineRenderer>();
        // Made from no source material, the line template keeps the default white colour.
        template.material = new Material((Material)null);
        template.widthMultiplier = 0.01f;
        // MeshTemplate starts inactive, so unlike LineTemplate it gets no Awake or OnEnable at
        // Load.
        GameObject meshTemplate = Obj("MeshTemplate", lines, false);
        meshTemplate.AddComponent<MeshFilter>();
        // Each axis gets its own line renderer under Lines, stored in axisX, axisY and axisZ.
        foreach (string axis in new[] { "X", "Y", "Z" }) Set(plots, "axis" + axis, Obj("Axis" + axis, lines).AddComponent<LineRenderer>());
        // Nine Point objects tagged "point" are made, each with a Label child tagged "UiColored"
        // that carries a TextMesh.
        for (int i = 0; i < 9; i++) Obj("Label", Obj("Point", lines, true, "point"), true, "UiColored").AddComponent<TextMesh>();
        ui.matSph = new Material((Material)null);

        // The formula list and the panel prefab.
        GameObject list = Obj("Formulas", canvas, true, "UiColoredBack");
        list.AddComponent<Image>();
        Label(list, "Header", "Formulas");
        // Add calls UIController.SpawnPanel. addFormulaButton receives the button's GameObject,
        // not the Button.
        Set(ui, "addFormulaButton", Button(list, "Add", ui, "SpawnPanel").gameObject);
        // The prefab is inactive, so neither it nor its scripts wake at Load.
        GameObject prefab = Obj("FormulaPrefab", canvas, false);
        PaintGrid grid = prefab.AddComponent<PaintGrid>();
        prefab.AddComponent<Animator>();
        grid.TextFormula = Field(prefab, "Formula", "");
        // Ending an edit of the formula field calls PaintGrid.onInputChanged, which is how
        // Program's type command reaches it.
        grid.TextFormula.onEndEdit.AddPersistentListener(grid, "onInputChanged");
        Button(prefab, "Keyboard", grid, "OpenKbd");
        // The Color button was given no tag and so has no Image of its own. The Image added here
        // is the one stored as colorImage.
        Set(grid, "colorImage", Button(prefab, "Color", grid, "ChangeColor").gameObject.AddComponent<Image>());
        Set(grid, "isShowPlotToggle", Obj("Hide", prefab).AddComponent<Toggle>());
        Button(prefab, "Open", grid, "ChangeState");
        grid.buttonDelete = Button(prefab, "Delete", grid, "Dispose");
        // The panel draws through the shared LineTemplate, the Lines container and the
        // MeshController on the inactive MeshTemplate.
        grid.line1 = template;
        grid.lineParent = lines.transform;
        grid.meshControllerPrimary = meshTemplate.AddComponent<MeshController>();

        // Settings: bounds, step, scroll speed and theme.
        Button settingsButton = Button(canvas, "SettingsButton", null, null, "UiColored");
        SetPanelPos panelPos = settingsButton.gameObject.AddComponent<SetPanelPos>();
        // SettingsButton has no listener of its own. SetPanelPos.SetPos and then
        // UIController.OnSettingClosed are added in this order.
        settingsButton.onClick.AddPersistentListener(panelPos, "SetPos");
        settingsButton.onClick.AddPersistentListener(ui, "OnSettingClosed");
        GameObject settings = Obj("Settings", canvas, true, "UiColoredBack");
        settings.AddComponent<Image>();
        // SetPos works on the Settings panel through the Animator stored here.
        panelPos.animatorSettings = settings.AddComponent<Animator>();
        ToggleDetailed detailed = Obj("Detailed", settings).AddComponent<ToggleDetailed>();
        detailed.gameObject.AddComponent<Toggle>();
        // See Pair: X and Y each get a min/max slider pair and a min/max field pair.
        SliderMinMax x = Pair(settings, "X", ui), y = Pair(settings, "Y", ui);
        GameObject universal = Obj("Universal", settings);
        // The Universal slider runs 1 to 50 and starts at 10, matching the pairs' starting bounds
        // of -10 and 10.
        Slider all = Slider(universal, 1, 50, 10);
        SliderUniversal bounds = universal.AddComponent<SliderUniversal>();
        // SliderUniversal receives the four bound fields and the four bound sliders of both pairs.
        // The sliders are found by the child names Pair gives them.
        bounds._inputMinX = x._inputMin;
        bounds._inputMaxX = x._inputMax;
        bounds._inputMinY = y._inputMin;
        bounds._inputMaxY = y._inputMax;
        bounds.minx = x.transform.Find("SliderMin").GetComponent<Slider>();
        bounds.maxx = x.transform.Find("SliderMax").GetComponent<Slider>();
        bounds.miny = y.transform.Find("SliderMin").GetComponent<Slider>();
        bounds.maxy = y.transform.Find("SliderMax").GetComponent<Slider>();
        // The Value field starts at "10" and drives the Universal slider. Its positive list holds
        // the two max fields and its negative list the two min fields.
        ChangeInputValue value = Field(universal, "Value", "10").gameObject.AddComponent<ChangeInputValue>();
        value.checkIsOn = universal;
        value.sliderToSet = all;
        value.inputsPositive = new[] { x._inputMax, y._inputMax };
        value.inputsNegative = new[] { x._inputMin, y._inputMin };
        value.sliderMod = 1;
        // Plus and Minus carry no listener. Their ChangeSliderButton steps the Universal slider by
        // +1 or -1.
        foreach (string name in new[] { "Plus", "Minus" })
        {
            ChangeSliderButton change = Button(universal, name).gameObject.AddComponent<ChangeSliderButton>();
            change.slider = all;
            change.step = name == "Plus" ? 1 : -1;
        }
        // ToggleDetailed switches between the two per-axis pairs and the single Universal control.
        detailed.detailed = new[] { x.gameObject, y.gameObject };
        detailed.single = universal;
        // The Step slider runs 0.25 to 1.25 and starts at 0.5, and each change calls
        // UIController.SetText. The StepText field starts at "0.50" to match.
        Slider step = Slider(Obj("Step", settings), 0.25f, 1.25f, 0.5f);
        step.onValueChanged.AddPersistentListener(ui, "SetText");
        Set(ui, "sliderStep", step);
        Set(ui, "TextStepC", Field(settings, "StepText", "0.50"));
        // UIController reads the bounds through the fields' Text components, not through the
        // InputFields.
        Set(ui, "MaxX", x._inputMax.textComponent);
        Set(ui, "MinX", x._inputMin.textComponent);
        Set(ui, "MaxY", y._inputMax.textComponent);
        Set(ui, "MinY", y._inputMin.textComponent);
        GameObject speed = Obj("ScrollSpeed", settings);
        // The scroll-speed slider runs 0.1 to 2 and starts at 0.5. Each change calls
        // SliderScrollSpeed.OnChanded, whose trt is set next to the plot's rotator.
        Slider(speed, 0.1f, 2, 0.5f).onValueChanged.AddPersistentListener(speed.AddComponent<SliderScrollSpeed>(), "OnChanded");
        Set(speed.GetComponent<SliderScrollSpeed>(), "trt", rotate);
        GameObject theme = Obj("Theme", settings);
        // Each theme button passes its own colour to UIController.SetColors as a fixed argument.
        Button(theme, "Black", ui, "SetColors", null, new Color(0, 0, 0));
        Button(theme, "Gray", ui, "SetColors", null, new Color(0.5f, 0.5f, 0.5f));
        Button(theme, "White", ui, "SetColors", null, new Color(1, 1, 1));

        // The picker starts hidden. Its six swatch buttons carry only an Image in their colour and
        // no listener.
        GameObject picker = Obj("ColorPicker", canvas, false);
        Set(ui, "_colorPicker", picker.AddComponent<ColorPicker>());
        string[] swatches = { "Red", "Green", "Blue", "Yellow", "Cyan", "Magenta" };
        Color[] colors = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(0, 1, 1), new Color(1, 0, 1) };
        for (int i = 0; i < swatches.Length; i++) Button(picker, swatches[i]).gameObject.AddComponent<Image>().color = colors[i];
        Set(ui, "plotColors", new[] { new Color(1, 0.3f, 0.3f), new Color(0.3f, 1, 0.3f), new Color(0.3f, 0.6f, 1), new Color(1, 0.8f, 0.2f) });

        // The math keyboard: a key per symbol, each passing its text to the screen.
        GameObject keyboard = Obj("Keyboard", canvas);
        MathKeyboardController kbd = keyboard.AddComponent<MathKeyboardController>();
        InputFieldScreen screen = Obj("Screen", keyboard).AddComponent<InputFieldScreen>();
        Set(kbd, "screen", screen);
        // There is one key per space-separated token, and function keys include the opening
        // bracket, so one tap types "sin(". '/' is named Div because Find splits paths on '/' and
        // could not reach a child with that name.
        foreach (string key in "0 1 2 3 4 5 6 7 8 9 . x y + - * / ^ ( ) , sin( cos( tan( sqrt( sqr( abs( log(".Split(' '))
            Button(keyboard, key == "/" ? "Div" : key, screen, "AddText", null, key);
        Button(keyboard, "Backspace", screen, "Backspace");
        Button(keyboard, "Clear", screen, "ResetAll");
        Button(keyboard, "Done", kbd, "Close");

        GameObject loading = Obj("Loading", canvas);
        loading.AddComponent<RotateLoadingImage>().speed = 180;
        Set(ui, "loadingImage", loading);
        // PointInfo starts hidden. Its Close button calls SetPointText with no argument.
        ui.pointClickUI = Obj("PointInfo", canvas, false);
        ui.pointClickCoordText = Label(ui.pointClickUI, "Coord", "");
        ui.pointClickCoordValue = Label(ui.pointClickUI, "Value", "");
        Button(ui.pointClickUI, "Close", ui, "SetPointText");

        // Prompts.
        GameObject warning = Obj("Warning", canvas, false, "UiColoredBack");
        warning.AddComponent<Image>();
        // The header, info text and Ok button go into PanelWarning's private fields. The panel
        // starts hidden and is tagged UiColoredBack.
        PanelWarning panelWarning = warning.AddComponent<PanelWarning>();
        Set(panelWarning, "_textHeader", Label(warning, "Header", ""));
        Set(panelWarning, "_textInfo", Label(warning, "Info", ""));
        Set(panelWarning, "_buttonClick", Button(warning, "Ok"));
        Set(ui, "_panelWarning", panelWarning);
        GameObject rate = Obj("RateUs", canvas, false);
        // Six rating buttons named 0 to 5 pass their number to SetRate, and Later passes -1.
        for (int i = 0; i <= 5; i++) Button(rate, i.ToString(), ui, "SetRate", null, i);
        Button(rate, "Later", ui, "SetRate", null, -1);
        Set(ui, "_panelRateUs", rate);
        GameObject help = Obj("HelpUs", canvas);
        PanelHelpUs helpUs = help.AddComponent<PanelHelpUs>();
        helpUs.ads = help.AddComponent<AdsUnity>();
        Button(help, "Rate", helpUs, "RateUs");
        helpUs.panelThanks = Obj("Thanks", canvas, false);
        helpUs.textRandomThanks = Label(helpUs.panelThanks, "Text", "");
        ui.panelGetFull = Obj("GetFull", canvas, false);
        Button(ui.panelGetFull, "Open", ui, "OpenURL", null, URI_FULL);
        Button(ui.panelGetFull, "Close", ui, "HideGetFull");
        // Never calls DontShowGetFull and then HideGetFull, in the order they are added.
        Button(ui.panelGetFull, "Never", ui, "DontShowGetFull").onClick.AddPersistentListener(ui, "HideGetFull");
        // Full and More are tagged, so each gets an Image and follows the theme.
        Button(canvas, "Full", ui, "ShowPanelGetFull", "UiColored");
        Button more = Button(canvas, "More", null, null, "UiColored");
        URL_universal url = more.gameObject.AddComponent<URL_universal>();
        Set(url, "URI_Android", URI_MORE);
        // More opens URI_MORE through URL_universal.OpenUri, after the link is put into its
        // URI_Android field.
        more.onClick.AddPersistentListener(url, "OpenUri");
        GameObject exit = Obj("Exit", canvas, false);
        Button(exit, "Yes", ui, "CloseApp");
        // No hides the Exit panel by calling SetActive(false) on the panel's own GameObject.
        Button(exit, "No", exit, "SetActive", null, false);
        Set(ui, "panelExit", exit);

        Set(ui, "hiddenColoredObjs", new[] { warning, ui.panelGetFull });
        Set(ui, "scrollContent", list.transform);
        Set(ui, "formulaPrefab", prefab);
        Set(ui, "lineParent", lines.transform);
        // Load runs only after every field and listener is set, so no Awake or OnEnable sees
        // half-wired objects.
        Host.Load();
    }

    static GameObject Obj(string name, GameObject parent, bool active = true, string tag = "Untagged")
    {
        // The tag defaults to Untagged. The parent is attached before SetActive, and an object
        // made inactive stays inactive through Load.
        GameObject g = new GameObject(name) { tag = tag };
        if (parent != null) g.transform.SetParent(parent.transform);
        g.SetActive(active);
        return g;
    }

    static Text Label(GameObject parent, string name, string text)
    {
        // Labels are tagged UiColored so the theme recolours them.
        Text label = Obj(name, parent, true, "UiColored").AddComponent<Text>();
        label.text = text;
        return label;
    }

    static InputField Field(GameObject parent, string name, string text)
    {
        GameObject g = Obj(name, parent);
        InputField field = g.AddComponent<InputField>();
        // Each field gets a child Text as its textComponent before its text is assigned.
        field.textComponent = Label(g, "Text", "");
        field.text = text;
        return field;
    }

    /// <summary>
    /// A tagged button gets an Image with the tag, so that the theme tints it.
    /// </summary>
    static Button Button(GameObject parent, string name, Object target = null, string method = null, string tag = null, object argument = null)
    {
        GameObject g = Obj(name, parent, true, tag ?? "Untagged");
        if (tag != null) g.AddComponent<Image>();
        Button button = g.AddComponent<Button>();
        if (target != null) button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    static Slider Slider(GameObject g, float min, float max, float value)
    {
        Slider slider = g.AddComponent<Slider>();
        // Min and max are set before value, so the value is taken against the final range.
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        return slider;
    }

    // A bound's field recalculates the step whenever its text changes.
    static SliderMinMax Pair(GameObject parent, string name, UIController ui)
    {
        SliderMinMax pair = Obj(name, parent).AddComponent<SliderMinMax>();
        // Both sliders run -50 to 50. Min starts at -10 and max at 10, matching the fields' "-10"
        // and "10".
        Slider(Obj("SliderMin", pair.gameObject), -50, 50, -10);
        Slider(Obj("SliderMax", pair.gameObject), -50, 50, 10);
        pair._inputMin = Field(pair.gameObject, "Min", "-10");
        pair._inputMax = Field(pair.gameObject, "Max", "10");
        pair._inputMin.onValueChanged.AddPersistentListener(ui, "RecalculateStep");
        pair._inputMax.onValueChanged.AddPersistentListener(ui, "RecalculateStep");
        return pair;
    }

    // As the inspector sets a serialized private field.
    static void Set(object target, string field, object value)
    {
        // A name that is not found gives null, so SetValue then throws NullReferenceException.
        // These flags also miss private fields declared on a base class.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
