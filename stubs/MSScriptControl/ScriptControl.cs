// Stand-in for the Microsoft Script Control (MSScriptControl.ScriptControl) with its VBScript
// engine. AddCode compiles VBScript Functions and Run calls one by name. The VBScript understood is
// the part ScriptCommand writes: Function name(args) ... End Function, If ... Then ... [Else ...]
// End If blocks (nested) and one-line Ifs, assignment to the function's name, True/False, And, Or,
// Not, =, <>, <, >, <=, >=, unary minus, numbers, "strings", parentheses, the function's arguments
// and ' comments; keywords and names are case-insensitive as in VBScript. Anything else is a script
// error, thrown as the COMException the real control raises.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace MSScriptControl
{
    public class ScriptControl
    {
        private string _language;
        private readonly Dictionary<string, ScriptFunction> _functions = new Dictionary<string, ScriptFunction>(StringComparer.OrdinalIgnoreCase);

        public string Language
        {
            get { return _language; }
            set
            {
                // Any language other than VBScript is refused here, while the real control also
                // accepts JScript.
                if (!string.Equals(value, "VBScript", StringComparison.OrdinalIgnoreCase))
                    throw new COMException("Only the VBScript language is available.", unchecked((int)0x80004005));
                _language = value;
            }
        }

        /// <summary>
        /// AllowUI is only stored, and nothing in this stub reads it. In the real control it
        /// decides whether a script may show user interface such as MsgBox.
        /// </summary>
        public bool AllowUI { get; set; }

        public void AddCode(string code)
        {
            if (_language == null)
                throw new COMException("The Language property is not set.", unchecked((int)0x80004005));
            foreach (ScriptFunction f in new VBScriptParser(code).ParseProgram())
                _functions[f.Name] = f;
        }

        public object Run(string procedureName, ref object[] parameters)
        {
            ScriptFunction f;
            if (!_functions.TryGetValue(procedureName, out f))
                throw VBScriptParser.Error("Procedure not found: '" + procedureName + "'", 0);
            object[] args = parameters ?? new object[0];
            if (args.Length != f.Parameters.Count)
                throw VBScriptParser.Error("Wrong number of arguments or invalid property assignment: '" + f.Name + "'", 0);
            var frame = new Frame();
            for (int i = 0; i < args.Length; i++)
                frame.Variables[f.Parameters[i]] = args[i];
            foreach (Action<Frame> statement in f.Body)
                statement(frame);
            return frame.Result;
        }
    }

    internal class ScriptFunction
    {
        public string Name;
        public List<string> Parameters = new List<string>();
        public List<Action<Frame>> Body;
    }

    internal class Frame
    {
        public readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public object Result;
    }

    internal enum TokenKind { Name, Number, Text, Symbol, NewLine, End }

    internal class Token
    {
        public TokenKind Kind;
        public string Text;
        public object Value;
        public int Line;
    }

    internal class VBScriptParser
    {
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "and", "or", "not", "xor", "eqv", "imp", "mod", "is", "if", "then", "else", "elseif", "end", "function",
            "sub", "dim", "true", "false", "empty", "null", "nothing", "call", "set", "exit", "for", "next", "do",
            "loop", "while", "wend", "select", "case", "with", "const", "rem"
        };

        private readonly List<Token> _tokens = new List<Token>();
        private int _pos;
        private ScriptFunction _function;

        public VBScriptParser(string code)
        {
            Tokenize(code);
        }

        public static COMException Error(string message, int line)
        {
            return new COMException("Microsoft VBScript error: " + message + (line > 0 ? " (line " + line + ")" : ""), unchecked((int)0x80020101));
        }

        private void Tokenize(string code)
        {
            int line = 1;
            int i = 0;
            while (i < code.Length)
            {
                char c = code[i];
                if (c == '\n')
                {
                    Add(TokenKind.NewLine, "\n", null, line++);
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                    i++;
                else if (c == '\'')
                {
                    while (i < code.Length && code[i] != '\n') i++;
                }
                else if (char.IsLetter(c))
                {
                    int start = i;
                    while (i < code.Length && (char.IsLetterOrDigit(code[i]) || code[i] == '_')) i++;
                    string word = code.Substring(start, i - start);
                    if (word.Equals("rem", StringComparison.OrdinalIgnoreCase))
                        while (i < code.Length && code[i] != '\n') i++;
                    else
                        Add(TokenKind.Name, word, null, line);
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < code.Length && char.IsDigit(code[i + 1])))
                {
                    int start = i;
                    while (i < code.Length && (char.IsDigit(code[i]) || code[i] == '.')) i++;
                    string number = code.Substring(start, i - start);
                    int whole;
                    double real;
                    if (int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out whole))
                        Add(TokenKind.Number, number, whole, line);
                    else if (double.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out real))
                        Add(TokenKind.Number, number, real, line);
                    else
                        throw Error("Syntax error", line);
                }
                else if (c == '"')
                {
                    var text = new System.Text.StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= code.Length || code[i] == '\n')
                            throw Error("Unterminated string constant", line);
                        if (code[i] == '"')
                        {
                            if (i + 1 < code.Length && code[i + 1] == '"') { text.Append('"'); i += 2; continue; }
                            i++;
                            break;
                        }
                        text.Append(code[i++]);
                    }
                    Add(TokenKind.Text, text.ToString(), text.ToString(), line);
                }
                else if (c == '<' && i + 1 < code.Length && (code[i + 1] == '>' || code[i + 1] == '='))
                {
                    Add(TokenKind.Symbol, code.Substring(i, 2), null, line);
                    i += 2;
                }
                else if (c == '>' && i + 1 < code.Length && code[i + 1] == '=')
                {
                    Add(TokenKind.Symbol, ">=", null, line);
                    i += 2;
                }
                else if ("=<>(),-".IndexOf(c) >= 0)
                {
                    Add(TokenKind.Symbol, c.ToString(), null, line);
                    i++;
                }
                else
                    throw Error("Invalid character", line);
            }
            Add(TokenKind.End, "end of script", null, line);
        }

        private void Add(TokenKind kind, string text, object value, int line)
        {
            _tokens.Add(new Token { Kind = kind, Text = text, Value = value, Line = line });
        }

        private Token Peek { get { return _tokens[_pos]; } }

        private bool IsWord(string word)
        {
            return Peek.Kind == TokenKind.Name && Peek.Text.Equals(word, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsSymbol(string symbol)
        {
            return Peek.Kind == TokenKind.Symbol && Peek.Text == symbol;
        }

        private Token Expect(bool found, string what)
        {
            if (!found)
                throw Error("Expected " + what, Peek.Line);
            return _tokens[_pos++];
        }

        private void SkipNewLines()
        {
            while (Peek.Kind == TokenKind.NewLine) _pos++;
        }

        private string ExpectName()
        {
            return Expect(Peek.Kind == TokenKind.Name && !Keywords.Contains(Peek.Text), "identifier").Text;
        }

        public List<ScriptFunction> ParseProgram()
        {
            var functions = new List<ScriptFunction>();
            SkipNewLines();
            while (Peek.Kind != TokenKind.End)
            {
                Expect(IsWord("function"), "statement");
                _function = new ScriptFunction { Name = ExpectName() };
                if (IsSymbol("("))
                {
                    _pos++;
                    if (!IsSymbol(")"))
                    {
                        _function.Parameters.Add(ExpectName());
                        while (IsSymbol(",")) { _pos++; _function.Parameters.Add(ExpectName()); }
                    }
                    Expect(IsSymbol(")"), "')'");
                }
                Expect(Peek.Kind == TokenKind.NewLine, "end of statement");
                _function.Body = ParseBlock();
                Expect(IsWord("end"), "'End'");
                Expect(IsWord("function"), "'Function'");
                functions.Add(_function);
                if (Peek.Kind != TokenKind.End)
                    Expect(Peek.Kind == TokenKind.NewLine, "end of statement");
                SkipNewLines();
            }
            return functions;
        }

        /// <summary>Statements, each ending its line, up to End or Else.</summary>
        private List<Action<Frame>> ParseBlock()
        {
            var block = new List<Action<Frame>>();
            while (true)
            {
                SkipNewLines();
                if (IsWord("end") || IsWord("else"))
                    return block;
                if (Peek.Kind == TokenKind.End)
                    throw Error("Expected 'End'", Peek.Line);
                block.Add(ParseStatement());
                Expect(Peek.Kind == TokenKind.NewLine, "end of statement");
            }
        }

        private Action<Frame> ParseStatement()
        {
            if (IsWord("if"))
            {
                _pos++;
                Func<Frame, object> condition = ParseExpression();
                Expect(IsWord("then"), "'Then'");
                var thenPart = new List<Action<Frame>>();
                var elsePart = new List<Action<Frame>>();
                if (Peek.Kind == TokenKind.NewLine)
                {
                    thenPart = ParseBlock();
                    if (IsWord("else"))
                    {
                        _pos++;
                        elsePart = ParseBlock();
                    }
                    Expect(IsWord("end"), "'End If'");
                    Expect(IsWord("if"), "'If'");
                }
                else
                {
                    thenPart.Add(ParseStatement());
                    if (IsWord("else"))
                    {
                        _pos++;
                        elsePart.Add(ParseStatement());
                    }
                }
                int line = Peek.Line;
                return frame =>
                {
                    foreach (Action<Frame> statement in ToBoolean(condition(frame), line) ? thenPart : elsePart)
                        statement(frame);
                };
            }
            if (Peek.Kind == TokenKind.Name && !Keywords.Contains(Peek.Text))
            {
                Token target = _tokens[_pos++];
                Expect(IsSymbol("="), "'='");
                Func<Frame, object> value = ParseExpression();
                if (target.Text.Equals(_function.Name, StringComparison.OrdinalIgnoreCase))
                    return frame => frame.Result = value(frame);
                if (_function.Parameters.Contains(target.Text, StringComparer.OrdinalIgnoreCase))
                    return frame => frame.Variables[target.Text] = value(frame);
                // Assigning to a name that is neither the function's own name nor one of its
                // parameters throws here. Real VBScript without Option Explicit creates the
                // variable on its first assignment instead.
                throw Error("Variable is undefined: '" + target.Text + "'", target.Line);
            }
            throw Error("Expected statement", Peek.Line);
        }

        private Func<Frame, object> ParseExpression()
        {
            Func<Frame, object> left = ParseAnd();
            while (IsWord("or"))
            {
                _pos++;
                Func<Frame, object> l = left, r = ParseAnd();
                left = frame => Logic(l(frame), r(frame), false);
            }
            return left;
        }

        private Func<Frame, object> ParseAnd()
        {
            Func<Frame, object> left = ParseNot();
            while (IsWord("and"))
            {
                _pos++;
                Func<Frame, object> l = left, r = ParseNot();
                left = frame => Logic(l(frame), r(frame), true);
            }
            return left;
        }

        private Func<Frame, object> ParseNot()
        {
            if (!IsWord("not"))
                return ParseComparison();
            int line = _tokens[_pos++].Line;
            Func<Frame, object> operand = ParseNot();
            return frame =>
            {
                object v = operand(frame);
                if (v is bool) return !(bool)v;
                return ~ToLong(v, line);
            };
        }

        private Func<Frame, object> ParseComparison()
        {
            Func<Frame, object> left = ParseUnary();
            while (Peek.Kind == TokenKind.Symbol && Array.IndexOf(new[] { "=", "<>", "<", ">", "<=", ">=" }, Peek.Text) >= 0)
            {
                Token op = _tokens[_pos++];
                Func<Frame, object> l = left, r = ParseUnary();
                left = frame =>
                {
                    int c = Compare(l(frame), r(frame), op.Line);
                    switch (op.Text)
                    {
                        case "=": return c == 0;
                        case "<>": return c != 0;
                        case "<": return c < 0;
                        case ">": return c > 0;
                        case "<=": return c <= 0;
                        default: return c >= 0;
                    }
                };
            }
            return left;
        }

        private Func<Frame, object> ParseUnary()
        {
            if (!IsSymbol("-"))
                return ParsePrimary();
            int line = _tokens[_pos++].Line;
            Func<Frame, object> operand = ParseUnary();
            // Negation always gives a Double here, even for an integer operand. VBScript keeps the
            // operand's numeric subtype, so -5 stays an Integer.
            return frame => -ToDouble(operand(frame), line);
        }

        private Func<Frame, object> ParsePrimary()
        {
            Token t = Peek;
            if (t.Kind == TokenKind.Number || t.Kind == TokenKind.Text)
            {
                _pos++;
                return frame => t.Value;
            }
            if (IsWord("true") || IsWord("false"))
            {
                _pos++;
                bool b = IsTrueWord(t.Text);
                return frame => b;
            }
            if (IsSymbol("("))
            {
                _pos++;
                Func<Frame, object> inner = ParseExpression();
                Expect(IsSymbol(")"), "')'");
                return inner;
            }
            if (t.Kind == TokenKind.Name && !Keywords.Contains(t.Text))
            {
                _pos++;
                // Reading a name that is not a parameter throws here. Real VBScript without Option
                // Explicit gives Empty for an undeclared variable.
                if (!_function.Parameters.Contains(t.Text, StringComparer.OrdinalIgnoreCase))
                    throw Error("Variable is undefined: '" + t.Text + "'", t.Line);
                return frame => frame.Variables[t.Text];
            }
            throw Error("Expected expression", t.Line);
        }

        private static bool IsTrueWord(string word)
        {
            return word.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private static object Logic(object a, object b, bool and)
        {
            if (a is bool && b is bool)
                return and ? (bool)a && (bool)b : (bool)a || (bool)b;
            long x = ToLong(a, 0), y = ToLong(b, 0);
            return and ? x & y : x | y;
        }

        private static bool ToBoolean(object v, int line)
        {
            if (v is bool) return (bool)v;
            string s = v as string;
            if (s != null && (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("false", StringComparison.OrdinalIgnoreCase)))
                return IsTrueWord(s);
            return ToDouble(v, line) != 0;
        }

        private static double ToDouble(object v, int line)
        {
            if (v == null) return 0;
            if (v is bool) return (bool)v ? -1 : 0;
            string s = v as string;
            double d;
            if (s == null)
                return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            throw Error("Type mismatch: '" + s + "'", line);
        }

        private static long ToLong(object v, int line)
        {
            return (long)Math.Round(ToDouble(v, line));
        }

        /// <summary>Strings compare by code; a number is less than a string; Empty is 0 or "".</summary>
        private static int Compare(object a, object b, int line)
        {
            if (a == null && b is string) a = "";
            if (b == null && a is string) b = "";
            bool aText = a is string, bText = b is string;
            if (aText && bText) return Math.Sign(string.CompareOrdinal((string)a, (string)b));
            if (aText) return 1;
            if (bText) return -1;
            return ToDouble(a, line).CompareTo(ToDouble(b, line));
        }
    }
}
