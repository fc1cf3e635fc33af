/*
 * Turns save data into JSON and back. TypeNameHandling.All writes type names into the JSON, so
 * deserializing returns the saved runtime type as object.
 */
using Newtonsoft.Json;

/// <summary>
/// 存档数据与字符串互转（Json，带类型名，读回原类型）
/// </summary>
public class StreamManager : Singleton<StreamManager>
{
    private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.All,
    };

    public string GetByteStr(object vo)
    {
        return JsonConvert.SerializeObject(vo, Settings);
    }

    public object GetVoFromByteStr(string str)
    {
        return JsonConvert.DeserializeObject(str, Settings);
    }
}
