/*
 * Checks settings, language choice, localized sprites and fonts, sound, the lobby scene and the
 * XML save, along with the event, pool, math and util helpers the game is built on. Most tests
 * boot a scene, drive it with scripted clicks through Run, and assert on components found by name
 * or through static instances. A restart is a Run("quit") followed by another Boot, so what
 * survives it comes from PlayerPrefs or files. Small helpers find an AudioSource by its clip, a
 * component by object name, or a direct child by name, and SaveReader reaches XMLParserIf's
 * readers. Every test that boots ends by asserting no exceptions.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 18 (settings, language), 20 (localized UI), 21 (sound), 22 (lobby), 23 (public calls).</summary>
public class SettingsAndPublicCallsTests : GameTest
{
    /// <summary>
    /// Returns the sound manager's AudioSource whose clip is the given one, or null when no source
    /// holds that clip.
    /// </summary>
    private static AudioSource Source(AudioClip clip)
    {
        return Array.Find(N5SoundManager.Static.GetComponents<AudioSource>(), s => s.clip == clip);
    }

    private static T Find<T>(string name) where T : Component
    {
        // GameObject.Find sees only active objects; when no object has the name, it returns null
        // and GetComponent then throws.
        return GameObject.Find(name).GetComponent<T>();
    }

    private static Transform Child(Transform parent, string name)
    {
        // Searches direct children only, with no path syntax; the first match by name wins, and
        // null comes back when none matches.
        for (int i = 0; i < parent.childCount; i++)
            if (parent.GetChild(i).name == name)
                return parent.GetChild(i);
        return null;
    }

    // Job 18: music off stops the BGM, is kept in prefs and stays off after a restart.
    [Fact]
    public void MusicSwitchedOffStopsTheBgmAndStaysOffAfterARestart()
    {
        Boot("S1_Load", 12f);
        // After Boot the first BGM clip is playing.
        Assert.True(Source(N5SoundManager.Static.arrayBGM[0]).isPlaying);
        // Switching music off stops the BGM and writes ENABLE_MUSIC as 0; the GetInt default of 1
        // stands for "never set".
        Run("click N5GameMaster.ON_CLICK_SETTING", "click N5GameMaster.ON_CHECK_BGM_OFF", "click N5GameMaster.ON_CLICK_SETTING_CLOSE");
        Assert.False(Source(N5SoundManager.Static.arrayBGM[0]).isPlaying);
        Assert.Equal(0, PlayerPrefs.GetInt("ENABLE_MUSIC", 1));

        // Quitting and booting again means the off state has to come back from prefs.
        Run("quit");
        Boot("S1_Load", 12f);
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 3");
        Assert.False(N5SoundManager.Static.IsEnableMusic());
        Assert.False(Source(N5SoundManager.Static.arrayBGM[0]).isPlaying);
        Run("click N5GameMaster.ON_CLICK_SETTING");
        // The settings screen shows the restored state on the off toggle.
        Assert.True(N5GameMaster.Static.toggleBGM_Off.isOn);
        // Switching music on starts the same BGM clip again.
        Run("click N5GameMaster.ON_CHECK_BGM_ON");
        Assert.True(Source(N5SoundManager.Static.arrayBGM[0]).isPlaying);
        Assert.Empty(Host.Exceptions);
    }

    // Job 18: the language dropdown reloads the play scene with the texts of Data/string in that language, kept.
    [Fact]
    public void ChoosingALanguageInTheDropdownChangesTheTextsAndIsKept()
    {
        Boot("S1_Load", 12f);
        // Before any choice, the test host shows the Chinese label.
        Assert.Equal("起始波次", Find<Text>("textStartWaveLabel").text);
        // Dropdown.set_value 3 picks the fourth entry, which the asserts show is Japanese; only
        // the language button applies it and reloads.
        Run("click N5GameMaster.ON_CLICK_SETTING", "click Dropdown.set_value 3", "click N5GameMaster.ON_CLICK_SETTING_LANGUAGE", "wait 5");
        Assert.Equal(SystemLanguage.Japanese, N5Data.Static.languageSelected);
        Assert.Equal("開始ウェーブ", Find<Text>("textStartWaveLabel").text);
        // The choice is stored as the SystemLanguage value cast to int.
        Assert.Equal((int)SystemLanguage.Japanese, PlayerPrefs.GetInt("LANGUAGE", -1));

        Run("quit");
        Boot("S1_Load", 12f);
        Assert.Equal("開始ウェーブ", Find<Text>("textStartWaveLabel").text);
        Run("click N5GameMaster.ON_CLICK_SETTING");
        // After the restart the dropdown is set back to index 3 from the stored language.
        Assert.Equal(3, N5GameMaster.Static.dropDownLanguage.value);
        Assert.Empty(Host.Exceptions);
    }

    // Job 18: the customer-support compensation, with none for this player in the config, changes nothing.
    [Fact]
    public void ConfirmingACompensationThatTheConfigLacksChangesNothing()
    {
        Boot("S1_Load", 12f);
        Assert.True(LsGPGS.Static.isLogined);
        // The config holds no entry for this player, so the compensation button stays hidden.
        Assert.False(N5GameMaster.Static.buttonSettingAS.gameObject.activeSelf);
        int gems = N5Inven.Static.haveGem, level = N5Inven.Static.princessLevel, wave = N5Inven.Static.waveRecent;
        Run("click N5GameMaster.ON_CLICK_SETTING");
        Assert.False(N5GameMaster.Static.rootSettingASMessage.activeSelf);
        Run("click N5GameMaster.ON_CLICK_SETTING_AS");
        Assert.True(N5GameMaster.Static.rootSettingASMessage.activeSelf);
        // Confirming with no entry leaves gems, princess level and wave unchanged and stores no
        // AS_SEQ_NUMBER, so the -1 default comes back.
        Run("click N5GameMaster.ON_CLICK_SETTING_AS_CONFIRM_YES");
        Assert.Equal(gems, N5Inven.Static.haveGem);
        Assert.Equal(level, N5Inven.Static.princessLevel);
        Assert.Equal(wave, N5Inven.Static.waveRecent);
        Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("AS_SEQ_NUMBER", -1));
        Assert.False(N5GameMaster.Static.rootSettingASMessage.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    // Rules: a compensation for this player shows the button once per seq, adds/replaces and is saved.
    [Fact]
    public void ACompensationForThisPlayerIsShownOncePerSeqAndApplied()
    {
        Boot("S1_Load", 12f);
        // An entry keyed by the signed-in player's id with seq 4, +30 gems and wave 7 is put into
        // the loaded config's dictionary.
        N5DataConfig.CSItem item = new N5DataConfig.CSItem { id = Social.localUser.id, seq = 4, gem_add = 30, wave = 7 };
        N5Data.Static.GetConfig().dictionaryCS[item.id] = item;
        // Calling LoginCallback(true) checks the config again, which shows the button for the new
        // entry.
        N5GameMaster.Static.LoginCallback(true);
        Assert.True(N5GameMaster.Static.buttonSettingAS.gameObject.activeSelf);
        int gems = N5Inven.Static.haveGem;
        Run("click N5GameMaster.ON_CLICK_SETTING_AS", "click N5GameMaster.ON_CLICK_SETTING_AS_CONFIRM_YES");
        // gem_add adds 30 to the current gems, wave sets waveRecent to 7, and seq 4 is stored
        // through EncryptedPlayerPrefs.
        Assert.Equal(gems + 30, N5Inven.Static.haveGem);
        Assert.Equal(7, N5Inven.Static.waveRecent);
        Assert.Equal(4, EncryptedPlayerPrefs.GetInt("AS_SEQ_NUMBER", -1));
        Assert.False(N5GameMaster.Static.buttonSettingAS.gameObject.activeSelf);

        // The same seq again keeps the button hidden, because seq 4 is already stored.
        N5GameMaster.Static.LoginCallback(true);
        Assert.False(N5GameMaster.Static.buttonSettingAS.gameObject.activeSelf);
        // A new seq 5 shows the button again. gem_add is still 30, yet the gems come out as 3, so
        // gem_replace decides the count.
        item.seq = 5;
        item.gem_replace = 3;
        N5GameMaster.Static.LoginCallback(true);
        Assert.True(N5GameMaster.Static.buttonSettingAS.gameObject.activeSelf);
        Run("click N5GameMaster.ON_CLICK_SETTING_AS_CONFIRM_YES");
        Assert.Equal(3, N5Inven.Static.haveGem);
        Assert.Empty(Host.Exceptions);
    }

    // Job 20: the localized text, sprites and font follow the chosen language.
    [Fact]
    public void LocalizedPiecesFollowTheLanguage()
    {
        Boot("S1_Load", 12f);
        // In the default language the continue sprite carries the language name, the best sprite
        // is best_3, and the label uses font 0.
        Assert.Equal("continue_Chinese", Find<Image>("imageContinueLabel").sprite.name);
        Assert.Equal("best_3", Find<Image>("imageBestLabel").sprite.name);
        Assert.Same(N5Config.Static.arrayFont[0], Find<Text>("textStartWaveLabel").font);

        // Korean, passed by its enum name, switches to font 1 and best_0.
        Run("click N5GameMaster.ON_CLICK_LANGUAGE_SELECT KOREAN", "wait 5");
        Assert.Equal("시작 웨이브", Find<Text>("textStartWaveLabel").text);
        Assert.Same(N5Config.Static.arrayFont[1], Find<Text>("textStartWaveLabel").font);
        Assert.Equal("continue_Korean", Find<Image>("imageContinueLabel").sprite.name);
        Assert.Equal("best_0", Find<Image>("imageBestLabel").sprite.name);

        // English goes back to font 0 and uses best_1.
        Run("click N5GameMaster.ON_CLICK_LANGUAGE_SELECT ENGLISH", "wait 5");
        Assert.Equal("Start wave", Find<Text>("textStartWaveLabel").text);
        Assert.Same(N5Config.Static.arrayFont[0], Find<Text>("textStartWaveLabel").font);
        Assert.Equal("continue_English", Find<Image>("imageContinueLabel").sprite.name);
        Assert.Equal("best_1", Find<Image>("imageBestLabel").sprite.name);
        Assert.Empty(Host.Exceptions);
    }

    // Job 21: effect events play unless effects are off; effect objects' sources follow; the UI sound plays.
    [Fact]
    public void EffectSoundsPlayUnlessSwitchedOff()
    {
        Boot("S1_Load", 12f);
        // The coin source is found through the clip at arrayFx index COIN_GET.
        AudioSource coin = Source(N5SoundManager.Static.arrayFx[(int)SOUND_FX.COIN_GET]);
        // For each of three pooled effects, the first child under its pool root carries the
        // N5SoundControl.
        N5SoundControl[] effects = Array.ConvertAll(new[] { "CFXM_Spwan", "CFXM_Hit_NormalMob", "CFXM_Spell_Fire" },
            name => Child(LsObjectPool.Static.transform, name).GetChild(0).GetComponent<N5SoundControl>());

        // With effects off, a COIN_GET broadcast plays nothing, the effects' AudioSources are
        // disabled, and ENABLE_EFFECT_SOUND is saved as 0.
        Run("click N5GameMaster.ON_CLICK_SETTING", "click N5GameMaster.ON_CHECK_FXSOUND_OFF");
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);
        Assert.False(coin.isPlaying);
        Assert.All(effects, e => Assert.False(e.GetComponent<AudioSource>().enabled));
        Assert.Equal(0, PlayerPrefs.GetInt("ENABLE_EFFECT_SOUND", 1));

        // Switching effects on reverses both: the coin plays and the effect sources are enabled
        // again.
        Run("click N5GameMaster.ON_CHECK_FXSOUND_ON");
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);
        Assert.True(coin.isPlaying);
        Assert.All(effects, e => Assert.True(e.GetComponent<AudioSource>().enabled));

        // The UI sound goes through an AudioSource on the main camera with priority 50, and the
        // camera also carries the AudioListener.
        Run("click N5UiSound.PlaySound");
        AudioSource ui = Camera.main.GetComponent<AudioSource>();
        Assert.NotNull(Camera.main.GetComponent<AudioListener>());
        Assert.Equal(50, ui.priority);
        Assert.Empty(Host.Exceptions);
    }

    // Job 22: the lobby signs in, opens the boards, shares, toggles music, closes its popups and changes the language.
    [Fact]
    public void TheLobbySignsInOpensTheBoardsTogglesMusicClosesItsPopupsAndChangesTheLanguage()
    {
        Boot("S0_Lobby", 3f);
        N5Lobby lobby = (N5Lobby)UnityEngine.Object.FindObjectOfType(typeof(N5Lobby));
        Assert.True(lobby.buttonLeaderboard.interactable);
        // All three lobby canvases start hidden.
        Assert.False(lobby.canvasSetting.activeSelf || lobby.canvasLanguage.activeSelf || lobby.canvasPromotion.activeSelf);
        Assert.True(lobby.buttonAchievement.interactable);
        // Opening the boards must not throw, and sharing the link logs a startActivity call.
        Run("click N5Lobby.ON_CLICK_LEADERBOARD", "click N5Lobby.ON_CLICK_ACHIEVEMENT");
        Assert.Contains("startActivity", Said("click N5Lobby.ON_CLICK_SHARE_LINK"));

        // The settings music button switches music off, relabels itself and saves ENABLE_MUSIC as
        // 0.
        Run("click N5Lobby.ON_CLICK_SETTING", "click N5Lobby.ON_CLICK_SETTING_MUSIC");
        Assert.Equal("Music Off", lobby.textSettingMusic.text);
        Assert.Equal(0, PlayerPrefs.GetInt("ENABLE_MUSIC", 1));
        Run("click N5Lobby.ON_CLICK_SETTING_LANGUAGE");
        Assert.True(lobby.canvasLanguage.activeSelf);
        Run("click N5Lobby.ON_CLICK_LANGUAGE_CLOSE", "click N5Lobby.ON_CLICK_SETTING_CLOSE");
        Assert.False(lobby.canvasLanguage.activeSelf);
        Assert.False(lobby.canvasSetting.activeSelf);
        // Once its canvas is closed, the music label is no longer active in the hierarchy.
        Assert.False(lobby.textSettingMusic.gameObject.activeInHierarchy);

        Texture2D banner = new Texture2D(1, 1);
        // A config-done event with a 1x1 texture opens the promotion canvas, which shows that same
        // texture.
        LsEventListener.Broadcast("EVENT_DOWNLOAD_CONFIG_DONE", N5Data.Static.GetConfig(), banner);
        Assert.True(lobby.canvasPromotion.activeSelf);
        Assert.Same(banner, lobby.rawIamgePromotion.texture);
        Run("click N5Lobby.ON_CLICK_PROMOTION_CLOSE");
        Assert.False(lobby.canvasPromotion.activeSelf);

        // A language from the popup is kept in prefs and the play scene comes up in it.
        Run("click N5Lobby.ON_CLICK_SETTING", "click N5Lobby.ON_CLICK_SETTING_LANGUAGE", "click N5Lobby.ON_CLICK_LANGUAGE_SELECT ENGLISH", "wait 12");
        // The chosen language is kept as the int of SystemLanguage.English.
        Assert.Equal((int)SystemLanguage.English, PlayerPrefs.GetInt("LANGUAGE", -1));
        Assert.Equal("Start wave", Find<Text>("textStartWaveLabel").text);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Parses the XML once in its constructor and gives the parser's readers short names; each
    /// getter then reads that parsed result.
    /// </summary>
    private class SaveReader : XMLParserIf
    {
        public SaveReader(string xml) { Parse(xml); }
        public int Int(string path, string attribute) { return GetAttributeINT(path, attribute); }
        public long Long(string path, string attribute) { return GetAttributeLONG(path, attribute); }
        public XMLElement Element(string path) { return GetElement(path); }
    }

    // Job 23: N5GameSaveXML.Save writes the inventory as XML that System.Xml and XMLParserIf read back.
    [Fact]
    public void TheXmlSaveHoldsTheInventory()
    {
        Boot("S1_Load", 12f);
        N5Inven.Static.haveGold = 1234;
        N5Inven.Static.haveGem = 56;
        N5Inven.Static.princessLevel = 7;
        // Knight 10003 is added and raised to level 2, so it should appear in the save as the last
        // unit with LEVEL 2.
        N5Inven.Static.AddUnitDirect(10003);
        N5Inven.Static.SetKnightLevel(10003, 2);
        N5Inven.Static.AddDefaultCannon(2);
        // Save writes Data/save_game_xml.xml under dataPath, and the file is read back from there.
        N5GameSaveXML.Save();

        string path = Path.Combine(dataPath, "Data", "save_game_xml.xml");
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlElement root = doc.DocumentElement;
        // The root's attributes hold the princess level, the gold and the gems as decimal strings.
        Assert.Equal("7", root.GetAttribute("LEVEL"));
        Assert.Equal("1234", root.GetAttribute("HAVE_GOLD"));
        Assert.Equal("56", root.GetAttribute("HAVE_GEM"));
        XmlNodeList units = root.SelectNodes("UNIT_LIST/UNIT");
        // The save holds one UNIT element for each unit in the active list.
        Assert.Equal(N5Inven.Static.GetUnitList().Count, units.Count);
        Assert.Equal("10003", ((XmlElement)units[units.Count - 1]).GetAttribute("TABLE_ID"));
        Assert.Equal("2", ((XmlElement)units[units.Count - 1]).GetAttribute("LEVEL"));
        Assert.Equal(N5Inven.Static.GetCannonList().Count, root.SelectNodes("CANNON_LIST/CANNON").Count);

        // XMLParserIf addresses root attributes by the root's name, DATA, and child elements by
        // paths that leave the root out.
        SaveReader reader = new SaveReader(File.ReadAllText(path));
        Assert.Equal(1234L, reader.Long("DATA", "HAVE_GOLD"));
        // With several CANNON siblings, the parser keeps the first, matching the first cannon's
        // slot.
        Assert.Equal(N5Inven.Static.GetCannonList()[0].cannonSlot, reader.Int("CANNON_LIST/CANNON", "SLOT"));
        Assert.Equal(0, reader.Int("CANNON_LIST/CANNON/CANNON_BALL_LIST/CANNON_BALL", "LEVEL"));
        Assert.Empty(Host.Exceptions);
    }

    // Rules of XMLParserIf: upper-cased paths below the root, first of siblings kept, markers for missing.
    [Fact]
    public void TheXmlPathIndexFindsByPathAndMarksWhatIsMissing()
    {
        SaveReader reader = new SaveReader("<data v=\"1\"><shop><item n=\"5\"/><item n=\"6\"/></shop></data>");
        // Paths below the root are upper-cased, and the first of the two ITEM siblings is kept, so
        // n reads 5.
        Assert.Equal(5, reader.Int("SHOP/ITEM", "n"));
        Assert.Equal(1, reader.Int("DATA", "v"));
        // A lower-case path finds no element.
        Assert.Null(reader.Element("shop/item"));
        // Attribute names keep their case, so a missing N comes back as the marker int.MinValue +
        // 1.
        Assert.Equal(int.MinValue + 1, reader.Int("SHOP/ITEM", "N"));
        // A path that does not exist comes back as long.MinValue + 1.
        Assert.Equal(long.MinValue + 1, reader.Long("SHOP/NONE", "n"));
        // A value that is not a number throws FormatException instead of returning a marker.
        Assert.Throws<FormatException>(() => new SaveReader("<data n=\"x\"/>").Int("DATA", "n"));
    }

    private class Listener : MonoBehaviour
    {
        public int received;
        /// <summary>
        /// LsEventListener calls the method named after the event; the last int received is kept
        /// for the asserts.
        /// </summary>
        void EVENT_SET_TEST(int value) { received = value; }
    }

    private class Relay : MonoBehaviour
    {
        /// <summary>
        /// Sends a second event from inside the handler, to check that a nested broadcast does not
        /// stop the outer send.
        /// </summary>
        void EVENT_SET_TEST(int value) { LsEventListener.Broadcast("EVENT_RELAYED"); }
    }

    // Rules of LsEventListener: broadcast, targeted, delayed (strictly after the delay, fallback to all), destroyed dropped.
    [Fact]
    public void EventsReachTheirListenersAtTheirTime()
    {
        Boot("S1_Load", 1f);
        Listener a = new GameObject("a").AddComponent<Listener>();
        Listener b = new GameObject("b").AddComponent<Listener>();
        LsEventListener.AddListener("EVENT_SET_TEST", a);
        LsEventListener.AddListener("EVENT_SET_TEST", b);
        // A plain broadcast reaches both listeners.
        LsEventListener.Broadcast("EVENT_SET_TEST", 1);
        Assert.Equal(1, a.received);
        Assert.Equal(1, b.received);
        // A targeted send reaches only the listener on b's GameObject.
        LsEventListener.BroadcastToTarget("EVENT_SET_TEST", b.gameObject, 2);
        Assert.Equal(1, a.received);
        Assert.Equal(2, b.received);

        LsEventListener.BroadcastDelayed("EVENT_SET_TEST", 0.5f, a.gameObject, 3);
        // At 0.25 + 0.25 = 0.5 s the 0.5 s delay has not strictly passed, so nothing fires; the
        // third tick at 0.75 s delivers 3 to a only.
        LsEventListener.Update(0.25f);
        LsEventListener.Update(0.25f);
        Assert.Equal(1, a.received);
        LsEventListener.Update(0.25f);
        Assert.Equal(3, a.received);
        Assert.Equal(2, b.received);

        GameObject gone = new GameObject("gone");
        // The target is destroyed by Host.Frame before delivery, so the send falls back to every
        // live listener: b gets 4, while the destroyed a keeps 3.
        LsEventListener.BroadcastDelayed("EVENT_SET_TEST", 0f, gone, 4);
        UnityEngine.Object.Destroy(a.gameObject);
        UnityEngine.Object.Destroy(gone);
        Host.Frame();
        LsEventListener.Update(0.1f);
        Assert.Equal(4, b.received);
        Assert.Equal(3, a.received);

        // A listener that broadcasts in turn leaves the targeted send going on to the next one.
        GameObject both = new GameObject("both");
        LsEventListener.AddListener("EVENT_SET_TEST", both.AddComponent<Relay>());
        Listener c = both.AddComponent<Listener>();
        LsEventListener.AddListener("EVENT_SET_TEST", c);
        // Relay is registered first on both, and it broadcasts mid-send, yet c still receives 5.
        LsEventListener.BroadcastToTarget("EVENT_SET_TEST", both, 5);
        Assert.Equal(5, c.received);
        // Removing a listener afterwards must not throw.
        LsEventListener.RemoveListener(b);
        Assert.Empty(Host.Exceptions);
    }

    // Rules of LsObjectPool: take reuses then makes, return keeps the spare, idle spares go after 180 s but never the last.
    [Fact]
    public void ThePoolHandsOutTakesBackAndCleansIdleSpares()
    {
        Boot("S1_Load", 12f);
        LsObjectPool pool = LsObjectPool.Static;
        Transform root = Child(pool.transform, "TELEPORT");
        // The TELEPORT root starts with one pooled instance.
        Assert.Equal(1, root.childCount);
        // The first Take reuses that instance and the next two are made new, which leaves 3
        // children.
        GameObject first = pool.Take("TELEPORT"), second = pool.Take("TELEPORT"), third = pool.Take("TELEPORT");
        Assert.Same(root.GetChild(0).gameObject, first);
        Assert.NotSame(first, second);
        Assert.Equal(3, root.childCount);
        first.SetActive(true);
        // Return deactivates the object, and returning third twice adds no extra child; the next
        // Take hands back first.
        pool.Return(first);
        pool.Return(second);
        pool.Return(third);
        pool.Return(third);
        Assert.False(first.activeSelf);
        Assert.Same(first, pool.Take("TELEPORT"));
        pool.Return(first);

        // At 170 s the spares are still kept; by 190 s they have passed 180 s idle and are
        // removed, down to the last one.
        Host.Run(170f);
        Assert.Equal(3, root.childCount);
        Host.Run(20f);
        Assert.Equal(1, root.childCount);

        // After Clear the type starts again under a new root.
        pool.Clear("TELEPORT");
        Host.Frame();
        Assert.NotNull(pool.Take("TELEPORT"));
        Assert.Equal(1, Child(pool.transform, "TELEPORT").childCount);
        Assert.Empty(Host.Exceptions);
    }

    // Rules of LsMath and LsUtil helpers.
    [Fact]
    public void MathAndUtilHelpersGiveTheirResults()
    {
        // IsEqualXZ ignores y, and a 0.001 difference in z still counts as equal.
        Assert.True(LsMath.IsEqualXZ(new Vector3(1f, 5f, 2f), new Vector3(1f, -3f, 2.001f)));
        // A 0.1 difference in y makes IsEqualXY false.
        Assert.False(LsMath.IsEqualXY(new Vector3(1f, 5f, 2f), new Vector3(1f, 4.9f, 2f)));
        for (int i = 0; i < 200; i++)
        {
            // With its bounds given as (5, 3), every one of 200 draws still falls in 3..5.
            int r = LsMath.Random_RANGE(5, 3);
            Assert.InRange(r, 3, 5);
        }
        // 125 s gives "2:05" with zero-padded seconds; under a minute, only the seconds are shown.
        Assert.Equal("2:05", LsUtil.ConvertSECOND_TimeFormat(125));
        Assert.Equal("45", LsUtil.ConvertSECOND_TimeFormat(45));
        // Long values are formatted with comma thousands separators.
        Assert.Equal("1,234,567", LsUtil.ConvertLONG_TEXT(1234567));
        // Enum parsing is case-sensitive, so "hit" throws ArgumentException.
        Assert.Equal(SOUND_FX.HIT, LsUtil.StringToEnum<SOUND_FX>("HIT"));
        Assert.Throws<ArgumentException>(() => LsUtil.StringToEnum<SOUND_FX>("hit"));
        GameObject parent = new GameObject("p");
        new GameObject("c").transform.SetParent(parent.transform, false);
        // The layer is set on the children as well as on the parent.
        LsUtil.SetLayerReculsively(parent, 9);
        Assert.Equal(9, parent.transform.GetChild(0).gameObject.layer);
        // A 1 s clip at speed 2 plays for half a second.
        Animator animator = parent.AddComponent<Animator>();
        animator.SetTrigger("attack");
        animator.speed = 2f;
        Assert.Equal(0.5f, LsUtil.GetAnimLength(animator, "attack"));
    }
}
