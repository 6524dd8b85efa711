/*
 * Thin Newtonsoft.Json wrappers: a dictionary is serialized to a JSON string, two JSON object
 * strings are merged, and text is written to or read from a file in the persistent data path or in
 * a given folder. Save and Load use the same "persistentDataPath" sentinel default as the
 * binding-override loader.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JsonUtility
{
    public static string ToJson<TValue>(Dictionary<string, TValue> dict)
    {
        return JsonConvert.SerializeObject(dict);
    }

    /// <summary>
    /// 2つのJSONを統合する
    /// </summary>
    /// <param name="json1"></param>
    /// <param name="json2"></param>
    /// <returns></returns>
    public static string ToMerge(string json1, string json2)
    {
        JObject jsonOne = JObject.Parse(json1);
        // Both inputs must be JSON objects; on matching keys the values from json2 replace those
        // from json1, and nested objects are merged key by key.
        jsonOne.Merge(JObject.Parse(json2));

        // JToken.ToString produces indented JSON.
        return jsonOne.ToString();
    }

    /// <summary>
    /// json形式で保存
    /// </summary>
    /// <param name="json"></param>
    /// <param name="fileName"></param>
    /// <param name="folderPath"></param>
    public static void Save(string json, string fileName, string folderPath = "persistentDataPath")
    {
        if (folderPath == "persistentDataPath")
        {
            folderPath = Application.persistentDataPath;
        }
        var settingPath = Path.Combine(folderPath, fileName);
        // Overwrites any existing file of that name.
        System.IO.File.WriteAllText(settingPath, json);
    }

    /// <summary>
    /// 指定jsonファイルをロードする
    /// </summary>
    /// <param name="fileName"></param>
    public static string Load(string fileName, string folderPath = "persistentDataPath")
    {
        if (folderPath == "persistentDataPath")
        {
            folderPath = Application.persistentDataPath;
        }
        var settingPath = Path.Combine(folderPath, fileName);

        // 設定が保存されているかを判定し、保存されている場合は読み込みを行う
        return File.Exists(settingPath) ? File.ReadAllText(settingPath) : "";
    }
}
