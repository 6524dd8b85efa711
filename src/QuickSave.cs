/*
 * Wraps the QuickSave library with one settings object, built by the constructor, that uses AES
 * with a fixed password and gzip compression. It also sets the library-wide storage location to
 * Application.persistentDataPath. Write opens a writer for the named file, writes one key and
 * commits at once, while reads return false instead of a value when the file is absent. Writers
 * taken from GetWriter have to be passed to Comit before their changes are stored.
 */
using CI.QuickSave;
using CI.QuickSave.Core.Storage;

public class QuickSave
{
    private QuickSaveSettings _setting;

    public QuickSave()
    {
        MakeSetting();
    }

    private void MakeSetting()
    {
        _setting = new QuickSaveSettings();
        _setting.SecurityMode = SecurityMode.Aes;
        _setting.Password = "YOUR_QUICKSAVE_PASSWORD";
        _setting.CompressionMode = CompressionMode.Gzip;
        // This setting is static, so every instance of this class and every other user of the
        // library share it.
        QuickSaveGlobalSettings.StorageLocation = UnityEngine.Application.persistentDataPath;
    }

    /// <summary>
    /// データのセーブ
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool Write<T>(string fileName, string key, T value)
    {
        // A null value is refused before any file is opened and nothing is written; default
        // value-type values such as 0 are still written.
        if (value == null)
        {
            return false;
        }

        var writer = GetWriter(fileName);
        writer.Write(key, value);
        // Commit is what stores the change; without it the written key would not be kept.
        writer.Commit();

        return true;
    }

    /// <summary>
    /// データの取得
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool Rerder<T>(string fileName, string key, out T value)
    {
        // A missing file gives false and the default value.
        var reader = GetReader(fileName);
        if (reader == null)
        {
            value = default;
            return false;
        }

        value = reader.Read<T>(key);
        // false means either no file or a null result; for a value-type T this check never holds,
        // so any read value returns true.
        if (value == null)
            return false;

        return true;
    }

    /// <summary>
    /// データの取得
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fileName"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool TryRead<T>(string fileName, string key, out T value)
    {
        var reader = GetReader(fileName);
        if (reader == null)
        {
            value = default;
            return false;
        }

        // The key check is left to the library's TryRead, whose result is passed back.
        return reader.TryRead(key, out value);
    }

    /// <summary>
    /// WriterGet
    /// </summary>
    public QuickSaveWriter GetWriter(string fileName)
    {
        return QuickSaveWriter.Create(fileName, _setting);
    }

    /// <summary>
    /// ReaderGet
    /// </summary>
    public QuickSaveReader GetReader(string fileName)
    {
        // fileName is given without an extension, and the check looks for that name plus ".json"
        // under FileAccess.BasePath, e.g. "save" looks for "save.json".
        if (!FileAccess.Exists($"{FileAccess.BasePath}/{fileName}.json"))
        {
            return null;
        }

        return QuickSaveReader.Create(fileName, _setting);
    }

    /// <summary>
    /// 保存確定
    /// </summary>
    /// <param name="writer"></param>
    public void Comit(QuickSaveWriter writer)
    {
        // Needed for writers obtained from GetWriter, which are not committed otherwise.
        writer.Commit();
    }

    /// <summary>
    /// 削除
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="key"></param>
    public void Delete(string fileName, string key)
    {
        QuickSaveWriter writer = GetWriter(fileName);

        // This overload commits at once; the writer overload only stages the deletion, so several
        // deletes can share one later Comit.
        Delete(writer, key);

        writer.Commit();
    }

    /// <summary>
    /// 削除
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="key"></param>
    public void Delete(QuickSaveWriter writer, string key)
    {
        writer.Delete(key);
    }
}
