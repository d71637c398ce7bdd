/*
 * Drives the built scene as a user would. Main has Scene.Build make the scene, runs one second of
 * frames, then hands each input line to Command. Command acts on an object located by Find and
 * then advances one frame through Host, so every command's effects have run before the next line
 * is read. Find walks a slash-separated path starting from the roots Host.Roots returns. The ls
 * command prints the active objects through List, and an exception from any command is printed
 * while reading goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, runs frames and takes the user's commands from standard input, one
/// a line, until quit, end of input, or the app's own Quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The data folder defaults to "data". Scene.Build passes it to Host.SetDataFolder, which
        // also loads the saved PlayerPrefs from it.
        Scene.Build(args.Length > 0 ? args[0] : "data");
        // At 0.05 s a frame this is 20 frames, so Start, the first Updates and short coroutines
        // have run before the first command.
        Host.Run(1);
        string line;
        // Host.quit is tested first, so a Quit raised by the app stops the loop before another
        // line is read.
        while (!Host.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Console.Write(Command(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Carries out one command as the host would, then runs a frame; returns what ls prints.
    /// </summary>
    public static string Command(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string output = "";
        if (w.Length == 0) return output;
        // Words from the third on are parsed as invariant-culture floats, and a word that does not
        // parse becomes 0, so "tap A 1 x" gives {1, 0}. Commands that need no numbers ignore the
        // array.
        float[] numbers = w.Skip(2).Select(n => float.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
        switch (w[0])
        {
            case "tap":
                // A command without a path word throws IndexOutOfRangeException, which Main prints
                // as an error.
                Tap(Find(w[1]), numbers);
                break;
            case "type":
                InputField field = Find(w[1]).GetComponent<InputField>();
                // The words are rejoined with single spaces, so repeated spaces in the input are
                // lost. onEndEdit is then invoked by hand, as ending an edit would.
                field.text = string.Join(" ", w.Skip(2));
                field.onEndEdit.Invoke(field.text);
                break;
            case "slide":
                // This needs a number: "slide A" alone throws at numbers[0].
                Find(w[1]).GetComponent<Slider>().value = numbers[0];
                break;
            case "key":
                // Only escape is known. Any other key name does nothing, but the frame still runs.
                if (w[1] == "escape") Host.PressKey(KeyCode.Escape);
                break;
            case "drag":
                Vector3 start = Input.mousePosition, delta = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0);
                // Six frames run with the button held, at 0, 1/5 … 5/5 of the offset. For "drag
                // 100 0" from (0,0), x goes 0, 20, 40, 60, 80, 100. The first SetMouse also counts
                // as a button-down, because the button was not held before.
                for (int i = 0; i <= 5; i++)
                {
                    Host.SetMouse(start + delta * (i / 5f), true);
                    Host.Frame();
                }
                // The release at the end point is seen in the frame Command runs after the switch.
                Host.SetMouse(start + delta, false);
                break;
            case "wait":
                // For example, "wait 0.5" runs 10 frames at 0.05 s each, plus the one after the
                // switch.
                Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "ls":
                StringBuilder text = new StringBuilder();
                // With a path, only that object's subtree is listed; otherwise every root from
                // Host.Roots is listed.
                foreach (GameObject g in w.Length > 1 ? new[] { Find(w[1]) } : Host.Roots().ToArray()) List(g, 0, text);
                output = text.ToString();
                break;
            default:
                // An unknown command returns before the frame, so it does not advance time.
                return "unknown command: " + w[0] + "\n";
        }
        Host.Frame();
        return output;
    }

    /// <summary>
    /// Names from a root joined by '/'; "#N" picks the N-th child.
    /// </summary>
    public static GameObject Find(string path)
    {
        Transform t = null;
        foreach (string part in path.Split('/'))
        {
            var children = t == null ? Host.Roots().Select(g => g.transform).ToList() : t.children;
            // A "#N" part indexes the children directly, so an N out of range throws
            // ArgumentOutOfRangeException instead of the not-found message. A name part takes the
            // first child with that exact name; "Formulas/#2" is the third child of Formulas.
            t = part.StartsWith("#") ? children[int.Parse(part.Substring(1))] : children.Find(c => c.name == part);
            if (t == null) throw new ArgumentException("no object " + path);
        }
        return t.gameObject;
    }

    /// <summary>
    /// Every reaction the object supports fires, in this order: Button click, Toggle flip,
    /// EventTrigger pointer-down, then click handler. Fewer than two numbers put the point at the
    /// origin, and a third number sets z.
    /// </summary>
    static void Tap(GameObject g, float[] p)
    {
        // activeInHierarchy also fails when a parent is inactive.
        if (!g.activeInHierarchy) throw new InvalidOperationException(g.name + " is not shown");
        Vector3 point = p.Length < 2 ? Vector3.zero : new Vector3(p[0], p[1], p.Length > 2 ? p[2] : 0);
        Button button = g.GetComponent<Button>();
        if (button != null) button.onClick.Invoke();
        Toggle toggle = g.GetComponent<Toggle>();
        if (toggle != null) toggle.isOn = !toggle.isOn;
        EventTrigger trigger = g.GetComponent<EventTrigger>();
        if (trigger != null)
        {
            // The mouse is moved to the point, unpressed, before the pointer-down callbacks run,
            // so they see it as Input.mousePosition.
            Host.SetMouse(point, false);
            foreach (EventTrigger.Entry entry in trigger.triggers)
                if (entry.eventID == EventTriggerType.PointerDown) entry.callback.Invoke(new PointerEventData());
        }
        IPointerClickHandler handler = g.GetComponent<IPointerClickHandler>();
        if (handler != null) handler.OnPointerClick(new PointerEventData { pointerCurrentRaycast = new RaycastResult { worldPosition = point } });
    }

    /// <summary>
    /// Each call writes one line for the object, indented two spaces per level, then recurses.
    /// activeSelf ignores parents, so only an object that is itself inactive is skipped, together
    /// with its whole subtree.
    /// </summary>
    static void List(GameObject g, int depth, StringBuilder text)
    {
        if (!g.activeSelf) return;
        text.Append(new string(' ', depth * 2)).Append(g.name);
        Transform t = g.transform;
        // Position and angles are printed only when some axis is non-zero.
        if (t.localPosition.x != 0 || t.localPosition.y != 0 || t.localPosition.z != 0) text.Append(" at=" + t.localPosition);
        if (t.localEulerAngles.x != 0 || t.localEulerAngles.y != 0 || t.localEulerAngles.z != 0) text.Append(" angles=" + t.localEulerAngles);
        foreach (Component c in g.components)
        {
            if (c is Text) text.Append(" \"" + ((Text)c).text + "\"");
            if (c is Image) text.Append(" " + ((Image)c).color);
            if (c is InputField) text.Append(" field=\"" + ((InputField)c).text + "\"");
            if (c is Slider) text.Append(" slider=" + ((Slider)c).value + " of " + ((Slider)c).minValue + ".." + ((Slider)c).maxValue);
            if (c is Toggle) text.Append(" toggle=" + (((Toggle)c).isOn ? "on" : "off"));
            if (c is LineRenderer) text.Append(" points=" + ((LineRenderer)c).positionCount);
            // A MeshFilter without a mesh prints vertices=0.
            if (c is MeshFilter) text.Append(" vertices=" + (((MeshFilter)c).mesh == null ? 0 : ((MeshFilter)c).mesh.vertices.Length));
            if (c is TextMesh) text.Append(" \"" + ((TextMesh)c).text + "\"");
            if (c is Camera) text.Append(" background=" + ((Camera)c).backgroundColor);
            // Animator bools print as name=value in the dictionary's order.
            if (c is Animator) foreach (var flag in ((Animator)c).bools) text.Append(" " + flag.Key + "=" + flag.Value);
        }
        text.Append('\n');
        foreach (Transform child in t.children) List(child.gameObject, depth + 1, text);
    }
}
