/*
 * The play scene S2_Play, which N5SceneManager.Load loads: the game master with its forces and
 * spells, the camera, the player, the field and the UI that the code drives.
 */
using UnityEngine;

public static class N5ScenePlay
{
    public static void Build()
    {
        N5Scenes.Add<N5GameMaster>("GameMaster");
    }
}
