// Stand-in for the Qbase library: the plain-text file format of its databases (.qpd, .qmd) and dictionaries (.ddq).
//
// A database file is UTF-8 text, one item a line, tokens separated by single spaces:
//
//   QBASE 1                                  format and version, before any record
//   record <classId> <objectId>              starts a record
//   <attrId> <type> <value tokens...>        one attribute of that record
//   attachment <base64>                      the record's attachment (e.g. a Q-model), optional
//   end                                      closes the record
//
// Types: str int short byte float double, each also as an array with "[]" (one token an element),
// and struct / struct[]: each struct is "{ name:type:value ... }", where an array member's value is
// its elements joined by commas. Numbers use the invariant culture. In a token, backslash, space,
// tab, CR, LF and comma are written \\ \s \t \r \n \c, and an empty string is \e.
// Lines that are empty or start with # are ignored.
//
// A dictionary (.ddq) file is the same kind of text:
//   QDDQ 1
//   class <classId> <name>
//   attr <attrId> <type> <arraySize> <dim> <name>
// where type is one of the qbDatatypeId names without the QB_QDT_ prefix (STRING, INT, STRUCT, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Qbase
{
    internal static class QbText
    {
        const string Header = "QBASE 1";

        public static byte[] Write(IEnumerable<QbRecord> records)
        {
            var sb = new StringBuilder();
            sb.Append(Header).Append('\n');
            foreach (var r in records)
            {
                sb.Append("record ").Append(r.ClassId.ToString(CultureInfo.InvariantCulture)).Append(' ').Append(Escape(r.Id)).Append('\n');
                foreach (var a in r.Attributes)
                {
                    sb.Append(a.Key.ToString(CultureInfo.InvariantCulture)).Append(' ').Append(a.Value.Type);
                    foreach (var token in ValueTokens(a.Value))
                        sb.Append(' ').Append(token);
                    sb.Append('\n');
                }

                if (r.Attachment != null)
                    sb.Append("attachment ").Append(Convert.ToBase64String(r.Attachment)).Append('\n');
                sb.Append("end\n");
            }

            return new UTF8Encoding(false).GetBytes(sb.ToString());
        }

        /// <summary>Parses a database; null when the bytes are not in this format.</summary>
        public static List<QbRecord> Read(byte[] bytes)
        {
            try
            {
                var lines = Lines(bytes);
                if (lines.Count == 0 || lines[0] != Header)
                    return null;

                var records = new List<QbRecord>();
                QbRecord current = null;
                foreach (var line in lines.Skip(1))
                {
                    var t = line.Split(' ');
                    if (t[0] == "record" && current == null && t.Length == 3)
                        current = new QbRecord(uint.Parse(t[1], CultureInfo.InvariantCulture), Unescape(t[2]));
                    else if (t[0] == "end" && current != null)
                    {
                        records.Add(current);
                        current = null;
                    }
                    else if (t[0] == "attachment" && current != null && t.Length == 2)
                        current.Attachment = Convert.FromBase64String(t[1]);
                    else if (current != null && t.Length >= 2)
                        current.Attributes[short.Parse(t[0], CultureInfo.InvariantCulture)] = ParseValue(t[1], t.Skip(2).ToList());
                    else
                        return null;
                }

                return current == null ? records : null;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>The non-empty, non-comment lines of a text file, the header first.</summary>
        internal static List<string> Lines(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')
                .Split('\n')
                .Select(l => l.TrimEnd('\r'))
                .Where(l => l.Length > 0 && !l.StartsWith("#", StringComparison.Ordinal))
                .ToList();
        }

        static IEnumerable<string> ValueTokens(QbValue v)
        {
            if (v.Value is QbStruct s)
                return StructTokens(s);
            if (v.Value is QbStruct[] sa)
                return sa.SelectMany(StructTokens);
            return v.Elements.Select(Format);
        }

        static IEnumerable<string> StructTokens(QbStruct s)
        {
            yield return "{";
            foreach (var m in s.Members)
            {
                string value = m.Value.IsArray
                    ? string.Join(",", m.Value.Elements.Select(Format))
                    : Format(m.Value.Value);
                yield return Escape(m.Key) + ":" + m.Value.Type + ":" + value;
            }

            yield return "}";
        }

        static QbValue ParseValue(string type, List<string> tokens)
        {
            if (type == "struct" || type == "struct[]")
            {
                var structs = new List<QbStruct>();
                QbStruct current = null;
                foreach (var token in tokens)
                {
                    if (token == "{" && current == null)
                        current = new QbStruct();
                    else if (token == "}" && current != null)
                    {
                        structs.Add(current);
                        current = null;
                    }
                    else if (current != null)
                    {
                        int first = token.IndexOf(':');
                        int second = token.IndexOf(':', first + 1);
                        string memberType = token.Substring(first + 1, second - first - 1);
                        string text = token.Substring(second + 1);
                        QbValue member = memberType.EndsWith("[]", StringComparison.Ordinal)
                            ? ParseArray(memberType, text.Length == 0 ? new List<string>() : text.Split(',').ToList())
                            : new QbValue(memberType, Parse(memberType, text));
                        current.Members.Add(new KeyValuePair<string, QbValue>(Unescape(token.Substring(0, first)), member));
                    }
                    else
                        throw new FormatException("Misplaced struct token " + token);
                }

                if (current != null || (type == "struct" && structs.Count != 1))
                    throw new FormatException("Unbalanced struct");
                return type == "struct" ? new QbValue(type, structs[0]) : new QbValue(type, structs.ToArray());
            }

            if (type.EndsWith("[]", StringComparison.Ordinal))
                return ParseArray(type, tokens);
            if (tokens.Count != 1)
                throw new FormatException("One value expected for " + type);
            return new QbValue(type, Parse(type, tokens[0]));
        }

        static QbValue ParseArray(string type, List<string> tokens)
        {
            string element = type.Substring(0, type.Length - 2);
            var clr = QbStruct.ClrType(element) ?? throw new FormatException("Unknown type " + type);
            var array = Array.CreateInstance(clr, tokens.Count);
            for (int i = 0; i < tokens.Count; i++)
                array.SetValue(Parse(element, tokens[i]), i);
            return new QbValue(type, array);
        }

        static object Parse(string type, string token)
        {
            var clr = QbStruct.ClrType(type) ?? throw new FormatException("Unknown type " + type);
            string text = Unescape(token);
            if (clr == typeof(string))
                return text;
            if (clr == typeof(char))
                return text[0];
            return Convert.ChangeType(text, clr, CultureInfo.InvariantCulture);
        }

        static string Format(object value)
        {
            switch (value)
            {
                case string s: return Escape(s);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case char c: return Escape(c.ToString());
                default: return Escape(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        internal static string Escape(string s)
        {
            if (s == null || s.Length == 0)
                return "\\e";
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case ' ': sb.Append("\\s"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case ',': sb.Append("\\c"); break;
                    default: sb.Append(c); break;
                }
            }

            return sb.ToString();
        }

        internal static string Unescape(string s)
        {
            if (s == "\\e")
                return string.Empty;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length)
                {
                    sb.Append(s[i]);
                    continue;
                }

                char c = s[++i];
                sb.Append(c == 's' ? ' ' : c == 't' ? '\t' : c == 'r' ? '\r' : c == 'n' ? '\n' : c == 'c' ? ',' : c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Windows paths as the callers write them ("dir\MagiQpd.ddq") name the same file here.
        /// </summary>
        internal static string NormalizePath(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }
    }

    /// <summary>The data dictionary (.ddq): declared classes and attributes with their data types.</summary>
    internal sealed class QbDictionary
    {
        public sealed class AttributeInfo
        {
            public qbDatatypeId Type;
            public short ArraySize;
            public short Dim;
            public string Name;
        }

        public Dictionary<uint, string> Classes { get; } = new Dictionary<uint, string>();

        public Dictionary<short, AttributeInfo> Attributes { get; } = new Dictionary<short, AttributeInfo>();

        /// <summary>Reads a dictionary file; null when it is missing or not in the QDDQ format.</summary>
        public static QbDictionary Load(string path)
        {
            try
            {
                path = QbText.NormalizePath(path);
                if (!File.Exists(path))
                    return null;
                var lines = QbText.Lines(File.ReadAllBytes(path));
                if (lines.Count == 0 || lines[0] != "QDDQ 1")
                    return null;

                var dictionary = new QbDictionary();
                foreach (var line in lines.Skip(1))
                {
                    var t = line.Split(' ');
                    if (t[0] == "class" && t.Length >= 3)
                        dictionary.Classes[uint.Parse(t[1], CultureInfo.InvariantCulture)] = QbText.Unescape(t[2]);
                    else if (t[0] == "attr" && t.Length >= 6)
                        dictionary.Attributes[short.Parse(t[1], CultureInfo.InvariantCulture)] = new AttributeInfo
                        {
                            Type = (qbDatatypeId)Enum.Parse(typeof(qbDatatypeId), "QB_QDT_" + t[2]),
                            ArraySize = short.Parse(t[3], CultureInfo.InvariantCulture),
                            Dim = short.Parse(t[4], CultureInfo.InvariantCulture),
                            Name = QbText.Unescape(t[5])
                        };
                    else
                        return null;
                }

                return dictionary;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is IOException)
            {
                return null;
            }
        }
    }
}
