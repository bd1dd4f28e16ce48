/*
 * The prefab table: what Resources "Prefab" and the pools serve, each a short builder of the object
 * with its components. Blank art: renderers, animators, particle systems and texts hold values only.
 * Sizes follow the field: tiles are 4 units square, blocks stand on y = 0 and knights (radius
 * N5Config.unitRadius, 1) fly 2 units above the player's feet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class N5Prefabs
{
    private const int LayerEnemy = 8;
    private const int LayerUnit = 11;
    private const int LayerEffect = 14;

    public static void Register()
    {
        Host.RegisterPrefab("PLAYER", Player);
        Host.RegisterPrefab("KNIGHT_01", Knight);
        Host.RegisterPrefab("KNIGHT_02", Knight);
        Host.RegisterPrefab("ENEMY_01", () => Block<N5UnitEnemy01>(N5UnitBlock.Type.NORMAL, 1, 1));
        Host.RegisterPrefab("ENEMY_MINI_01", MiniBoss);
        Host.RegisterPrefab("BOSS_01", () => Block<N5UnitEnemyBoss>(N5UnitBlock.Type.BOSS, 2, 2));
        Host.RegisterPrefab("BOMB_01", () => Block<N5UnitBomb>(N5UnitBlock.Type.BOMB, 1, 1));
        Host.RegisterPrefab("KNIGHT_JAIL", () => Block<N5UnitKnightJail>(N5UnitBlock.Type.JAIL, 1, 1));
        Host.RegisterPrefab("KNIGHT_JAIL_EPIC", JailEpic);
        Host.RegisterPrefab("Cannon01", Cannon);
        for (int level = 0; level <= 10; level++)
            Host.RegisterPrefab("CANNON_BALL_" + level.ToString("D2"), CannonBall);
        Host.RegisterPrefab("crash_piece", CrashPiece);
        Host.RegisterPrefab("CRITICAL", Critical);
        Host.RegisterPrefab("BLOCK", () => Returning(1f));
        Host.RegisterPrefab("STUN", () => Returning(1.5f));
        Host.RegisterPrefab("TELEPORT", () => Returning(1f));
        Host.RegisterPrefab("P_Stun", () => Particle(new GameObject("P_Stun")).gameObject);
        Host.RegisterPrefab("tile_over", TileOver);
        Host.RegisterPrefab("SCORE_N", Score);
        Host.RegisterPrefab("ADD_UNIT", Flyto);
        Host.RegisterPrefab("AD_DIGIT", Flyto);
        Host.RegisterPrefab("DIGIT_EFFECT_RED", () => Digit(Color.red));
        Host.RegisterPrefab("DIGIT_EFFECT_YELLOW_NORMAL", () => Digit(new Color(1f, 0.92f, 0.016f)));
        Host.RegisterPrefab("DIGIT_EFFECT_YELLOW", () => Digit(new Color(1f, 0.92f, 0.016f)));
        string[] effects =
        {
            "CFXM_Spwan", "CFXM_Spwan_Boss", "CFX_GroundSmokeExplosionAlt", "CFXM_Explosion",
            "CFXM_Explosion_Cannon", "CFXM_Hit_NormalMob", "CFXM_Hit_Boss", "CFXM_Clone",
            "CFXM_JumpOver", "Die_boss", "CFXM_Spell_Thunderbolt", "CFXM_Spell_Fire"
        };
        foreach (string effect in effects)
            Host.RegisterPrefab(effect, Effect);
    }

    // ---- shared shapes ----

    private static GameObject Child(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        go.layer = parent.gameObject.layer;
        return go;
    }

    private static T Child<T>(string name, Transform parent, Vector3 localPosition) where T : Component
    {
        return Child(name, parent, localPosition).AddComponent<T>();
    }

    private static ParticleSystem Particle(GameObject go)
    {
        go.layer = LayerEffect;
        return go.AddComponent<ParticleSystem>();
    }

    /// <summary>An effect played through N5FxControl.PlayOnce or by a unit: a particle system and its control, and its sound (N5SoundControl).</summary>
    private static GameObject Effect()
    {
        GameObject go = new GameObject("Effect");
        Particle(go);
        go.AddComponent<N5FxControl>();
        go.AddComponent<AudioSource>().clip = new AudioClip { name = "effect" };
        go.AddComponent<N5SoundControl>();
        return go;
    }

    /// <summary>A world-space mark that nothing returns: it goes back to the pool by itself.</summary>
    private static GameObject Returning(float delay)
    {
        GameObject go = new GameObject("Mark");
        Particle(go);
        go.AddComponent<N5DelayedReturn>().delay = delay;
        return go;
    }

    // ---- units ----

    private static GameObject Player()
    {
        GameObject go = new GameObject("Player");
        N5UnitPlayer player = go.AddComponent<N5UnitPlayer>();
        Child<Animator>("Model", go.transform, Vector3.zero).gameObject.AddComponent<MeshRenderer>();
        player.arrowMark = Child("arrowMark", go.transform, new Vector3(0f, 2f, 2f)).transform;
        player.retreatPoint = Child("retreatPoint", go.transform, new Vector3(0f, 2f, -14f)).transform;

        N5GuideLine guide = Child<N5GuideLine>("guideLine", go.transform, Vector3.zero);
        guide.transformArrow = player.arrowMark;
        guide.prefabDot = Child("dot", guide.transform, Vector3.zero);
        guide.prefabDot.AddComponent<MeshRenderer>();
        guide.prefabDot.SetActive(false);
        guide.prefabDotEnd = Child("dotEnd", guide.transform, Vector3.zero);
        guide.prefabDotEnd.AddComponent<MeshRenderer>();
        guide.prefabDotEnd.SetActive(false);
        player.guideLine = guide;
        return go;
    }

    /// <summary>A knight ball (table Prefabs column): N5Config.unitRadius sets the sphere's radius on wake.</summary>
    private static GameObject Knight()
    {
        GameObject go = new GameObject("Knight");
        go.layer = LayerUnit;
        N5UnitMyBase knight = go.AddComponent<N5UnitMyBase>();
        knight.fireSpeed = 30f;
        // Moved by the code, not by gravity.
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        go.AddComponent<SphereCollider>();
        Child<Animator>("Model", go.transform, Vector3.zero);
        knight.arrayKnightTexture = N5Scenes.Blanks<Texture>("knight_color", 3);
        return go;
    }

    /// <summary>An enemy block of sizeX by sizeZ tiles, centred on its footprint, with its HP bar and damage digits.</summary>
    private static GameObject Block<T>(N5UnitBlock.Type type, int sizeX, int sizeZ) where T : N5UnitBlock
    {
        GameObject go = new GameObject("Block");
        go.layer = LayerEnemy;
        T block = go.AddComponent<T>();
        block.typeMob = type;
        block.sizeOfTileX = sizeX;
        block.sizeOfTileY = sizeZ;
        block.listShield = new List<N5UnitBlock.ShieldDirection>();
        go.AddComponent<Rigidbody>();
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(sizeX * N5EnemyForce.constTileWidth - 0.2f, 4f, sizeZ * N5EnemyForce.constTileDepth - 0.2f);
        box.center = new Vector3(0f, 2f, 0f);

        block.graphicRoot = Child("graphicRoot", go.transform, Vector3.zero);
        block.graphicRoot.AddComponent<Animator>();
        block.graphicRoot.AddComponent<MeshRenderer>();
        block.footHold = Child("footHold", go.transform, Vector3.zero);
        block.footHold.AddComponent<MeshRenderer>();
        N5FxControl move = Particle(Child("fxMove", go.transform, Vector3.zero)).gameObject.AddComponent<N5FxControl>();
        move.typeEffect = N5FxControl.Type.MOVE;

        Transform canvas = Child("Canvas", go.transform, new Vector3(0f, 6f, 0f)).transform;
        block.textHP = Child<Text>("textHP", canvas, Vector3.zero);
        block.imageHP = Child<Image>("imageHP", canvas, Vector3.zero);
        block.textDamage = Child<Text>("textDamage", canvas, Vector3.zero);
        return go;
    }

    /// <summary>The mini-boss: its shield on the side that faces the launcher blocks the knights that hit it.</summary>
    private static GameObject MiniBoss()
    {
        GameObject go = Block<N5UnitEnemyLeader>(N5UnitBlock.Type.LEADER, 1, 1);
        go.GetComponent<N5UnitBlock>().listShield.Add(N5UnitBlock.ShieldDirection.FRONT);
        return go;
    }

    /// <summary>The jail that frees a special knight more often.</summary>
    private static GameObject JailEpic()
    {
        GameObject go = Block<N5UnitKnightJail>(N5UnitBlock.Type.JAIL, 1, 1);
        N5UnitKnightJail jail = go.GetComponent<N5UnitKnightJail>();
        jail.spawnPercent_10001 = 0f;
        jail.spawnPercent_10002 = 0f;
        jail.spawnPercent_10003 = 0f;
        jail.spawnPercent_10004 = 0f;
        jail.spawnPercent_10005 = 0f;
        jail.spawnPercent_20001 = 10f;
        jail.spawnPercent_20011 = 10f;
        return go;
    }

    private static GameObject Cannon()
    {
        GameObject go = new GameObject("Cannon");
        N5UnitCannon cannon = go.AddComponent<N5UnitCannon>();
        Child<Animator>("Model", go.transform, Vector3.zero).gameObject.AddComponent<MeshRenderer>();
        Transform canvas = Child("Canvas", go.transform, new Vector3(0f, 6f, 0f)).transform;
        cannon.textBallCount = Child<Text>("textBallCount", canvas, Vector3.zero);
        return go;
    }

    /// <summary>A ball thrown on a ballistic arc: a trigger sphere under gravity that damages the block it enters.</summary>
    private static GameObject CannonBall()
    {
        GameObject go = new GameObject("CannonBall");
        go.layer = LayerEffect;
        go.AddComponent<N5UnitCannonBall>();
        go.AddComponent<Rigidbody>();
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.radius = 0.5f;
        sphere.isTrigger = true;
        Child("Model", go.transform, Vector3.zero).AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>The pieces of a broken tile, thrown up along the impact.</summary>
    private static GameObject CrashPiece()
    {
        GameObject go = new GameObject("Crash");
        go.layer = LayerEffect;
        N5Crash crash = go.AddComponent<N5Crash>();
        crash.arrayRigidBody = new Rigidbody[4];
        for (int i = 0; i < crash.arrayRigidBody.Length; i++)
        {
            GameObject piece = Child("piece" + i, go.transform, new Vector3((i % 2) - 0.5f, 0.5f, (i / 2) - 0.5f));
            piece.AddComponent<MeshRenderer>();
            crash.arrayRigidBody[i] = piece.AddComponent<Rigidbody>();
        }
        return go;
    }

    /// <summary>The critical mark: its text shows the critical damage.</summary>
    private static GameObject Critical()
    {
        GameObject go = Returning(1f);
        Child<Text>("textCritical", go.transform, Vector3.zero);
        return go;
    }

    private static GameObject TileOver()
    {
        GameObject go = new GameObject("TileOver");
        go.layer = LayerEffect;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    // ---- UI pieces (parented under the play UI by the code) ----

    private static GameObject Score()
    {
        GameObject go = new GameObject("Score");
        go.AddComponent<N5UIScore>();
        return go;
    }

    private static GameObject Flyto()
    {
        GameObject go = new GameObject("Flyto");
        go.AddComponent<N5UIFlyto>();
        return go;
    }

    /// <summary>A rising, fading number: the tweens are played by N5UIDigitEffect.StartEffect.</summary>
    private static GameObject Digit(Color color)
    {
        GameObject go = new GameObject("Digit");
        go.AddComponent<Text>().color = color;
        TweenAlpha alpha = go.AddComponent<TweenAlpha>();
        alpha.from = 1f;
        alpha.to = 0f;
        alpha.enabled = false;
        TweenPosition position = go.AddComponent<TweenPosition>();
        position.to = new Vector3(0f, 60f, 0f);
        position.enabled = false;
        go.AddComponent<N5UIDigitEffect>();
        return go;
    }
}
