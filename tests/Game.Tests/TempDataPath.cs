using System;
using System.IO;

/// <summary>
/// A fresh temporary folder as persistentDataPath for one test; deleted on Dispose.
/// </summary>
public sealed class TempDataPath : IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));

    public TempDataPath()
    {
        Directory.CreateDirectory(Path);
        UnityEngine.UnityPlayer.PersistentDataPath = Path;
    }

    public void Dispose()
    {
        Directory.Delete(Path, true);
    }
}
