/*
 * Saves objects as JSON files under Application.persistentDataPath and loads them back, using
 * either Unity's JsonUtility or LitJson. Loading checks StreamingAssets first and falls back to
 * the persistent path only when that file is absent, so a file in StreamingAssets takes precedence
 * over a saved one. If neither file exists, a new T is returned.
 */
using System.IO;
using UnityEngine;
using LitJson;

public enum JsonType
{
    JsonUtility,
    LitJson
}
/// <summary>
/// Json数据管理类
/// </summary>
public class JsonManager
{
    //饿汉单例模式保证唯一
    private static JsonManager instance = new JsonManager();
    /// <summary>
    /// Created once when the class is first used; the private constructor prevents further
    /// instances.
    /// </summary>
    public static JsonManager Instance => instance;
    private JsonManager()
    {

    }

    /// <summary>
    /// 将对象转换为json数据储存到对应文件
    /// </summary>
    /// <param name="data">存储对象</param>
    /// <param name="filename">字符串文件名</param>
    /// <param name="type">转换类型，默认为LitJson</param>
    public void SaveData(object data, string filename, JsonType type = JsonType.LitJson)
    {
        //确定存储路径
        string path = Application.persistentDataPath + "/" + filename + ".json";
        //字符串获取对象的数据
        string jsonStr = "";
        //序列化，将对象转换为json数据
        switch(type)
        {
            // The file is <persistentDataPath>/<filename>.json, e.g. "PlayerData1" gives
            // PlayerData1.json, and File.WriteAllText replaces any existing file.
            case JsonType.JsonUtility:
                jsonStr = JsonUtility.ToJson(data);
                break;
            case JsonType.LitJson:
                jsonStr = JsonMapper.ToJson(data);
                break;
        }
        //使用file 写入指定文件
        File.WriteAllText(path, jsonStr);
    }

    /// <summary>
    /// 从指定储存路径将Json数据转换为对象类型并返回
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    /// <param name="filename">字符串型文件名</param>
    /// <param name="type">转换类型，默认为LitJson</param>
    public T LoadData<T>(string filename, JsonType type = JsonType.LitJson) where T : new()//无参构造
    {
        //流动文件下 读取数据的路径
        string path = Application.streamingAssetsPath + "/" + filename + ".json";

        //流动文件路径是否存在 用file类来判断
        if (!File.Exists(path))//不存在
        {
            // Reached only when no StreamingAssets file exists; this path is checked again below.
            path = Application.persistentDataPath + "/" + filename + ".json";
        }

        //流动文件和持久化路径都不存在
        if (!File.Exists(path))
        {
            //只能返回一个默认对象
            return new T();
        }

        //字符串用于获取对应存储数据文件中的数据
        string jsonStr = File.ReadAllText(path);
        T temp;
        //反序列化
        switch(type)
        {
            case JsonType.JsonUtility:
                temp = JsonUtility.FromJson<T>(jsonStr);
                break;
            case JsonType.LitJson:
                temp = JsonMapper.ToObject<T>(jsonStr);
                break;
            default:
                // Only values outside JsonType reach this branch, which returns default(T), null
                // for reference types.
                temp = default;
                break;
        }
        return temp;
    }

}
