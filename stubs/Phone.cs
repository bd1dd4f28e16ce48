// Stand-in for the phone-side plugins: StuckPixel share, the AndroidPermission runtime-permission plugin and UniClipboard's device board (permission already granted; sharing is logged).
using System;
using UnityEngine;

namespace StuckPixel
{
    /// <summary>
    /// Imitates the phone plugins so that every request succeeds at once: a permission check
    /// reports an existing grant, a request reports it granted, share calls only log, and all
    /// boards share one static clipboard string.
    /// </summary>
    public static class SPAndroidShare
    {
        public static bool CheckPermissions()
        {
            return true;
        }

        public static void AskPermission()
        {
            Debug.Log("[phone] share: ask storage permission");
        }

        public static void ShareScreenBytes(string text, string subject)
        {
            Debug.Log("[phone] share screenshot " + Screen.width + "x" + Screen.height + ": \"" + text + "\" / \"" + subject + "\"");
        }
    }
}

public class CheckEventArgs : EventArgs
{
    public string permission;
}

public class ResultEventArgs : EventArgs
{
    public int requestCode;
    public string[] granted;
    public string[] denined;
}

public class ErrorEventArgs : EventArgs
{
    public string permission;
}

// Every permission is already granted on the stand-in phone.
public class AndroidPermission
{
    public Action<CheckEventArgs> OnCheckExplainAction;
    public Action<CheckEventArgs> OnCheckNonExplainAction;
    public Action<CheckEventArgs> OnCheckAlreadyAction;
    public Action<ErrorEventArgs> OnCheckFailedAction;
    public Action<ResultEventArgs> OnResultAction;

    private int requestCode;

    public void Init()
    {
        Debug.Log("[phone] permission plugin ready");
    }

    public void CheckPermission(string permission, int requestCode)
    {
        this.requestCode = requestCode;
        if (OnCheckAlreadyAction != null)
        {
            OnCheckAlreadyAction(new CheckEventArgs { permission = permission });
        }
    }

    public void RequestPermission(string permission)
    {
        if (OnResultAction != null)
        {
            OnResultAction(new ResultEventArgs { requestCode = requestCode, granted = new string[] { permission }, denined = new string[0] });
        }
    }

    public void ShowDialog(string permission, int requestCode, string title, string message)
    {
        Debug.Log("[phone] permission dialog for " + permission + " (" + requestCode + "): " + title + " / " + message);
    }
}

public interface IBoard
{
    void SetText(string str);
    string GetText();
}

// The device's clipboard.
public class AndroidBoard : IBoard
{
    private static string clipboard = "";

    public void SetText(string str)
    {
        clipboard = str;
    }

    public string GetText()
    {
        return clipboard;
    }
}
