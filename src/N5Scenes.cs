/*
 * The scenes that the Unity player would load from its scene files: each method creates the scene's
 * root objects with the project's components and sets what the code needs to be real. Null object
 * fields get blank objects from the start afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class N5Scenes
{
    public static void Register()
    {
        string[] layers = { "enemy", "wall", "wall_far", "unit", "level", "ground_touch", "effect", "cam_action" };
        foreach (string layer in layers)
            LayerMask.NameToLayer(layer);
        // The project's collision matrix: knights pass through each other, and a retreating
        // knight (layer 20) through knights and enemies.
        int unit = LayerMask.NameToLayer("unit");
        Physics.IgnoreLayerCollision(unit, unit);
        Physics.IgnoreLayerCollision(20, 20);
        Physics.IgnoreLayerCollision(20, unit);
        Physics.IgnoreLayerCollision(20, LayerMask.NameToLayer("enemy"));
        Host.RegisterScene("S1_Load", Load);
        Host.RegisterScene("S2_Play", N5ScenePlay.Build);
        Host.RegisterScene("S0_Lobby", Lobby);
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    public static T[] Blanks<T>(string name, int count) where T : UnityEngine.Object, new()
    {
        T[] array = new T[count];
        for (int i = 0; i < count; i++)
            array[i] = new T { name = name + i };
        return array;
    }

    private static void Load()
    {
        Add<N5SceneStarter>("SceneStarter").prefabGlobal = Host.Asset(Global);
        N5Loading loading = Add<N5Loading>("Loading");
        loading.canvasUpdate = new GameObject("canvasUpdate");
        loading.canvasUpdate.SetActive(false);
        loading.canvasDeactive = new GameObject("canvasDeactive");
        loading.canvasDeactive.SetActive(false);
    }

    /// <summary>The "01.Global" prefab: the services kept across scenes.</summary>
    private static GameObject Global()
    {
        GameObject global = new GameObject("01.Global");
        global.AddComponent<N5Config>().arrayFont = Blanks<Font>("font", 2);
        global.AddComponent<N5Data>();
        global.AddComponent<N5Inven>();
        N5SoundManager sound = global.AddComponent<N5SoundManager>();
        sound.arrayBGM = Blanks<AudioClip>("bgm", (int)SOUND_BGM.END);
        sound.arrayFx = Blanks<AudioClip>("fx", (int)SOUND_FX.END);
        global.AddComponent<N5Application>();
        global.AddComponent<N5SceneManager>();
        global.AddComponent<LsGPGS>();
        global.AddComponent<LsAdHelper>();
        global.AddComponent<LsIApManager>();
        Add<ADCallback>("ADCallback", global.transform);
        return global;
    }

    private static void Lobby()
    {
        Add<N5SceneStarter>("SceneStarter").prefabGlobal = Host.Asset(Global);
        N5Lobby lobby = Add<N5Lobby>("Lobby");
        // The popups are held hidden until their buttons open them.
        GameObject[] popups = { lobby.canvasSetting = new GameObject("canvasSetting"), lobby.canvasLanguage = new GameObject("canvasLanguage"), lobby.canvasPromotion = new GameObject("canvasPromotion") };
        foreach (GameObject popup in popups)
            popup.SetActive(false);
        lobby.textSettingMusic = Add<Text>("textSettingMusic", lobby.canvasSetting.transform);
        lobby.rawIamgePromotion = Add<RawImage>("rawIamgePromotion", lobby.canvasPromotion.transform);
        lobby.bestRecord = new GameObject("bestRecord");
        lobby.textMaxStage = Add<Text>("textMaxStage", lobby.bestRecord.transform);
    }
}
