/*
 * Takes a snapshot of the player's inventory state from N5Inven.Static and stores it as a tree of
 * XML-serializable classes, which is then written as one XML file under Application.dataPath. Save
 * copies the scalar stats, both unit lists and the cannons with their balls into a DATA object. It
 * serializes that object through the SerializeObject extension, passes the text through
 * Utf8ToUtf16, and hands the result to SaveToXMLFile, which replaces any earlier file. Clear
 * removes that file together with the prefs entry stored under saveKey.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;

public static class N5GameSaveXML
{
    //	raw data
    [XmlRoot]
    public class DATA_UNIT
    {
        [XmlAttribute("TABLE_ID")]
        public int TABLE_ID;
        [XmlAttribute("LEVEL")]
        public int LEVEL;
    }

    [XmlRoot]
    public class DATA_CANNON
    {
        [XmlAttribute("SLOT")]
        public int SLOT;

        [XmlArray("CANNON_BALL_LIST")]
        [XmlArrayItem("CANNON_BALL")]
        public List<DATA_CANNON_BALL> listCannonball = new List<DATA_CANNON_BALL>();
    }

    [XmlRoot]
    public class DATA_CANNON_BALL
    {
        [XmlAttribute("LEVEL")]
        public int LEVEL;
    }

    [XmlRoot]
    public class DATA
    {
        [XmlAttribute("LEVEL")]
        public long LEVEL;
        [XmlAttribute("EXP")]
        public long EXP;
        [XmlAttribute("HAVE_GEM")]
        public int HAVE_GEM;
        [XmlAttribute("HAVE_GOLD")]
        public long HAVE_GOLD;
        [XmlAttribute("RECENT_WAVE")]
        public int RECENT_WAVE;
        [XmlAttribute("RECENT_CHALLENGE1")]
        public int RECENT_CHALLENGE1;
        [XmlAttribute("RECENT_CHALLENGE2")]
        public int RECENT_CHALLENGE2;
        [XmlAttribute("RECENT_CHALLENGE3")]
        public int RECENT_CHALLENGE3;
        [XmlAttribute("RECENT_CHALLENGE4")]
        public int RECENT_CHALLENGE4;
        [XmlAttribute("RECENT_CHALLENGE5")]
        public int RECENT_CHALLENGE5;

        [XmlArray("UNIT_LIST")]
        [XmlArrayItem("UNIT")]
        public List<DATA_UNIT> listUnit = new List<DATA_UNIT>();
        [XmlArray("UNIT_RESERVE_LIST")]
        [XmlArrayItem("UNIT_RESERVE")]
        public List<DATA_UNIT> listUnitReserve = new List<DATA_UNIT>();
        [XmlArray("UNITID_EXCLUDE_LIST")]
        [XmlArrayItem("UNIT_EXCLUDE_ID")]
        public List<string> listUnitExclude = new List<string>();
        [XmlArray("CANNON_LIST")]
        [XmlArrayItem("CANNON")]
        public List<DATA_CANNON> listCannon = new List<DATA_CANNON>();
    }


    /// <summary>
    /// Prefs key that Clear deletes along with the XML file.
    /// </summary>
    private const string saveKey = "__NO07_SG";


    //	직렬화 하는 부분.
    public static string SerializeObject<T>(this T toSerialize)
    {
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer serializer = new XmlSerializer(toSerialize.GetType());
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        serializer.Serialize(xmlTextWriter, toSerialize);
        return UTF8Encoding.UTF8.GetString(memoryStream.ToArray());
    }

    public static void Save()
    {
        DATA data = new DATA();

        data.LEVEL = N5Inven.Static.princessLevel;
        data.EXP = N5Inven.Static.princessExp;
        data.HAVE_GEM = N5Inven.Static.haveGem;
        data.HAVE_GOLD = N5Inven.Static.haveGold;
        data.RECENT_WAVE = N5Inven.Static.waveRecent;
        data.RECENT_CHALLENGE1 = N5Inven.Static.challengeRecent1;
        data.RECENT_CHALLENGE2 = N5Inven.Static.challengeRecent2;
        data.RECENT_CHALLENGE3 = N5Inven.Static.challengeRecent3;
        data.RECENT_CHALLENGE4 = N5Inven.Static.challengeRecent4;
        data.RECENT_CHALLENGE5 = N5Inven.Static.challengeRecent5;

        foreach(N5Inven.Unit unit in N5Inven.Static.GetUnitList())
        {
            // The saved level comes from the inventory's lookup by table ID, not from the unit
            // object itself; the reserve loop below does the same.
            int level = N5Inven.Static.GetKnightLevel(unit.tableID);
            DATA_UNIT dataUnit = new DATA_UNIT();
            dataUnit.LEVEL = level;
            dataUnit.TABLE_ID = unit.tableID;
            data.listUnit.Add(dataUnit);
        }

        foreach(N5Inven.Unit unit in N5Inven.Static.GetUnitListReserve())
        {
            int level = N5Inven.Static.GetKnightLevel(unit.tableID);
            DATA_UNIT dataUnit = new DATA_UNIT();
            dataUnit.LEVEL = level;
            dataUnit.TABLE_ID = unit.tableID;
            data.listUnitReserve.Add(dataUnit);
        }

        foreach(N5Inven.Cannon cannon in N5Inven.Static.GetCannonList())
        {
            DATA_CANNON dataCannon = new DATA_CANNON();
            dataCannon.SLOT = cannon.cannonSlot;

            // Ball order from GetBallList is kept in the saved list.
            foreach(N5Inven.CannonBall cannonBall in cannon.GetBallList())
            {
                DATA_CANNON_BALL dataCannonBall = new DATA_CANNON_BALL();
                dataCannonBall.LEVEL = cannonBall.level;
                dataCannon.listCannonball.Add(dataCannonBall);
            }

            data.listCannon.Add(dataCannon);
        }
            
        SaveToXMLFile(Utf8ToUtf16((data.SerializeObject<DATA>())));
    }
    
    /// <summary>
    /// Encodes the string with the platform default encoding, reads those bytes as UTF-8,
    /// re-encodes them as UTF-16 and decodes that to a string; the result is what Save writes to
    /// disk.
    /// </summary>
    public static string Utf8ToUtf16(string utf8String)
    {
        byte[] bytes = System.Text.Encoding.Default.GetBytes(utf8String);
        byte[] utf16Bytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes);
        return System.Text.Encoding.Unicode.GetString(utf16Bytes);
    }



    public static System.Collections.IEnumerator Upload()
    {
        byte[] dataBytes = Encoding.Unicode.GetBytes("This is some test data");

        yield break;
    }


    public static void SaveToXMLFile(string inXmlData)
    {
        FileInfo file = new FileInfo(Path.Combine(Application.dataPath, "save_game_xml.xml"));
        StreamWriter writer;
        // An existing file is deleted first, so each save fully replaces the previous one;
        // CreateText writes the text as UTF-8.
        if (!file.Exists)
        {
            writer = file.CreateText();
        }
        else
        {
            file.Delete();
            writer = file.CreateText();
        }
        writer.Write(inXmlData);
        writer.Close();
        Debug.Log("File written.");
    }


    public static void Load()
    {

    }

    public static void Clear()
    {
        EncryptedPlayerPrefs.DeleteKey(saveKey);
        // File.Delete does nothing when the file is missing, so Clear can run before any save has
        // been made.
        File.Delete(Path.Combine(Application.dataPath, "save_game_xml.xml"));
    }
}
