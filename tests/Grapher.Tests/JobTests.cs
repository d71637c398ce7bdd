/*
 * Drives the example's scene as a user would: each test calls Start, sends Do commands written as
 * text (type, tap with an optional world point, slide, wait, key, drag) and asserts on objects
 * reached by slash paths, where a segment like #1 picks a child by its position. Points gives a
 * panel's plotted values, which are checked against its formula to three decimals. The saved
 * formulas.json under data and the PlayerPrefs values outlive Start, so a second Start checks what
 * was saved and restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the design, driven through the example's scene as a user would.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void StartShowsASampleThenRestoresSavedFormulasAndTheme()
    {
        Start();
        Assert.Equal(new[] { "Header", Panel(), "Add" }, Enumerable.Range(0, 3).Select(i => Find("Canvas/Formulas/#" + i).name));
        Assert.NotEmpty(Get<InputField>("Canvas/Formulas/#1/Formula").text);
        Assert.NotEmpty(Points(Panel()));

        // Two saved panels, named by their keys: a plots x in blue and is collapsed; b plots y in
        // red, is open and has its plot hidden. Four children then means no sample panel is added.
        File.WriteAllText(Path.Combine(data, "formulas.json"), "{\"a\":{\"formula\":\"x\",\"color\":{\"r\":0,\"g\":0,\"b\":1,\"a\":1},\"isOpen\":false,\"isShowPlot\":true}," +
            "\"b\":{\"formula\":\"y\",\"color\":{\"r\":1,\"g\":0,\"b\":0,\"a\":1},\"isOpen\":true,\"isShowPlot\":false}}");
        // A saved theme of 1,1,1 comes back as a white background with a black settings button.
        PlayerPrefs.SetString("color", "1,1,1");
        Start();
        Assert.Equal(4, Find("Canvas/Formulas").transform.childCount);
        Assert.Equal("x", Get<InputField>("Canvas/Formulas/a/Formula").text);
        Assert.Equal(new Color(0, 0, 1), Get<Image>("Canvas/Formulas/a/Color").color);
        Assert.False(Get<Animator>("Canvas/Formulas/a").GetBool("isOpen"));
        Assert.All(Points("a"), p => Assert.Equal(p.x, p.z, 3));
        Assert.True(Get<Toggle>("Canvas/Formulas/b/Hide").isOn);
        Assert.Empty(Points("b"));
        Assert.Equal(new Color(1, 1, 1), Get<Camera>("Camera").backgroundColor);
        Assert.Equal(new Color(0, 0, 0), Get<Image>("Canvas/SettingsButton").color);
    }

    [Fact]
    public void TypedFormulaIsPlottedCentredWithAxes()
    {
        Start();
        Do("type Canvas/Formulas/#1/Formula 2sin(x)+cos(y)", "wait 0.3");
        // At 0.3 seconds the loading indicator is still up; after the longer wait it is gone.
        Assert.True(Shown("Canvas/Loading"));
        Do("wait 10");
        Assert.False(Shown("Canvas/Loading"));
        List<Vector3> points = Points(Panel());
        // There are over 41 × 41 = 1681 points, yet the first surface mesh has 32 × 32 = 1024
        // vertices, so the surface spans more than one mesh.
        Assert.True(points.Count > 41 * 41);
        Assert.All(points, p => Assert.Equal(2 * MathF.Sin(p.x) + MathF.Cos(p.y), p.z, 3));
        MeshFilter surface = Find("Plot/Lines/" + Panel() + "_lines/#0").GetComponent<MeshFilter>();
        Assert.Equal(32 * 32, surface.mesh.vertices.Length);
        Vector3 corner = surface.transform.localPosition + surface.mesh.vertices[0];
        // The first vertex is the corner at x = −10 of the default range; comparing the ToString
        // output checks it to two decimals.
        Assert.Equal(new Vector3(-10, 10, 2 * MathF.Sin(-10) + MathF.Cos(-10)).ToString(), corner.ToString());
        LineRenderer axisX = Get<LineRenderer>("Plot/Lines/AxisX"), axisZ = Get<LineRenderer>("Plot/Lines/AxisZ");
        Assert.Equal(new[] { -10f, 10f }, new[] { axisX.GetPosition(0).x, axisX.GetPosition(1).x });
        Assert.Equal(new[] { points.Min(p => p.z), points.Max(p => p.z) }, new[] { axisZ.GetPosition(0).z, axisZ.GetPosition(1).z });
        Assert.Equal(UIController.instance.offset, Find("Plot/Lines").transform.localPosition);
        // The lines are shifted by the offset, whose y is the middle of the value range.
        Assert.Equal((points.Min(p => p.z) + points.Max(p => p.z)) / 2, UIController.instance.offset.y, 3);

        Do("type Canvas/Formulas/#1/Formula sin(x", "wait 10");
        Assert.Empty(Points(Panel()));
        Do("type Canvas/Formulas/#1/Formula x+", "wait 10");
        Assert.Empty(Points(Panel()));
        // An unclosed bracket or a trailing operator plots nothing, and the loading indicator does
        // not stay up afterwards.
        Assert.False(Shown("Canvas/Loading"));
        Do("type Canvas/Formulas/#1/Formula x+y", "wait 10");
        Assert.All(Points(Panel()), p => Assert.Equal(p.x + p.y, p.z, 3));
        Assert.NotEmpty(Points(Panel()));

        Do("type Canvas/Formulas/#1/Formula 5+1/x", "wait 10");
        // Over the symmetric x range, 1/x is symmetric about 0, so the middle stays at 5.
        Assert.Equal(5, UIController.instance.offset.y, 3);
        Do("type Canvas/Formulas/#1/Formula log(x)", "wait 10");
        Assert.Empty(Points(Panel()));
        Start();
        // Formula x with X running from 2 to 10 gives values 2 to 10, a middle of (2 + 10) / 2 =
        // 6; the second settings tap closes the panel and replots.
        Do("type Canvas/Formulas/#1/Formula x", "wait 10", "tap Canvas/SettingsButton", "type Canvas/Settings/X/Min 2", "tap Canvas/SettingsButton", "wait 10");
        Assert.Equal(6, UIController.instance.offset.y, 3);
    }

    [Fact]
    public void KeyboardEditsTheFormula()
    {
        Start();
        Do("type Canvas/Formulas/#1/Formula x", "tap Canvas/Formulas/#1/Keyboard");
        Assert.True(Shown("Canvas/Keyboard"));
        // Div followed by Backspace removes the division just entered, leaving x+sin(y).
        Do("tap Canvas/Keyboard/+", "tap Canvas/Keyboard/sin(", "tap Canvas/Keyboard/y", "tap Canvas/Keyboard/Div", "tap Canvas/Keyboard/Backspace", "tap Canvas/Keyboard/)");
        // A tap at (−1, 0) on the first screen text puts the cursor at the front, so the 2 lands
        // before x.
        Do("tap Canvas/Keyboard/Screen/Texts/#0 -1 0", "tap Canvas/Keyboard/2");
        Assert.Equal("2x+sin(y)", Get<InputFieldScreen>("Canvas/Keyboard/Screen").text);
        Do("tap Canvas/Keyboard/Done", "wait 10");
        Assert.False(Shown("Canvas/Keyboard"));
        Assert.Equal("2x+sin(y)", Get<InputField>("Canvas/Formulas/#1/Formula").text);
        Assert.All(Points(Panel()), p => Assert.Equal(2 * p.x + MathF.Sin(p.y), p.z, 3));

        Do("tap Canvas/Formulas/#1/Keyboard", "tap Canvas/Keyboard/Clear", "tap Canvas/Keyboard/y", "tap Canvas/Keyboard/Done");
        Assert.Equal("y", Get<InputField>("Canvas/Formulas/#1/Formula").text);
    }

    [Fact]
    public void AddPanelsUpToFour()
    {
        Start();
        // After two adds the Add button is still shown; the third add makes four panels and hides
        // it.
        Do("tap Canvas/Formulas/Add", "tap Canvas/Formulas/Add");
        Assert.True(Shown("Canvas/Formulas/Add"));
        Do("tap Canvas/Formulas/Add", "wait 10");
        Assert.False(Shown("Canvas/Formulas/Add"));
        Assert.Equal(6, Find("Canvas/Formulas").transform.childCount);
        Assert.NotEmpty(Points(Panel(1)));
        // Splitting yields one piece more than there are occurrences of the formula key, so 4
        // means all four panels are saved.
        Assert.Equal(4, File.ReadAllText(Path.Combine(data, "formulas.json")).Split("formula\"").Length - 1);
    }

    [Fact]
    public void DeletePanel()
    {
        Start();
        Do("tap Canvas/Formulas/Add", "wait 10");
        string deleted = Panel(1), kept = Panel(2);
        // Deleting #1 moves the other added panel up into its place.
        Do("tap Canvas/Formulas/#1/Delete");
        Assert.Equal(kept, Panel(1));
        // Its lines object is gone, so the lookup throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Find("Plot/Lines/" + deleted + "_lines"));
        Assert.DoesNotContain(deleted, File.ReadAllText(Path.Combine(data, "formulas.json")));
        Start();
        Assert.Equal(new[] { "Header", kept, "Add" }, Enumerable.Range(0, 3).Select(i => Find("Canvas/Formulas/#" + i).name));
    }

    [Fact]
    public void HideAndShowPlot()
    {
        Start();
        Do("type Canvas/Formulas/#1/Formula x+5", "wait 10", "tap Canvas/Formulas/#1/Hide");
        Assert.False(Shown("Plot/Lines/" + Panel() + "_lines"));
        // x + 5 over x from −10 to 10 gives values from −5 to 15; with that plot hidden the Z axis
        // ends at 0, and it ends at 15 once the plot is shown again.
        Assert.Equal(0, Get<LineRenderer>("Plot/Lines/AxisZ").GetPosition(1).z);
        Do("tap Canvas/Formulas/#1/Hide");
        Assert.True(Shown("Plot/Lines/" + Panel() + "_lines"));
        Assert.Equal(15, Get<LineRenderer>("Plot/Lines/AxisZ").GetPosition(1).z, 3);
    }

    [Fact]
    public void CollapseAndExpandPanel()
    {
        Start();
        Do("tap Canvas/Formulas/#1/Open");
        Assert.False(Get<Animator>("Canvas/Formulas/#1").GetBool("isOpen"));
        Assert.Contains("\"isOpen\":false", File.ReadAllText(Path.Combine(data, "formulas.json")));
        Do("tap Canvas/Formulas/#1/Open");
        Assert.True(Get<Animator>("Canvas/Formulas/#1").GetBool("isOpen"));
    }

    [Fact]
    public void PickFormulaColour()
    {
        Start();
        Do("tap Canvas/Formulas/#1/Color");
        Assert.True(Shown("Canvas/ColorPicker"));
        Do("tap Canvas/ColorPicker/Blue");
        Assert.False(Shown("Canvas/ColorPicker"));
        Assert.Equal(new Color(0, 0, 1), Get<Image>("Canvas/Formulas/#1/Color").color);
        // The choice reaches the swatch, the saved item's colour and the panel's line material.
        Assert.Equal(new Color(0, 0, 1), Item().color.GetColor());
        Assert.Equal(new Color(0, 0, 1), Find("Plot/Lines/" + Panel() + "_lines").GetComponentInChildren<LineRenderer>().material.color);
    }

    [Fact]
    public void SettingsReplotOnCloseWhenChanged()
    {
        Start();
        // The Universal slider sets both axes: a value of 5 gives X max 5 and Y min −5.
        Do("tap Canvas/SettingsButton", "slide Canvas/Settings/Universal 5");
        Assert.Equal("5", Get<InputField>("Canvas/Settings/X/Max").text);
        Assert.Equal("-5", Get<InputField>("Canvas/Settings/Y/Min").text);
        Do("tap Canvas/SettingsButton", "wait 10");
        Assert.Equal(5, Get<LineRenderer>("Plot/Lines/AxisX").GetPosition(1).x);
        Assert.All(Points(Panel()), p => Assert.InRange(p.x, -5, 5));
        int plots = AdNetworksManager.instance.plotsCounter;
        // Opening and closing settings without a change does not replot; changing Step and then
        // closing counts exactly one plot.
        Do("tap Canvas/SettingsButton", "tap Canvas/SettingsButton", "wait 1");
        Assert.Equal(plots, AdNetworksManager.instance.plotsCounter);
        Do("tap Canvas/SettingsButton", "slide Canvas/Settings/Step 1.25", "tap Canvas/SettingsButton", "wait 10");
        Assert.Equal(plots + 1, AdNetworksManager.instance.plotsCounter);
        Assert.Equal("0.63", Get<InputField>("Canvas/Settings/StepText").text);
    }

    [Fact]
    public void ThemeColourRecoloursAndIsSaved()
    {
        Start();
        Do("tap Canvas/Settings/Theme/White");
        Assert.Equal(new Color(1, 1, 1), Get<Camera>("Camera").backgroundColor);
        Assert.Equal(new Color(1, 1, 1), Get<Image>("Canvas/Formulas").color);
        Assert.Equal(new Color(0, 0, 0), Get<Image>("Canvas/SettingsButton").color);
        Assert.Equal(new Color(0, 0, 0), Get<Text>("Canvas/Formulas/Header").color);
        Assert.Equal(new Color(0, 0, 0), UIController.instance.matSph.color);
        Assert.Equal(new Color(0, 0, 0), Get<TextMesh>("Plot/Lines/Point/Label").color);
        Start();
        Assert.Equal(new Color(1, 1, 1), Get<Camera>("Camera").backgroundColor);
        // Recolouring while the canvas is inactive still leaves the first-run notice, never
        // accepted in this test, shown once the canvas is active again.
        Find("Canvas").SetActive(false);
        UIController.instance.SetColors(new Color(0, 0, 0));
        Find("Canvas").SetActive(true);
        Assert.True(Shown("Canvas/Warning"));
    }

    [Fact]
    public void TapSurfaceReadsPoint()
    {
        Start();
        Do("type Canvas/Formulas/#1/Formula x*y", "wait 10");
        // The point (2, −3, 6), taken relative to the lines object, reads as x = 2, y = 3 and
        // value 2 · 3 = 6, so a surface coordinate of −3 stands for y = 3.
        Vector3 world = Find("Plot/Lines/" + Panel() + "_lines").transform.position + new Vector3(2, -3, 6);
        Do(FormattableString.Invariant($"tap Plot/Lines/{Panel()}_lines/#0 {world.x} {world.y} {world.z}"));
        Assert.True(Shown("Canvas/PointInfo"));
        Assert.Equal("2, 3", Get<Text>("Canvas/PointInfo/Coord").text);
        Assert.Equal("6", Get<Text>("Canvas/PointInfo/Value").text);
        Do("tap Canvas/PointInfo/Close");
        Assert.False(Shown("Canvas/PointInfo"));
        Do(FormattableString.Invariant($"tap Plot/Lines/{Panel()}_lines/#0 {world.x} {world.y} {world.z}"));
        // A replot closes the point info that the second tap reopened.
        Do("type Canvas/Formulas/#1/Formula x", "wait 1");
        Assert.False(Shown("Canvas/PointInfo"));
    }

    [Fact]
    public void DragRotatesAtSavedSpeed()
    {
        Start();
        Do("slide Canvas/Settings/ScrollSpeed 1.5");
        Start();
        Do("drag 10 20");
        // A drag of (10, 20) at the saved speed 1.5 turns the plot by 20 · 1.5 = 30 about x and by
        // −10 · 1.5 = −15 about y; a replot resets the rotation.
        Assert.Equal(new Vector3(30, -15, 0), Find("Plot").transform.localEulerAngles);
        Do("type Canvas/Formulas/#1/Formula x", "wait 1");
        Assert.Equal(Vector3.zero, Find("Plot").transform.localEulerAngles);
    }

    [Fact]
    public void FirstRunNoticesShowInTurnUntilAccepted()
    {
        Start();
        string[] infos = { "Simple entertaining and educational app.", "New features currently in Beta", "Thanks for choosing us!" };
        foreach (string info in infos)
        {
            Assert.True(Shown("Canvas/Warning"));
            Assert.Equal(info, Get<Text>("Canvas/Warning/Info").text);
            // The license flag stays 0 until the third notice is accepted, and a restart after
            // that shows no notice.
            Assert.Equal(0, PlayerPrefs.GetInt("isLicenseAccepted"));
            Do("tap Canvas/Warning/Ok");
        }
        Assert.False(Shown("Canvas/Warning"));
        Start();
        Assert.False(Shown("Canvas/Warning"));
    }

    [Fact]
    public void RatePromptAfterScheduledTime()
    {
        Start();
        AcceptNotices();
        // With the notices accepted, a rate time one minute in the past brings up the prompt after
        // the wait and a plot.
        PlayerPrefs.SetString("RateTime", DateTime.Now.AddMinutes(-1).ToString());
        Do("wait 30", "type Canvas/Formulas/#1/Formula x", "wait 10");
        Assert.True(Shown("Canvas/RateUs"));
        Assert.Contains("OpenURL ", Output(() => Do("tap Canvas/RateUs/5")));
        Assert.False(Shown("Canvas/RateUs"));
        Assert.Equal("Thanks!", Get<Text>("Canvas/Warning/Header").text);
        // RateTime is pushed to DateTime.MaxValue, written and compared in the current culture's
        // format, so the prompt is not due again.
        Assert.Equal(DateTime.MaxValue.ToString(), PlayerPrefs.GetString("RateTime"));

        Assert.Contains("OpenURL ", Output(() => Do("tap Canvas/HelpUs/Rate")));
        Assert.False(Shown("Canvas/HelpUs"));
        Assert.True(Shown("Canvas/Thanks"));
        Assert.NotEmpty(Get<Text>("Canvas/Thanks/Text").text);
    }

    [Fact]
    public void GetFullPanelAndMoreLink()
    {
        Start();
        Do("tap Canvas/Full");
        Assert.True(Shown("Canvas/GetFull"));
        Do("tap Canvas/GetFull/Close", "tap Canvas/Full");
        Assert.Contains("OpenURL https://", Output(() => Do("tap Canvas/GetFull/Open")));
        // Never is kept across the restart, so Full no longer opens the panel; More still opens an
        // https link.
        Do("tap Canvas/GetFull/Never");
        Assert.False(Shown("Canvas/GetFull"));
        Start();
        Do("tap Canvas/Full");
        Assert.False(Shown("Canvas/GetFull"));
        Assert.Contains("OpenURL https://", Output(() => Do("tap Canvas/More")));
    }

    [Fact]
    public void BackKeyTogglesExitAndYesQuits()
    {
        Start();
        Do("key escape");
        Assert.True(Shown("Canvas/Exit"));
        Do("key escape");
        Assert.False(Shown("Canvas/Exit"));
        Do("key escape");
        // Output captures what the tap prints, which is exactly Quit, and Host.quit is set.
        Assert.Equal("Quit", Output(() => Do("tap Canvas/Exit/Yes")).Trim());
        Assert.True(Host.quit);
    }
}
