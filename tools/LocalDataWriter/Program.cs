/*
 * Packs JSON table files into one binary file: the first argument is the output path, and the
 * remaining table files are written in sorted order, so argument order does not change the output.
 * Each table becomes its name, its row count and then each row's values, encoded by Write from the
 * "fields" type strings, with no markers between values.
 */
using System.IO;
using System.Linq;
using System.Text.Json;

// The generic LocalData writer, run by src/Game.csproj: LocalDataWriter OUTPUT TABLE.json...
// Each table file names its LO class, its fields' types in ParseData order, and its rows.
public static class LocalDataWriter
{
    public static int Main(string[] args)
    {
        var Output = args[0];
        // Creates the output's folder first so File.Create does not fail on a missing directory.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Output)));
        using (var bw = new BinaryWriter(File.Create(Output)))
        {
            foreach (var item in args.Skip(1).OrderBy(t => t))
            {
                var doc = JsonDocument.Parse(File.ReadAllText(item), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                var root = doc.RootElement;
                var fields = root.GetProperty("fields").EnumerateArray().Select(f => f.GetString()).ToArray();
                var rows = root.GetProperty("rows");
                bw.Write(root.GetProperty("table").GetString());
                bw.Write(rows.GetArrayLength());
                foreach (var row in rows.EnumerateArray())
                {
                    var values = row.EnumerateArray().ToArray();
                    // A row with the wrong number of values ends the run with exit code 1, and
                    // whatever was already written stays in the output.
                    if (values.Length != fields.Length)
                    {
                        System.Console.Error.WriteLine("{0}: row {1} has {2} values for {3} fields", item, row, values.Length, fields.Length);
                        return 1;
                    }
                    for (int i = 0; i < fields.Length; i++)
                    {
                        Write(bw, fields[i], values[i]);
                    }
                }
            }
        }
        return 0;
    }

    // int, long, float, bool, string (enums too), reward (RewardLo), list<T>, map<K,V>
    private static void Write(BinaryWriter bw, string type, JsonElement v)
    {
        if (type.StartsWith("list<"))
        {
            // For example, "list<string>" has length 12, so Substring(5, 6) gives "string"; the
            // element count is written before the elements.
            var inner = type.Substring(5, type.Length - 6);
            bw.Write(v.GetArrayLength());
            foreach (var e in v.EnumerateArray()) Write(bw, inner, e);
            return;
        }
        if (type.StartsWith("map<"))
        {
            var kv = type.Substring(4, type.Length - 5);
            int comma = kv.IndexOf(',');
            var props = v.EnumerateObject().ToArray();
            bw.Write(props.Length);
            foreach (var p in props)
            {
                // Keys arrive as property names, so a string key is re-serialized and "a" parses
                // as a JSON string, while other keys parse as literals and "3" becomes a number.
                // The types split at the first comma, with no space allowed after it.
                Write(bw, kv.Substring(0, comma), JsonDocument.Parse(kv.StartsWith("string") ? JsonSerializer.Serialize(p.Name) : p.Name).RootElement);
                Write(bw, kv.Substring(comma + 1), p.Value);
            }
            return;
        }
        switch (type)
        {
            case "int": bw.Write(v.GetInt32()); break;
            case "long": bw.Write(v.GetInt64()); break;
            case "float": bw.Write(v.GetSingle()); break;
            case "bool": bw.Write(v.GetBoolean()); break;
            // Null becomes an empty string; other kinds are written as their text, so the number 5
            // gives "5".
            case "string": bw.Write(v.ValueKind == JsonValueKind.Null ? "" : v.ToString()); break;
            case "reward":
                bw.Write(v.GetProperty("Type").GetString());
                foreach (var name in new[] { "Amount", "Code" })
                {
                    JsonElement p;
                    // Amount and Code are optional: each gets a bool presence flag, followed by
                    // the int only when it is present.
                    bool has = v.TryGetProperty(name, out p);
                    bw.Write(has);
                    if (has) bw.Write(p.GetInt32());
                }
                break;
            default: throw new System.ArgumentException("unknown field type " + type);
        }
    }
}
