/*
 * On Start, calls two Win32 functions from user32.dll to give the currently active window a fixed
 * title.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WindowTitleChanger : MonoBehaviour
{
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    static extern bool SetWindowText(System.IntPtr hWnd, string lpString);
    [DllImport("user32.dll")]
    static extern System.IntPtr GetActiveWindow();

    void Start()
    {
        // Works only where user32.dll exists, i.e. on Windows; the returned success flag is
        // ignored.
        SetWindowText(GetActiveWindow(), "ぺこらの大冒険 Mini");
    }
}
