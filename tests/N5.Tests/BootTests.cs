/*
 * Boots the game from its loading scene and checks that it reaches S2_Play idle, with Chinese
 * selected and one N5Application, and that loading the loader again keeps a single "01.Global". It
 * then sets an English LANGUAGE preference, quits and boots again, and checks that the next boot
 * picks English up.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootReachesTheTitleAndASecondStartKeepsTheLanguage()
    {
        Boot("S1_Load", 12f);
        Assert.Empty(Host.Exceptions);
        Assert.Equal("S2_Play", Host.CurrentScene);
        Assert.Equal(N5GameMaster.GameState.IDLE, N5GameMaster.Static.GetState());
        Assert.Equal(SystemLanguage.Chinese, N5Data.Static.languageSelected);
        Assert.Single(GameObject.FindObjectsOfType(typeof(N5Application)));
        // A second starter (S1_Load again) keeps the one "01.Global".
        Host.LoadScene("S1_Load");
        Assert.Single(GameObject.FindObjectsOfType(typeof(GameObject)), o => o.name == "01.Global");

        PlayerPrefs.SetInt("LANGUAGE", (int)SystemLanguage.English);
        Run("quit");
        Boot("S1_Load", 12f);
        Assert.Equal(SystemLanguage.English, N5Data.Static.languageSelected);
        Assert.Empty(Host.Exceptions);
    }
}
