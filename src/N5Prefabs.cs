/*
 * The prefab table: what Resources "Prefab" and the pools serve, each a short builder of the object
 * with its components.
 */
using UnityEngine;

public static class N5Prefabs
{
    public static void Register()
    {
    }
}
