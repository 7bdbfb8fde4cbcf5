using Newtonsoft.Json;

namespace PelneVan.Core;

/// <summary>
/// IJSONSerializer on Newtonsoft.Json with its default settings; DI finds it as an IInjectable.
/// </summary>
public class JSONSerializer : IJSONSerializer
{
    public string ToString(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }

    public T ToObject<T>(string jsonString)
    {
        return JsonConvert.DeserializeObject<T>(jsonString);
    }
}
