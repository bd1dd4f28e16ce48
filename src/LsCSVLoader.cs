/*
 * Loads a CSV text asset from Resources into a table of rows, each keyed by one chosen column, and
 * maps header names to column indexes from the first line. Subclasses call Load and then read
 * cells with GetData by row key and header name. Passing addMode appends the rows of another file
 * without adding its header again. Rows are split on the commas outside quotes, as the header is,
 * and the stored cells have their edge quotes and all backslashes removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LsCSVLoader
{

  private static string SPLIT_RE = @",(?=(?:[^""]*""[^""]*"")*(?![^""]*""))";
  private static string LINE_SPLIT_RE = @"\r\n|\n\r|\n|\r";
  private static char[] TRIM_CHARS = { '\"' };

  protected List<string> listKeys = new List<string>();
  protected Dictionary<string, int> dicHeader = new Dictionary<string, int>();
  protected Dictionary<string, string[]> dicPageAll = new Dictionary<string, string[]>();

  public List<string> GetKeyColumnList()
  {
    return this.listKeys;
  }

  public Dictionary<string, string[]> GetPageAll()
  {
    return this.dicPageAll;
  }

  protected void Load(string path, int columnKey, bool addMode = false)
  {
    TextAsset binAsset = Resources.Load(path) as TextAsset;
    string text = binAsset.text;

    // Splitting on \n and \r separately turns every CRLF line break into an empty line. Those
    // lines are skipped below because their key cell is empty or missing.
    string[] lines = Regex.Split(text, @"\n|\r");
    string[] vars = Regex.Split(lines[0], SPLIT_RE);

    if (addMode == false)
    {
      for (int j = 0; j < vars.Length; j++)
      {
        string str = vars[j];
        // Dictionary.Add throws on a duplicate header name, or when Load runs a second time
        // without addMode.
        dicHeader.Add(str, j);
      }
    }

    for (int i = 1; i < lines.Length; ++i)
    {
      string key = null;

      string[] originalColumn = Regex.Split(lines[i], SPLIT_RE);
      string[] trimmedColumn = new string[originalColumn.Length];

      for (int j = 0; j < originalColumn.Length; j++)
      {
        trimmedColumn[j] = originalColumn[j].TrimStart(TRIM_CHARS).TrimEnd(TRIM_CHARS).Replace("\\", string.Empty);

        if (j == columnKey)
        {
          // The key comes from the trimmed cell, so a quoted key is stored without its quotes.
          key = trimmedColumn[j];
        }
      }

      if (key != null && key.Length > 0)
      {
        // A key that repeats across rows or loaded files makes Add throw ArgumentException.
        dicPageAll.Add(key, trimmedColumn);
        listKeys.Add(key);
      }
    }
  }

  protected string GetData(string inKey, string inCloumn)
  {
    string retStr = null;

    if (dicPageAll.ContainsKey(inKey))
    {
      int nColumn = GetColumnCountFromKeyString(inCloumn);
      string[] arrString = dicPageAll[inKey];

      // Returns null for an unknown row, for an unknown header (index -1), or for a row with fewer
      // cells than the header index.
      if (nColumn >= 0 && nColumn < arrString.Length)
      {
        retStr = arrString[nColumn];
      }
    }

    return retStr;
  }

  private int GetColumnCountFromKeyString(string inKey)
  {
    if (dicHeader.ContainsKey(inKey))
      return dicHeader[inKey];

    return -1;
  }
}
