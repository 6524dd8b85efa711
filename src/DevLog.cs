using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;


/// <summary>
/// シンボルマクロによって、各デバック用ログを切り替える仕組み
/// </summary>
public class DevLog
{
    /// <summary>
    /// ログ出力用
    /// </summary>
    /// <param name="msg"></param>
    [Conditional("DevLogChan")]
    public static void Log(string msg)
    {
        // Without the DevLogChan symbol, every call and its argument evaluation is removed at
        // compile time.
        Debug.Log(msg);
    }

    /// <summary>
    /// 警告ログ出力用
    /// </summary>
    /// <param name="msg"></param>
    [Conditional("DevLogChan")]
    public static void LogWarning(string msg)
    {
        Debug.LogWarning(msg);
    }

    /// <summary>
    /// エラーログ出力用
    /// </summary>
    /// <param name="msg"></param>
    [Conditional("DevLogChan")]
    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }
}
