/*
 * Tests of the grapher's rules against a scene built fresh for each test: expression evaluation
 * and its errors, formula rewriting, plot offsets, step and bounds sliders, palette colours, the
 * saved-file fallback, rate-prompt scheduling and keyboard caret moves. Most tests call Start,
 * drive the UI with text commands through Do, then read components back by scene path. Shared
 * state such as PlayerPrefs and UIController.instance is set up or checked directly where the rule
 * depends on it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the jobs rest on, grouped by part.
/// </summary>
public class RuleTests : SceneTest
{
    /// <summary>
    /// The cases pin down precedence and associativity: 8-2-3 is (8-2)-3 = 3, 2*3^2 = 2*9 = 18, and
    /// 2^3^2 = 2^(3^2) = 2^9 = 512 rather than 64, so power groups from the right. Single letters
    /// before parentheses are function names, and 1/0 must give positive infinity rather than
    /// throw.
    /// </summary>
    [Theory]
    [InlineData("1+2*3", 7)]
    [InlineData("8-2-3", 3)]
    [InlineData("8/2/2", 2)]
    [InlineData("2*3^2", 18)]
    [InlineData("2^3^2", 512)]
    [InlineData("(1+2)*3", 9)]
    [InlineData("1s(2)^2", 0.826822)]
    [InlineData("2^1q(4)", 4)]
    [InlineData("1s1c(1)", 0.514395)]
    [InlineData("3a(0-2)+1t(0)", 6)]
    [InlineData("2k(3)", 18)]
    [InlineData("(8)l2", 3)]
    [InlineData("1/0", float.PositiveInfinity)]
    public void RpnPrecedenceAndFunctionLetters(string text, float expected)
    {
        // Compares to four decimal places, so irrational results only need to match the expected
        // value that far.
        Assert.Equal(expected, RPN.Calculate(text), 4);
    }

    /// <summary>
    /// A dangling operator, unbalanced brackets, an unknown symbol and two bracket groups with no
    /// operator between them must each throw FormatException.
    /// </summary>
    [Theory]
    [InlineData("1+")]
    [InlineData("(1+2")]
    [InlineData("1+2)")]
    [InlineData("1#2")]
    [InlineData("(1)(2)")]
    public void RpnRejectsMalformedText(string text)
    {
        Assert.Throws<FormatException>(() => RPN.Calculate(text));
    }

    /// <summary>
    /// Columns are formula, x, y and the expected CalcPoint value. The cases cover implicit
    /// multiplication (2x, xy, 2(x+1), 2abs(x)), unary minus and the two-argument log. Dividing by
    /// y = 0 must give NaN here, while the RPN test above expects infinity for 1/0.
    /// </summary>
    [Theory]
    [InlineData("2x", 3, 0, 6)]
    [InlineData("-x", 2, 0, -2)]
    [InlineData("xy", 2, -3, -6)]
    [InlineData("x*(-y)", 2, 3, -6)]
    [InlineData("2(x+1)", 1, 0, 4)]
    [InlineData("2sin(x)+cos(y)", 1, 2, 1.266782)]
    [InlineData("sqrt(x^2+y^2)", 3, 4, 5)]
    [InlineData("log(x,2)", 8, 0, 3)]
    [InlineData("lg(x)", 100, 0, 2)]
    [InlineData("sqr(x)-abs(y)", 3, -2, 7)]
    [InlineData("x/y", 1, 0, float.NaN)]
    [InlineData("x/y", 1, 0.5, 2)]
    [InlineData("2abs(x)", -3, 0, 6)]
    public void ReadInputRewritesTheFormulaForCalcPoint(string formula, float x, float y, float expected)
    {
        Start(0.1f);
        // The 0.3 s wait lets the typed formula be read and rewritten before CalcPoint is called.
        Do("type Canvas/Formulas/#1/Formula " + formula, "wait 0.3");
        Assert.Equal(expected, Get<PaintGrid>("Canvas/Formulas/#1").CalcPoint(x, y), 4);
    }

    [Fact]
    public void OffsetIsTheCentreOfAllOffsetsWithYNegated()
    {
        Start(0.1f);
        UIController ui = UIController.instance;
        // Removes the entry keyed by the first panel's name, so only the two offsets set below
        // count.
        ui.DelOffset(Panel());
        ui.SetOffset("a", new Vector3(0, 2, 0));
        ui.SetOffset("b", new Vector3(4, 6, 2));
        // Centre of (0,2,0) and (4,6,2) is (2,4,1); with y negated that becomes (2,-4,1).
        Assert.Equal(new Vector3(2, -4, 1), ui.offset);
        ui.DelOffset("a");
        ui.DelOffset("b");
        // Once every entry is deleted the offset goes back to zero.
        Assert.Equal(Vector3.zero, ui.offset);
    }

    [Fact]
    public void StepRangeFollowsTheAreaAndKeepsTheHandle()
    {
        Start(0.1f);
        Slider step = Get<Slider>("Canvas/Settings/Step");
        Assert.Equal(new[] { 0.25f, 1.25f }, new[] { step.minValue, step.maxValue });
        // Shrinking the area to -2..2 on both axes must shrink the step range to 0.05..0.25, and
        // the step text shows the handle's value as 0.10.
        Get<InputField>("Canvas/Settings/X/Min").text = "-2";
        Get<InputField>("Canvas/Settings/X/Max").text = "2";
        Get<InputField>("Canvas/Settings/Y/Min").text = "-2";
        Get<InputField>("Canvas/Settings/Y/Max").text = "2";
        Assert.Equal(new[] { 0.05f, 0.25f }, new[] { step.minValue, step.maxValue });
        Assert.Equal("0.10", Get<InputField>("Canvas/Settings/StepText").text);
        // Setting X max equal to X min leaves a zero-width X range, yet the step range must stay
        // positive at 0.01..0.05.
        Get<InputField>("Canvas/Settings/X/Max").text = "-2";
        Assert.Equal(0.01f, step.minValue);
        Assert.Equal(0.05f, step.maxValue, 5);
    }

    [Fact]
    public void ColourCounterWrapsAroundThePalette()
    {
        Host.SetDataFolder(data);
        // Starting the counter at 4 selects the palette entry the first item is expected to get.
        PlayerPrefs.SetInt("colorCounter", 4);
        Start(0.1f);
        Assert.Equal(new Color(1, 0.3f, 0.3f), Item().color.GetColor());
        // Three added items bring the stored counter back to 4, which only holds if the counter
        // wraps around the palette.
        Do("tap Canvas/Formulas/Add", "tap Canvas/Formulas/Add", "tap Canvas/Formulas/Add");
        Assert.Equal(new Color(1, 0.8f, 0.2f), Item(1).color.GetColor());
        Assert.Equal(4, PlayerPrefs.GetInt("colorCounter"));
    }

    [Fact]
    public void SavedNullStartsWithASample()
    {
        Directory.CreateDirectory(data);
        // A saved file holding the literal null must not leave the list empty: three children
        // appear under Formulas and the first item has a formula.
        File.WriteAllText(Path.Combine(data, "formulas.json"), "null");
        Start(0.1f);
        Assert.Equal(3, Find("Canvas/Formulas").transform.childCount);
        Assert.NotEmpty(Item().formula);
    }

    [Fact]
    public void RatePromptSchedulingAndSetRateBranches()
    {
        Start(0.1f);
        UIController ui = UIController.instance;
        // Before 30 seconds of running, CheckRateUs must not store a RateTime yet.
        ui.CheckRateUs();
        Assert.False(PlayerPrefs.HasKey("RateTime"));
        Host.Run(30);
        ui.CheckRateUs();
        // After the run, the prompt is scheduled about five minutes ahead.
        Assert.InRange(DateTime.Parse(PlayerPrefs.GetString("RateTime")), DateTime.Now.AddMinutes(4), DateTime.Now.AddMinutes(6));
        Assert.False(Shown("Canvas/RateUs"));
        // A RateTime that does not parse keeps the prompt hidden.
        PlayerPrefs.SetString("RateTime", "soon");
        ui.CheckRateUs();
        Assert.False(Shown("Canvas/RateUs"));

        // SetRate(3) writes nothing to the console, defers the prompt to DateTime.MaxValue and
        // shows a warning mentioning the next update.
        Assert.Empty(Output(() => ui.SetRate(3)));
        Assert.Equal(DateTime.MaxValue.ToString(), PlayerPrefs.GetString("RateTime"));
        Assert.Contains("next update", Get<Text>("Canvas/Warning/Info").text);
        // SetRate(-1) reschedules the prompt about a day ahead and hides it.
        ui.SetRate(-1);
        Assert.InRange(DateTime.Parse(PlayerPrefs.GetString("RateTime")), DateTime.Now.AddHours(23), DateTime.Now.AddHours(25));
        Assert.False(Shown("Canvas/RateUs"));
    }

    [Fact]
    public void BoundsPairKeepsAGapOfOne()
    {
        Start(0.1f);
        // Sliding X min to 20 stops at 9, one below X max, and the input field follows the slider.
        Do("tap Canvas/Settings/Detailed", "slide Canvas/Settings/X/SliderMin 20");
        Assert.Equal(9, Get<Slider>("Canvas/Settings/X/SliderMin").value);
        Assert.Equal("9", Get<InputField>("Canvas/Settings/X/Min").text);
        // Typing -30 into X max keeps the slider at 10, one above X min at 9.
        Do("type Canvas/Settings/X/Max -30");
        Assert.Equal(10, Get<Slider>("Canvas/Settings/X/SliderMax").value);
        Do("slide Canvas/Settings/X/SliderMin 0");
        Assert.Equal("0", Get<InputField>("Canvas/Settings/X/Min").text);
    }

    [Fact]
    public void TypedUniversalValueMirrorsOnlyWhenShownAndResetsToZero()
    {
        Start(0.1f);
        // The value 007 is normalised to 7 and mirrored as a symmetric range, so Y max becomes 7
        // and X min becomes -7.
        Do("type Canvas/Settings/Universal/Value 007");
        Assert.Equal(7, Get<Slider>("Canvas/Settings/Universal").value);
        Assert.Equal("7", Get<InputField>("Canvas/Settings/Universal/Value").text);
        Assert.Equal("7", Get<InputField>("Canvas/Settings/Y/Max").text);
        Assert.Equal("-7", Get<InputField>("Canvas/Settings/X/Min").text);
        // Text that does not parse resets the value to 0.
        Do("type Canvas/Settings/Universal/Value abc");
        Assert.Equal("0", Get<InputField>("Canvas/Settings/Universal/Value").text);
        Assert.Equal("0", Get<InputField>("Canvas/Settings/X/Min").text);
        // After tapping Detailed, a typed value no longer reaches the bounds, so X max stays 0.
        Do("tap Canvas/Settings/Detailed", "type Canvas/Settings/Universal/Value 5");
        Assert.Equal("0", Get<InputField>("Canvas/Settings/X/Max").text);
    }

    [Fact]
    public void ScreenCaretFollowsInsertsTapsAndBackspace()
    {
        Start(0.1f);
        // Backspace on a cleared screen leaves the caret at 0.
        Do("tap Canvas/Formulas/#1/Keyboard", "tap Canvas/Keyboard/Clear", "tap Canvas/Keyboard/Backspace");
        InputFieldScreen screen = Get<InputFieldScreen>("Canvas/Keyboard/Screen");
        Assert.Equal(0, screen.caretPosition);
        Do("tap Canvas/Keyboard/sin(", "tap Canvas/Keyboard/x", "tap Canvas/Keyboard/Screen/Texts/#0 1 0");
        Assert.Equal(4, screen.caretPosition);
        // The y inserted before the tap is removed by the backspace, leaving sin(x with the caret
        // at 4.
        Do("tap Canvas/Keyboard/y", "tap Canvas/Keyboard/Screen/Texts/#2 -1 0", "tap Canvas/Keyboard/Backspace");
        Assert.Equal("sin(x", screen.text);
        Assert.Equal(4, screen.caretPosition);
    }
}
