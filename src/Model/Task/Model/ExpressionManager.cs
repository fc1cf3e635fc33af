/*
 * Evaluates expression strings by compiling each one into a tree of Func<object> closures, cached
 * per exact string, and then running it. Tokenize splits the text. A recursive-descent chain from
 * ParseOr down to ParsePrimary then sets precedence, lowest first, and builds a closure at each
 * level. Identifiers resolve through reflection over the public types of this assembly and
 * UnityEngine's. Names that do not resolve are kept as NamespaceRef so that dotted parts can join
 * into a full type name. Parser state lives in fields, so one Compile must finish before another
 * starts. At run time values convert loosely through ToBool, ToNumber and AreEqual.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// 配置表达式（任务/引导/解锁条件、剧情函数）求值器。
/// 支持：数字、'字符串'/"字符串"、true/false/null、() 、! - * / % + - &lt; &lt;= &gt; &gt;= == != &amp;&amp; ||、多句用 ; 分隔（返回最后一句）。
/// 标识符按类名解析：类名.成员 先找静态成员，再找单例 Instance 上的成员；成员可为属性、字段或方法，可链式访问，
/// 例：BuildModel.GetBuildAmount(101) >= 2 &amp;&amp; TaskModel.IsFinished(3)、UIManager.IsOpen('BuildPreviewPanel')、GameObject.Find('UIRoot/BottomMenuPanel/BuildBtn')
/// </summary>
public class ExpressionManager : Singleton<ExpressionManager>
{
    /// <summary>
    /// Entries are never removed. A Compile that throws is not cached, so a bad expression is
    /// parsed and logged again on every Run.
    /// </summary>
    private Dictionary<string, Func<object>> m_Cache = new Dictionary<string, Func<object>>();
    /// <summary>
    /// Built lazily on the first FindType and keyed by both full and simple type names.
    /// </summary>
    private Dictionary<string, Type> m_Types;

    /// <summary>
    /// Token list and cursor for the Compile in progress.
    /// </summary>
    private List<string> m_Tokens;
    private int m_Pos;

    /// <summary>
    /// 条件为空时成立，否则求值为 true 才成立
    /// </summary>
    public bool CheckCondition(string condition)
    {
        // Only a real bool true passes. A result of 1 or a non-empty string fails here even though
        // ToBool would treat it as true, and errors fail because Run returns false.
        return string.IsNullOrEmpty(condition) || Run(condition) is bool b && b;
    }

    /// <summary>
    /// 求值；出错时记录日志并返回 false
    /// </summary>
    public object Run(string expression)
    {
        try
        {
            Func<object> func;
            if (!m_Cache.TryGetValue(expression, out func))
            {
                func = Compile(expression);
                m_Cache.Add(expression, func);
            }
            object result = func();
            // A bare unresolved name such as 'Foo' yields a NamespaceRef. It is turned into an
            // error so it does not pass silently as a value.
            if (result is NamespaceRef) throw new Exception("找不到 " + ((NamespaceRef)result).Name);
            return result;
        }
        catch (Exception e)
        {
            Singleton<LogMgr>.Instance.LogError("表达式错误：", expression, e.Message);
            // Returning false rather than null makes any failed expression read as an unmet
            // condition.
            return false;
        }
    }

    #region 解析
    private Func<object> Compile(string expression)
    {
        m_Tokens = Tokenize(expression);
        m_Pos = 0;
        List<Func<object>> list = new List<Func<object>>();
        while (m_Pos < m_Tokens.Count)
        {
            // Empty statements such as ';;' are skipped.
            if (Accept(";")) continue;
            list.Add(ParseOr());
            // After each statement the next token must be ';' or the end. In '1 2', for example,
            // the parser throws on '2'.
            if (m_Pos < m_Tokens.Count && !Accept(";")) throw new Exception("多余的符号 " + m_Tokens[m_Pos]);
        }
        // Every statement runs on each call and only the last value is returned. Input made only
        // of separators returns null.
        return () =>
        {
            object result = null;
            for (int i = 0; i < list.Count; i++) result = list[i]();
            return result;
        };
    }

    private static List<string> Tokenize(string s)
    {
        List<string> tokens = new List<string>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            int start = i;
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '\'' || c == '"')
            {
                // A string ends at the next quote of the same kind, with no escapes, so 'it"s' is
                // one string.
                i = s.IndexOf(c, i + 1);
                if (i < 0) throw new Exception("字符串未结束");
                // The stored token keeps a leading double-quote marker so ParsePrimary can tell a
                // string from an identifier. For example, 'abc' becomes the token "abc.
                tokens.Add("\"" + s.Substring(start + 1, i - start - 1));
                i++;
            }
            else if (char.IsDigit(c))
            {
                while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                // Digits and dots are read together, so '1.2.3' becomes one token that
                // double.Parse later rejects. A leading '.' does not start a number.
                tokens.Add(s.Substring(start, i - start));
            }
            else if (char.IsLetter(c) || c == '_')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                // true, false and null arrive here as identifiers and are separated out in
                // ParsePrimary.
                tokens.Add(s.Substring(start, i - start));
            }
            else
            {
                // Two-character operators are tried first so that '<=' is not split. A lone '=',
                // '&' or '|' matches neither set and throws.
                string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                if (two == "&&" || two == "||" || two == "==" || two == "!=" || two == "<=" || two == ">=")
                {
                    tokens.Add(two);
                    i += 2;
                }
                else if ("()!<>+-*/%.,;".IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else throw new Exception("无法识别的字符 " + c);
            }
        }
        return tokens;
    }

    private bool Accept(string token)
    {
        // Consumes the token only on an exact match. At the end of input it returns false rather
        // than throwing.
        if (m_Pos < m_Tokens.Count && m_Tokens[m_Pos] == token)
        {
            m_Pos++;
            return true;
        }
        return false;
    }

    private void Expect(string token)
    {
        if (!Accept(token)) throw new Exception("缺少 " + token);
    }

    private Func<object> ParseOr()
    {
        Func<object> left = ParseAnd();
        while (Accept("||"))
        {
            // a and b are fresh locals on each loop pass. Capturing left directly would make the
            // closure call itself once left is reassigned.
            Func<object> a = left, b = ParseAnd();
            // Short-circuits, so b runs only when a is false. The result is a bool, not an
            // operand's value.
            left = () => ToBool(a()) || ToBool(b());
        }
        return left;
    }

    private Func<object> ParseAnd()
    {
        Func<object> left = ParseEquality();
        while (Accept("&&"))
        {
            Func<object> a = left, b = ParseEquality();
            // Short-circuits, so b runs only when a is true.
            left = () => ToBool(a()) && ToBool(b());
        }
        return left;
    }

    private Func<object> ParseEquality()
    {
        Func<object> left = ParseRelation();
        while (true)
        {
            // isEqual is declared inside the loop, so each closure keeps its own operator. Chains
            // are left-associative: 'a == b == true' compares (a == b) with true.
            bool isEqual = Accept("==");
            if (!isEqual && !Accept("!=")) return left;
            Func<object> a = left, b = ParseRelation();
            left = () => AreEqual(a(), b()) == isEqual;
        }
    }

    private Func<object> ParseRelation()
    {
        Func<object> left = ParseAdd();
        while (m_Pos < m_Tokens.Count)
        {
            // Both sides go through ToNumber, so comparing non-numeric strings throws at run time.
            string op = m_Tokens[m_Pos];
            if (op != "<" && op != "<=" && op != ">" && op != ">=") break;
            m_Pos++;
            Func<object> a = left, b = ParseAdd();
            left = () =>
            {
                double x = ToNumber(a()), y = ToNumber(b());
                switch (op)
                {
                    case "<": return x < y;
                    case "<=": return x <= y;
                    case ">": return x > y;
                    default: return x >= y;
                }
            };
        }
        return left;
    }

    private Func<object> ParseAdd()
    {
        Func<object> left = ParseMul();
        while (m_Pos < m_Tokens.Count && (m_Tokens[m_Pos] == "+" || m_Tokens[m_Pos] == "-"))
        {
            bool isAdd = m_Tokens[m_Pos++] == "+";
            Func<object> a = left, b = ParseMul();
            left = () =>
            {
                object x = a(), y = b();
                // '+' concatenates when either side is a string, so 'a' + 1 gives "a1" while 1 + 2
                // gives the double 3. '-' always parses, so '5' - 1 gives 4.
                if (isAdd && (x is string || y is string)) return string.Concat(x, y);
                return isAdd ? ToNumber(x) + ToNumber(y) : ToNumber(x) - ToNumber(y);
            };
        }
        return left;
    }

    private Func<object> ParseMul()
    {
        Func<object> left = ParseUnary();
        while (m_Pos < m_Tokens.Count && (m_Tokens[m_Pos] == "*" || m_Tokens[m_Pos] == "/" || m_Tokens[m_Pos] == "%"))
        {
            string op = m_Tokens[m_Pos++];
            Func<object> a = left, b = ParseUnary();
            left = () =>
            {
                double x = ToNumber(a()), y = ToNumber(b());
                // All arithmetic is in doubles: 7 / 2 gives 3.5, 1 / 0 gives Infinity, and 7 % 0
                // gives NaN, with no exception.
                return op == "*" ? x * y : op == "/" ? x / y : x % y;
            };
        }
        return left;
    }

    private Func<object> ParseUnary()
    {
        // Unary operators recurse, so '!!x' and '--x' nest. They bind tighter than '*' but looser
        // than member access, so '-A.B' negates A.B.
        if (Accept("!"))
        {
            Func<object> a = ParseUnary();
            return () => !ToBool(a());
        }
        if (Accept("-"))
        {
            Func<object> a = ParseUnary();
            return () => -ToNumber(a());
        }
        return ParsePostfix();
    }

    private Func<object> ParsePostfix()
    {
        Func<object> target = ParsePrimary();
        while (Accept("."))
        {
            if (m_Pos >= m_Tokens.Count) throw new Exception("缺少成员名");
            string name = m_Tokens[m_Pos++];
            // A '(' straight after the name makes this a call. A null args list means property or
            // field access, and an empty list means a call with no arguments.
            List<Func<object>> args = Accept("(") ? ParseArgs() : null;
            Func<object> owner = target;
            // owner, name and args are per-iteration locals, so each link in a chain such as A.B.C
            // keeps its own target.
            target = () => GetMember(owner(), name, args);
        }
        return target;
    }

    private List<Func<object>> ParseArgs()
    {
        List<Func<object>> args = new List<Func<object>>();
        // An immediate ')' gives an empty list, which still marks the member as a method call.
        if (Accept(")")) return args;
        do
        {
            args.Add(ParseOr());
        } while (Accept(","));
        Expect(")");
        return args;
    }

    private Func<object> ParsePrimary()
    {
        if (m_Pos >= m_Tokens.Count) throw new Exception("表达式不完整");
        string token = m_Tokens[m_Pos++];
        if (token == "(")
        {
            Func<object> inner = ParseOr();
            Expect(")");
            return inner;
        }
        // The leading marker from Tokenize identifies a string literal and is stripped.
        if (token[0] == '"')
        {
            string str = token.Substring(1);
            return () => str;
        }
        if (char.IsDigit(token[0]))
        {
            // Every number literal becomes a double and is parsed with the invariant culture, so
            // '.' is always the decimal point.
            object number = double.Parse(token, CultureInfo.InvariantCulture);
            return () => number;
        }
        if (!char.IsLetter(token[0]) && token[0] != '_') throw new Exception("意外的符号 " + token);
        switch (token)
        {
            case "true": return () => true;
            case "false": return () => false;
            case "null": return () => null;
        }
        // The type is looked up once at compile time. An unknown name becomes a NamespaceRef so
        // that 'UnityEngine.GameObject' can be resolved later by GetMember.
        object reference = (object)FindType(token) ?? new NamespaceRef { Name = token };
        return () => reference;
    }
    #endregion

    #region 求值
    /// <summary>
    /// Marks a dotted name prefix that does not match a type yet.
    /// </summary>
    private class NamespaceRef
    {
        public string Name;
    }

    private Type FindType(string name)
    {
        if (m_Types == null)
        {
            m_Types = new Dictionary<string, Type>();
            // Only this assembly and the one holding GameObject are searched, so types defined
            // elsewhere, such as System.Math, cannot be reached by name.
            foreach (Assembly assembly in new[] { typeof(ExpressionManager).Assembly, typeof(UnityEngine.GameObject).Assembly })
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // The exception still carries the types that did load. Slots that failed are
                    // null, which the null check below skips.
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.IsPublic && !type.IsGenericTypeDefinition)
                    {
                        // Full names always overwrite. A simple name keeps the first type found,
                        // so when two namespaces share a class name the other type needs its full
                        // name.
                        m_Types[type.FullName] = type;
                        if (!m_Types.ContainsKey(type.Name)) m_Types.Add(type.Name, type);
                    }
                }
            }
        }
        Type result;
        return m_Types.TryGetValue(name, out result) ? result : null;
    }

    private object GetMember(object owner, string name, List<Func<object>> argFuncs)
    {
        NamespaceRef ns = owner as NamespaceRef;
        if (ns != null)
        {
            string fullName = ns.Name + "." + name;
            object reference = (object)FindType(fullName) ?? new NamespaceRef { Name = fullName };
            // Calling a method on an unresolved prefix throws. Plain access just extends the name,
            // for example from UnityEngine to UnityEngine.GameObject.
            return argFuncs == null ? reference : throw new Exception("找不到 " + fullName);
        }
        // A null owner, such as a property that returned null, cannot be accessed further. The
        // exception is caught by Run.
        if (owner == null) throw new Exception("空对象上无法访问 " + name);

        object[] args = new object[argFuncs != null ? argFuncs.Count : 0];
        // Arguments are evaluated left to right before the member is looked up.
        for (int i = 0; i < args.Length; i++) args[i] = argFuncs[i]();

        Type type = owner as Type;
        object result;
        if (type != null)
        {
            // 先找静态成员，再找单例上的成员
            if (TryInvoke(type, null, BindingFlags.Static | BindingFlags.FlattenHierarchy, name, argFuncs != null, args, out result)) return result;
            // FlattenHierarchy lets a public static Instance declared on a base class, such as
            // Singleton<T>, be found from the derived type.
            PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            // The Instance value is read on every evaluation rather than captured at compile time.
            if (instance != null && TryInvoke(type, instance.GetValue(null), BindingFlags.Instance, name, argFuncs != null, args, out result)) return result;
        }
        else if (TryInvoke(owner.GetType(), owner, BindingFlags.Instance, name, argFuncs != null, args, out result))
        {
            return result;
        }
        throw new Exception("找不到成员 " + name);
    }

    private bool TryInvoke(Type type, object target, BindingFlags flags, string name, bool isCall, object[] args, out object result)
    {
        // Only public members can be reached.
        flags |= BindingFlags.Public;
        result = null;
        if (!isCall)
        {
            PropertyInfo property = type.GetProperty(name, flags);
            // Indexer properties are skipped because they would need index arguments.
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                result = property.GetValue(target);
                return true;
            }
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
            {
                result = field.GetValue(target);
                return true;
            }
            return false;
        }
        // The first overload whose parameters accept the arguments wins, in GetMethods order,
        // which is unspecified. For example, a double 5 fits both Foo(int) and Foo(string) through
        // conversion.
        foreach (MethodInfo method in type.GetMethods(flags))
        {
            object[] values;
            if (method.Name == name && !method.IsGenericMethodDefinition && TryConvertArgs(method.GetParameters(), args, out values))
            {
                result = method.Invoke(target, values);
                return true;
            }
        }
        return false;
    }

    private bool TryConvertArgs(ParameterInfo[] parameters, object[] args, out object[] values)
    {
        values = null;
        // Extra arguments never match. Missing trailing arguments must have default values.
        if (args.Length > parameters.Length) return false;
        object[] result = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            if (i >= args.Length)
            {
                if (!parameters[i].HasDefaultValue) return false;
                result[i] = parameters[i].DefaultValue;
                continue;
            }
            Type type = parameters[i].ParameterType;
            object arg = args[i];
            try
            {
                // Conversions are tried in order: same type, string to Type via FindType, enum
                // from a name or a number, anything to string, and otherwise ChangeType.
                // ChangeType rounds to even, so 2.5 becomes int 2 and 3.5 becomes 4. A null for a
                // value-type parameter reaches Invoke, which passes that type's default.
                if (arg == null || type.IsInstanceOfType(arg)) result[i] = arg;
                else if (type == typeof(Type) && arg is string) result[i] = FindType((string)arg) ?? throw new Exception();
                else if (type.IsEnum) result[i] = arg is string ? Enum.Parse(type, (string)arg) : Enum.ToObject(type, Convert.ToInt64(arg));
                else if (type == typeof(string)) result[i] = Convert.ToString(arg, CultureInfo.InvariantCulture);
                else result[i] = Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
            }
            catch
            {
                // Any conversion failure means this overload does not fit, and TryInvoke moves on
                // to the next method.
                return false;
            }
        }
        values = result;
        return true;
    }

    private static bool ToBool(object value)
    {
        if (value is bool) return (bool)value;
        if (value == null) return false;
        if (value is string) return ((string)value).Length > 0;
        // Numbers are true when non-zero. Enums skip this check and fall through to true, so even
        // an enum with value 0 is true.
        if (value is IConvertible && !(value is Enum)) return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
        // A destroyed UnityEngine.Object is false through Unity's bool conversion. Any other
        // non-null object is true.
        return !(value is UnityEngine.Object) || (UnityEngine.Object)value;
    }

    private static double ToNumber(object value)
    {
        // Enums count by their underlying value. Strings must parse as invariant numbers or they
        // throw, bool gives 1 or 0, and null gives 0.
        if (value is Enum) return Convert.ToInt64(value);
        if (value is string) return double.Parse((string)value, CultureInfo.InvariantCulture);
        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }

    private static bool IsNumber(object value)
    {
        return value is double || value is float || value is int || value is long || value is short || value is byte || value is uint || value is ulong || value is decimal;
    }

    private static bool AreEqual(object a, object b)
    {
        // null equals null and also a destroyed UnityEngine.Object, matching Unity's == null.
        // Otherwise null equals nothing.
        if (a == null || b == null) return a == null ? b == null || (b is UnityEngine.Object && !(UnityEngine.Object)b) : a is UnityEngine.Object && !(UnityEngine.Object)a;
        // Numbers and enums compare by value, so 1 == 1.0 holds and an enum equals its integer.
        if ((IsNumber(a) || a is Enum) && (IsNumber(b) || b is Enum)) return ToNumber(a) == ToNumber(b);
        // If either side is a string, both sides are compared as text, so '1' == 1 and 'True' ==
        // true both hold.
        if (a is string || b is string) return a.ToString() == b.ToString();
        // Any other pair falls back to the object's own Equals.
        return a.Equals(b);
    }
    #endregion
}
