/*
 * Reads config tables one after another until the stream ends. Each table name is resolved to a
 * type in this assembly, and that type's static Parse(BinaryReader) reads the table's data from
 * the same reader.
 */
using System.IO;

/// <summary>
/// 本地配置解析：数据由多张表组成，每张表以其LO类的全名开头，之后是该类Parse所读的数据
/// </summary>
public static class LocalDataParserMgr
{
    public static void WriteBinaryData(BinaryReader br)
    {
        var assembly = typeof(LocalDataParserMgr).Assembly;
        while (br.BaseStream.Position < br.BaseStream.Length)
        {
            var name = br.ReadString();
            var type = assembly.GetType(name);
            if (type == null)
            {
                throw new InvalidDataException("LocalData: unknown table " + name);
            }
            // Parse must read exactly its own table's bytes, because the next ReadString starts
            // wherever Parse stopped.
            type.GetMethod("Parse", new[] { typeof(BinaryReader) }).Invoke(null, new object[] { br });
        }
    }
}
