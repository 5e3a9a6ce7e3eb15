using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// セーブデータの保存先
/// Each type is kept as XML in PlayerPrefs under Property.SaveVersion() + its type name, so a new
/// save version starts from no data.
/// </summary>
public static class SaveData
{
    private static string s_KeyPrefix = null;

    /// <summary>
    /// 準備. The PlayerPrefs store is read by the engine; this fixes the key prefix of this run.
    /// </summary>
    public static void Load()
    {
        s_KeyPrefix = Property.SaveVersion();
    }

    public static void Save<T>(T data)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringWriter writer = new StringWriter())
        {
            serializer.Serialize(writer, data);
            PlayerPrefs.SetString(GetKey<T>(), writer.ToString());
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 読み込み. Null when nothing is saved or the saved text cannot be read.
    /// </summary>
    public static T Load<T>() where T : class
    {
        string key = GetKey<T>();
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(PlayerPrefs.GetString(key)))
            {
                return serializer.Deserialize(reader) as T;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("SaveData: " + key + " could not be read: " + e.Message);
            return null;
        }
    }

    private static string GetKey<T>()
    {
        if (s_KeyPrefix == null)
        {
            Load();
        }
        return s_KeyPrefix + typeof(T).Name;
    }
}
