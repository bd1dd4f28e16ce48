/*
 * Holds configuration read from a server-provided XML document: on/off flags and URLs for the
 * popup, cross promotion, new-arrival popups, monthly event and app link, plus a table of CSItem
 * rows keyed by id. ReadGameData reads these values by element path and attribute name. It also
 * resets and refills the knight GC table held by N5Data. Image downloads are coroutines that store
 * their textures in fields. DownloadCrossImage depends on isActiveCross and crossImageURL, so it
 * only does anything after ReadGameData has filled them. CheckVersion compares integer versions
 * and broadcasts an update event when the server's version is newer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class N5DataConfig : XMLParserIf
{
	// download done
	public bool readDone;

	// version from server
	public string version;
	/// <summary>
	/// Parsed local version, set only by CheckVersion after both version strings parse.
	/// </summary>
	public int versionINT;

	// config
	public bool isActiveGame = true;

	// content
	public bool isActivePopup;
	public string popupImageURL;

	public string eventTargetURL;
	public string eventFbTargetURL;

	public bool isActiveCross;
	public string crossImageURL;
	public string crossTargetURL;

	public string crossImageURL_IOS;
	public string crossTargetURL_IOS;

	public Texture2D textureCross;

	public bool isActiveMonthlyEvent;

	public bool isActiveNewArrive01;
	public bool isActiveNewArrive02;
	public bool isActiveNewArrive03;

	// cross side item table
	public class CSItem 
	{
		public string id;
		public int seq;
		public int gem_replace;
		public int gem_add;
		public long princess_exp;
		public int princess_level;
		public int wave;
	}
	
	/// <summary>
	/// Keyed by CSItem.id; when ids repeat, the first row read is kept. Entries are only ever added
	/// here, so a second read keeps rows from the first.
	/// </summary>
	public Dictionary<string, CSItem> dictionaryCS = new Dictionary<string, CSItem> ();
	
	public IEnumerator Load()
	{
		// Marks the data as read at once and finishes in a single step, without parsing anything.
		readDone = true;
		yield break;
	}

	// download cross image
	public IEnumerator DownloadCrossImage()
	{
		// Skipped when the cross promotion is off or the device reports no network; textureCross
		// then keeps whatever it held before.
		if (isActiveCross && Application.internetReachability != NetworkReachability.NotReachable) 
		{
			var imageURL = crossImageURL;
			
			var timeStart = Time.realtimeSinceStartup;
			var www = new WWW (imageURL);
			
			if (Time.realtimeSinceStartup - timeStart > 5f) 
			{
				yield break;
			}
			
			yield return www;
			
			// On a download error the texture is left unchanged.
			if (string.IsNullOrEmpty (www.error)) 
			{
				textureCross = www.texture;
			}
		}

		yield return null;
	}

	void CheckVersion (string versionLocal, string versionServer)
	{
		try 
		{
			// Both strings must be plain integers: for local "12" and server "13", versionINT
			// becomes 12 and EVENT_UPDATE_APP is broadcast. If either parse throws, the catch only
			// logs and versionINT keeps its old value.
			var localVersion = int.Parse (versionLocal);
			var serverVersion = int.Parse (versionServer);
			
			versionINT = localVersion;
			
			if (serverVersion > localVersion) 
			{
				LsEventListener.Broadcast ("EVENT_UPDATE_APP");
			}
			
			Debug.Log ("N5DataConfig download success.. - " + version);
		} 
		catch (Exception) 
		{
			Debug.LogError ("N5DataConfig.CheckVersion");
			Debug.LogError ("N5DataConfig.CheckVersion");
			Debug.LogError ("N5DataConfig.CheckVersion");
			Debug.LogError ("N5DataConfig.CheckVersion");
			Debug.LogError ("N5DataConfig.CheckVersion");
		}
	}

	// app link
	public bool isActiveAppLink = false;
	public string appLink;
	public string appLinkImageUrl;
	public Texture2D textureAppLink;
	
	IEnumerator CoroutineDownloadApplinkImage(Texture2D textureGet, string imageURL)
	{
		var timeStart = Time.realtimeSinceStartup;
		var www = new WWW (imageURL);
		
		if (Time.realtimeSinceStartup - timeStart > 5f) 
		{
			yield break;
		}
		
		yield return www;
		
		if (string.IsNullOrEmpty (www.error)) 
		{
			// The downloaded image goes to the textureAppLink field; nothing else is touched, and
			// an error leaves the field as it was.
			textureAppLink = www.texture;
		}
	}

	// read game data
	void ReadGameData ()
	{
		try 
		{
			// knight
			N5Config.Static.knightGCCost = GetAttributeINT("GLOBAL", "knight_gc_cost");

			Debug.Log ("knight_gc_cost - " + N5Config.Static.knightGCCost);

			var gcDataList = GetAttributeList("KNIGHT_GC");
			var knightGC = N5Data.Static.GetKnightGC();

			// Keys are copied to a list first so values can be overwritten while looping. Every
			// known knight starts at 0, so a knight missing from KNIGHT_GC ends at 0.
			List<int> listGCRow = new List<int>(knightGC.Keys);
			foreach (var row in listGCRow)  
			{
				knightGC[row] = 0f;
			}

			foreach (var attribute in gcDataList) 
			{
				// An attribute named "p3" maps to knight id 3. The invariant culture makes "0.5"
				// parse the same on any device locale. Ids not already in the table are ignored.
				var knightId = int.Parse(attribute.name.Replace("p", string.Empty));
				var gcValue = float.Parse(attribute.value, System.Globalization.CultureInfo.InvariantCulture);

				if (knightGC.ContainsKey(knightId)) {
					knightGC[knightId] = gcValue;
				}
			}

			// popup
			isActivePopup = GetAttributeINT ("EVENT/POPUP01", "active") > 0;
			popupImageURL = GetAttributeSTRING ("EVENT/POPUP01", "image_url");

			eventTargetURL = GetAttributeSTRING ("EVENT/POPUP01", "target_url");
			eventFbTargetURL = GetAttributeSTRING ("EVENT/POPUP01", "target_fb_url");

			// cross
			isActiveCross = GetAttributeINT ("CROSS/CROSS01", "active") > 0;
			crossImageURL = GetAttributeSTRING ("CROSS/CROSS01", "image_url");
			crossTargetURL = GetAttributeSTRING ("CROSS/CROSS01", "target_url");

			// new arrive
			isActiveNewArrive01 = GetAttributeINT ("NEW_ARRIVE/POPUP01_ANDROID", "active") > 0;
			isActiveNewArrive02 = GetAttributeINT ("NEW_ARRIVE/POPUP02_ANDROID", "active") > 0;
			isActiveNewArrive03 = GetAttributeINT ("NEW_ARRIVE/POPUP03_ANDROID", "active") > 0;

			// monthly event
			isActiveMonthlyEvent = GetAttributeINT ("GEM_BONUS_EVENT/ANDROID", "active") > 0;
			
			// cs
			var cssParent = GetElement ("AS");	
			if (cssParent != null) 
			{
				foreach(var cs in cssParent.Children)
				{	
					var csItem = new N5DataConfig.CSItem();
					// Each child of AS names its own sub-element, so a child with value "x" is
					// read from path "AS/x".
					var path = "AS/" + cs.value;
					
					csItem.id = GetAttributeSTRING(path, "id");
					csItem.seq = GetAttributeINT(path, "seq");
					csItem.gem_replace = GetAttributeINT(path, "gem_replace");
					csItem.gem_add = GetAttributeINT(path, "gem_add");
					csItem.princess_exp = GetAttributeLONG(path, "princess_exp");
					csItem.princess_level = GetAttributeINT(path, "princess_level");
					csItem.wave = GetAttributeINT(path, "wave");
					
					if (dictionaryCS.ContainsKey(csItem.id) == false) 
					{
						dictionaryCS.Add(csItem.id, csItem);
					}
				}
			}

			//cross
			if(N5Data.Static.languageSelected != SystemLanguage.Korean)
			{
				isActiveCross = false;
			}

			//app link
			isActiveAppLink = GetAttributeINT ("APP_LINK", "active") > 0;
			appLink = GetAttributeSTRING ("APP_LINK", "link_android");
			appLinkImageUrl = GetAttributeSTRING ("APP_LINK", "url_image");

			// An empty link disables the app link even when its active attribute is set.
			if(string.IsNullOrEmpty(appLink))
			{
				isActiveAppLink = false;
			}

			if((isActiveAppLink == true) && (!string.IsNullOrEmpty(appLinkImageUrl)))
			{
				// The image URL is built from a base name: "base" becomes "base_kor.jpg" for
				// Korean and "base.jpg" otherwise. The download runs through
				// N5Application.Static's coroutine runner.
				if(N5Data.Static.languageSelected == SystemLanguage.Korean)
				{
					appLinkImageUrl += "_kor";
				}

				appLinkImageUrl += ".jpg";

				N5Application.Static.StartCoroutine(CoroutineDownloadApplinkImage(textureAppLink, appLinkImageUrl));
			}

			// Reached only when nothing above threw; on any exception the catch logs and readDone
			// keeps its previous value.
			readDone = true;

			Debug.Log ("data.xml read complete...");
		} 
		catch (Exception) 
		{
			Debug.LogError ("N5DataConfig.ReadGameData");
			Debug.LogError ("N5DataConfig.ReadGameData");
			Debug.LogError ("N5DataConfig.ReadGameData");
			Debug.LogError ("N5DataConfig.ReadGameData");
			Debug.LogError ("N5DataConfig.ReadGameData");
		}
	}
}
