/*
 * Static clipboard access: both calls go through one board object that is created on first use and
 * reused afterward.
 */
using UnityEngine;

public class UniClipboard
{
    // AndroidBoard, IosBoard, NullBoard のいずれかのインスタンスが返る
    private static IBoard _board;
    private static IBoard board
    {
        get
        {
            // The board is built once on first access, and every later SetText or GetText reuses
            // the same instance.
            if (_board == null)
            {
                _board = new AndroidBoard();
            }

            return _board;
        }
    }

    // クリップボードにテキストを入れる
    public static void SetText(string str)
    {
        Debug.Log("SetText");
        board.SetText(str);
    }

    // クリップボードのテキストを取得
    public static string GetText()
    {
        return board.GetText();
    }
}
