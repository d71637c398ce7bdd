/*
 * Calculate works in two passes. ToPostfix runs a shunting-yard over the characters, reading each
 * run of digits and dots as one number and ordering operators by Priority. Evaluate then folds the
 * postfix list on a float stack, with Apply doing each operation. Every operator, function letters
 * included, pops two operands. There is no unary minus, so "-5" fails for a missing operand and
 * must be written as "0-5". Spaces are unknown symbols.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Evaluates the text PaintGrid.ReadInput and CalcPoint produce: numbers, + - * / ^, brackets and
/// the function letters a s c t q k (abs, sin, cos, tan, sqrt, sqr) and l (log), each binary with
/// the leading 1 as its left operand. The infix text is turned into reverse Polish notation first.
/// Malformed text throws.
/// </summary>
public static class RPN
{
    private const string OPERATORS = "+-*/^asctqkl";

    public static bool IsNumber(char c)
    {
        // Dots count as digits, so "1.2.3" forms one token that float.Parse then rejects.
        return char.IsDigit(c) || c == '.';
    }

    public static float Calculate(string input)
    {
        return Evaluate(ToPostfix(input));
    }

    /// <summary>
    /// + - lowest, then * /, then ^, then the function letters. ^ and the letters are
    /// right-associative, so "1s1c(x)" is sin(cos(x)) and "2^1s(x)" is 2^sin(x).
    /// </summary>
    private static int Priority(char op)
    {
        switch (op)
        {
            case '+':
            case '-':
                return 1;
            case '*':
            case '/':
                return 2;
            case '^':
                return 3;
            // Every other character, and so every function letter, gets 4.
            default:
                return 4;
        }
    }

    private static List<string> ToPostfix(string input)
    {
        List<string> output = new List<string>();
        Stack<char> ops = new Stack<char>();
        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];
            if (IsNumber(c))
            {
                int start = i;
                // The run extends while the next character is a digit or dot. i stops on the run's
                // last character, and the for loop's i++ moves past it: "12+3" gives 12, 3, +.
                while (i + 1 < input.Length && IsNumber(input[i + 1]))
                {
                    i++;
                }
                output.Add(input.Substring(start, i - start + 1));
            }
            else if (c == '(')
            {
                ops.Push(c);
            }
            else if (c == ')')
            {
                // Operators are popped down to the matching '('. The bracket itself is dropped and
                // never output.
                while (ops.Count > 0 && ops.Peek() != '(')
                {
                    output.Add(ops.Pop().ToString());
                }
                if (ops.Count == 0)
                {
                    throw new FormatException("Unmatched ')'");
                }
                ops.Pop();
            }
            else if (OPERATORS.IndexOf(c) >= 0)
            {
                // Higher-priority operators are always popped, equal ones only for
                // left-associative operators. "8-2-1" gives 8 2 - 1 - = 5, while "2^3^2" gives 2 3
                // 2 ^ ^ = 2^9 = 512.
                bool rightAssociative = Priority(c) >= 3;
                while (ops.Count > 0 && ops.Peek() != '(' && (Priority(ops.Peek()) > Priority(c) || (!rightAssociative && Priority(ops.Peek()) == Priority(c))))
                {
                    output.Add(ops.Pop().ToString());
                }
                ops.Push(c);
            }
            else
            {
                throw new FormatException("Unknown symbol '" + c + "'");
            }
        }
        // A '(' left on the stack at the end was never closed.
        while (ops.Count > 0)
        {
            char op = ops.Pop();
            if (op == '(')
            {
                throw new FormatException("Unmatched '('");
            }
            output.Add(op.ToString());
        }
        return output;
    }

    private static float Evaluate(List<string> postfix)
    {
        Stack<float> stack = new Stack<float>();
        foreach (string token in postfix)
        {
            // Number tokens start with a digit or dot. Operator tokens are a single character.
            if (IsNumber(token[0]))
            {
                stack.Push(float.Parse(token, CultureInfo.InvariantCulture));
                continue;
            }
            if (stack.Count < 2)
            {
                throw new FormatException("Missing operand for '" + token + "'");
            }
            // b is popped first, so the top of the stack is the right operand: "1s(0)" becomes 1 0
            // s, which is 1*sin(0) = 0.
            float b = stack.Pop();
            float a = stack.Pop();
            stack.Push(Apply(token[0], a, b));
        }
        // Empty input leaves no value, and two numbers with no operator leave two, so both throw.
        if (stack.Count != 1)
        {
            throw new FormatException("Malformed expression");
        }
        return stack.Pop();
    }

    private static float Apply(char op, float a, float b)
    {
        switch (op)
        {
            case '+': return a + b;
            case '-': return a - b;
            case '*': return a * b;
            // Division by zero gives infinity or NaN, not an exception.
            case '/': return a / b;
            case '^': return MathF.Pow(a, b);
            case 'a': return a * MathF.Abs(b);
            case 's': return a * MathF.Sin(b);
            case 'c': return a * MathF.Cos(b);
            case 't': return a * MathF.Tan(b);
            case 'q': return a * MathF.Sqrt(b);
            // For example, 1k(3) is 1*3*3 = 9.
            case 'k': return a * b * b;
            // Only 'l' reaches this case. MathF.Log(a, b) is the logarithm of a to base b.
            default: return MathF.Log(a, b);
        }
    }
}
