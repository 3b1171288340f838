// Stand-in for torneTec.EIF.Action (the action language): parsing actions once and running them through function processors.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace torneTec.EIF.Action
{
    using Container = torneTec.EIF.Container.Container;

    // A parsed action: statements separated by ';'. A syntax error makes Process return false and GetValue Invalid.
    public class ActionBase<T> where T : ValueType
    {
        internal delegate ValueType Evaluation(IFunctionProcessor iFunctionProcessor, Container Flags);

        // Thrown while running when a read or write function fails or no processor takes a write.
        internal class ActionFailure : Exception
        {
        }

        private readonly IList<Evaluation> statements;

        internal ActionBase(IList<Evaluation> statements)
        {
            this.statements = statements;
        }

        public bool Process(IFunctionProcessor iFunctionProcessor, Container Flags)
        {
            return Run(iFunctionProcessor, Flags, out ValueType value);
        }

        // The value of the last statement; Invalid for an empty action or when a statement fails.
        public ValueType GetValue(IFunctionProcessor iFunctionProcessor, Container Flags)
        {
            Run(iFunctionProcessor, Flags, out ValueType value);
            return value;
        }

        private bool Run(IFunctionProcessor iFunctionProcessor, Container Flags, out ValueType value)
        {
            value = ValueType.Invalid;
            if (statements == null)
            {
                return false;
            }
            try
            {
                foreach (Evaluation statement in statements)
                {
                    value = statement(iFunctionProcessor, Flags) ?? ValueType.Invalid;
                }
                return true;
            }
            catch (ActionFailure)
            {
                value = ValueType.Invalid;
                return false;
            }
        }
    }

    public static class ActionExpression<T> where T : ValueType
    {
        public static ActionBase<T> GetAction(string text)
        {
            try
            {
                return new ActionBase<T>(new Parser(text ?? "").ParseAll());
            }
            catch (FormatException)
            {
                return new ActionBase<T>(null);
            }
        }

        // Recursive descent over C precedence; each node becomes a closure evaluated against the processor.
        private class Parser
        {
            private static readonly string[][] Levels =
            {
                new[] { "||" }, new[] { "&&" }, new[] { "|" }, new[] { "^" }, new[] { "&" },
                new[] { "==", "!=" }, new[] { "<", "<=", ">", ">=" }, new[] { "<<", ">>" },
                new[] { "+", "-" }, new[] { "*", "/", "%" },
            };
            private static readonly string[] TwoCharOperators = { "<<", ">>", "<=", ">=", "==", "!=", "&&", "||" };
            private const string OneCharOperators = "+-*/%~!&^|<>()?:,;=";

            private static readonly ValueType Prototype = ValueType.New<T>(0);

            private readonly List<string> tokens = new List<string>();
            private int pos;

            public Parser(string text)
            {
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    int j = i + 1;
                    if (char.IsWhiteSpace(c))
                    {
                        i++;
                        continue;
                    }
                    if (char.IsLetterOrDigit(c) || c == '_')
                    {
                        while (j < text.Length && (char.IsLetterOrDigit(text[j]) || text[j] == '_'
                            || (text[j] == '.' && !char.IsDigit(c) && j + 1 < text.Length && (char.IsLetter(text[j + 1]) || text[j + 1] == '_'))))
                        {
                            j++;
                        }
                    }
                    else if (i + 1 < text.Length && Array.IndexOf(TwoCharOperators, text.Substring(i, 2)) >= 0)
                    {
                        j = i + 2;
                    }
                    else if (OneCharOperators.IndexOf(c) < 0)
                    {
                        throw new FormatException("unexpected character '" + c + "'");
                    }
                    tokens.Add(text.Substring(i, j - i));
                    i = j;
                }
            }

            private string Peek => pos < tokens.Count ? tokens[pos] : null;

            private static bool IsName(string token) => token != null && (char.IsLetter(token[0]) || token[0] == '_');

            private string Next()
            {
                if (pos >= tokens.Count)
                {
                    throw new FormatException("unexpected end");
                }
                return tokens[pos++];
            }

            private void Expect(string token)
            {
                if (Next() != token)
                {
                    throw new FormatException("expected '" + token + "'");
                }
            }

            public IList<ActionBase<T>.Evaluation> ParseAll()
            {
                var statements = new List<ActionBase<T>.Evaluation>();
                while (pos < tokens.Count)
                {
                    if (Peek == ";")
                    {
                        pos++;
                        continue;
                    }
                    statements.Add(ParseStatement());
                    if (pos < tokens.Count)
                    {
                        Expect(";");
                    }
                }
                return statements;
            }

            // name = expr, name(args) = expr, or a plain expression.
            private ActionBase<T>.Evaluation ParseStatement()
            {
                if (IsName(Peek))
                {
                    int start = pos;
                    string name = Next();
                    IList<ActionBase<T>.Evaluation> args = Peek == "(" ? ParseArguments() : new List<ActionBase<T>.Evaluation>();
                    if (Peek == "=")
                    {
                        pos++;
                        ActionBase<T>.Evaluation expression = ParseExpression();
                        return (p, f) =>
                        {
                            IList<ValueType> parameters = Evaluate(args, p, f);
                            ValueType value = expression(p, f);
                            if (p == null || !p.Write(name, parameters, value, f))
                            {
                                throw new ActionBase<T>.ActionFailure();
                            }
                            return value;
                        };
                    }
                    pos = start;
                }
                return ParseExpression();
            }

            private ActionBase<T>.Evaluation ParseExpression()
            {
                ActionBase<T>.Evaluation condition = ParseBinary(0);
                if (Peek != "?")
                {
                    return condition;
                }
                pos++;
                ActionBase<T>.Evaluation positive = ParseExpression();
                Expect(":");
                ActionBase<T>.Evaluation negative = ParseExpression();
                return (p, f) =>
                {
                    ValueType c = condition(p, f);
                    if (!(bool)c)
                    {
                        return ValueType.Invalid;
                    }
                    return (ulong)c != 0 ? positive(p, f) : negative(p, f);
                };
            }

            private ActionBase<T>.Evaluation ParseBinary(int level)
            {
                if (level == Levels.Length)
                {
                    return ParseUnary();
                }
                ActionBase<T>.Evaluation left = ParseBinary(level + 1);
                while (Peek != null && Array.IndexOf(Levels[level], Peek) >= 0)
                {
                    string op = Next();
                    ActionBase<T>.Evaluation l = left;
                    ActionBase<T>.Evaluation r = ParseBinary(level + 1);
                    bool logical = op == "&&" || op == "||";
                    left = (p, f) =>
                    {
                        ValueType a = l(p, f);
                        if (!(bool)a)
                        {
                            return ValueType.Invalid;
                        }
                        if (logical && (op == "&&") == ((ulong)a == 0))
                        {
                            return Prototype.Binary(op, (ulong)a, (ulong)a);
                        }
                        ValueType b = r(p, f);
                        return (bool)b ? Prototype.Binary(op, (ulong)a, (ulong)b) : ValueType.Invalid;
                    };
                }
                return left;
            }

            private ActionBase<T>.Evaluation ParseUnary()
            {
                string op = Peek;
                if (op == "-" || op == "~" || op == "!" || op == "+")
                {
                    pos++;
                    ActionBase<T>.Evaluation operand = ParseUnary();
                    if (op == "+")
                    {
                        return operand;
                    }
                    return (p, f) =>
                    {
                        ValueType a = operand(p, f);
                        return (bool)a ? Prototype.Unary(op, (ulong)a) : ValueType.Invalid;
                    };
                }
                return ParsePrimary();
            }

            private ActionBase<T>.Evaluation ParsePrimary()
            {
                string token = Next();
                if (token == "(")
                {
                    ActionBase<T>.Evaluation inner = ParseExpression();
                    Expect(")");
                    return inner;
                }
                if (char.IsDigit(token[0]))
                {
                    bool hex = token.Length > 2 && (token.StartsWith("0x") || token.StartsWith("0X"));
                    if (!ulong.TryParse(hex ? token.Substring(2) : token, hex ? NumberStyles.AllowHexSpecifier : NumberStyles.None,
                        CultureInfo.InvariantCulture, out ulong number))
                    {
                        throw new FormatException("bad number '" + token + "'");
                    }
                    ValueType constant = ValueType.New<T>(number);
                    return (p, f) => constant;
                }
                if (!IsName(token))
                {
                    throw new FormatException("unexpected '" + token + "'");
                }
                string name = token;
                IList<ActionBase<T>.Evaluation> args = Peek == "(" ? ParseArguments() : new List<ActionBase<T>.Evaluation>();
                return (p, f) =>
                {
                    IList<ValueType> parameters = Evaluate(args, p, f);
                    if (p == null)
                    {
                        return ValueType.Invalid;
                    }
                    if (!p.Read(name, parameters, out ValueType value, f))
                    {
                        throw new ActionBase<T>.ActionFailure();
                    }
                    return value ?? ValueType.Invalid;
                };
            }

            private IList<ActionBase<T>.Evaluation> ParseArguments()
            {
                var args = new List<ActionBase<T>.Evaluation>();
                Expect("(");
                if (Peek == ")")
                {
                    pos++;
                    return args;
                }
                args.Add(ParseExpression());
                while (Peek == ",")
                {
                    pos++;
                    args.Add(ParseExpression());
                }
                Expect(")");
                return args;
            }

            private static IList<ValueType> Evaluate(IList<ActionBase<T>.Evaluation> args, IFunctionProcessor p, Container f)
            {
                var values = new List<ValueType>(args.Count);
                foreach (ActionBase<T>.Evaluation arg in args)
                {
                    values.Add(arg(p, f));
                }
                return values;
            }
        }
    }
}
