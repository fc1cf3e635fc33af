/*
 * Converts save objects to and from JSON strings with the type name written into every object, so
 * reading a string back rebuilds the original runtime types. Writing is unrestricted. On reading,
 * the nested binder checks each named type and throws for any type outside its allowed set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// 存档数据与字符串互转（Json，带类型名，读回原类型；只读回本游戏的类型、引擎的值类型及其List、Dictionary与数组）
/// </summary>
public class StreamManager : Singleton<StreamManager>
{
    /// <summary>
    /// TypeNameHandling.All writes a type name on every object and collection, and every one of
    /// those names is then passed through SaveTypeBinder when the string is read back.
    /// </summary>
    private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.All,
        SerializationBinder = new SaveTypeBinder(),
    };

    public string GetByteStr(object vo)
    {
        return JsonConvert.SerializeObject(vo, Settings);
    }

    public object GetVoFromByteStr(string str)
    {
        return JsonConvert.DeserializeObject(str, Settings);
    }

    private class SaveTypeBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = base.BindToType(assemblyName, typeName);
            // The base binder resolves the name to a Type first, and the check below runs on that
            // resolved type.
            if (!IsSaveType(type))
            {
                throw new JsonSerializationException("存档中不可读回的类型: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Arrays are judged by their element type. Generic types pass only when they are
        /// List&lt;&gt; or Dictionary&lt;,&gt; and every type argument passes, so
        /// Dictionary&lt;long, int&gt; is accepted and HashSet&lt;int&gt; or a Nullable&lt;&gt; is
        /// rejected. Other types pass when they are primitive, string, declared in this game's
        /// assembly, or a value type from the assembly that holds Vector2Int.
        /// </summary>
        private static bool IsSaveType(Type type)
        {
            if (type.IsArray)
            {
                return IsSaveType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                return (def == typeof(List<>) || def == typeof(Dictionary<,>)) && Array.TrueForAll(type.GetGenericArguments(), IsSaveType);
            }
            return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(StreamManager).Assembly
                || (type.IsValueType && type.Assembly == typeof(UnityEngine.Vector2Int).Assembly);
        }
    }
}
