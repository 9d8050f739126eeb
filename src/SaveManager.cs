using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Writes and reads objects as JSON files (name + ".json") in Application.persistentDataPath.
/// </summary>
public static class SaveManager
{
    static readonly JsonSerializerSettings m_settings = new JsonSerializerSettings()
    {
        // Vector3.normalized devolve outro Vector3; sem isso o Json.NET acusa um laco.
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        Formatting = Formatting.Indented,
    };

    static string PathOf(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".json");
    }

    public static void Save<T>(T data, string name)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(PathOf(name), JsonConvert.SerializeObject(data, m_settings));
    }

    public static T Load<T>(string name)
    {
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(PathOf(name)), m_settings);
    }

    public static bool FileExist(string name)
    {
        return File.Exists(PathOf(name));
    }
}
