/*
 * Fireball spell that sweeps one column of the enemy grid. ACTIVE places eleven pooled fire
 * effects from row 10 down to row 0 at 0.1 s intervals, waits delayDamage, then damages each
 * distinct monster in rows 9 to 0 of that column with a 0.1 s stagger. It stays active until
 * duration has passed or the state leaves ACTIVE, returns the effects to the pool, and moves
 * through END to DEACTIVE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class N5SpellFireball : N5Spell
{
    public float delayDamage = 1.0f;

    int attackTileX = 1;
    List<GameObject> listThrowMark = new List<GameObject>();
    List<N5UnitBlock> listMonsterTemp = new List<N5UnitBlock>();
    List<GameObject> listFireball = new List<GameObject>();

    N5EnemyForce enemyForce = null;

    void Awake()
    {
        enemyForce = GetComponent<N5EnemyForce>();
    }
    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    public void StartSpell(int tileX)
    {
        attackTileX = tileX;
        StartSpell();
    }

    IEnumerator READY_STATE()
    {
        SetNextState(SpellState.ACTIVE);
        NextState();
        yield return null;
    }

    IEnumerator ACTIVE_STATE()
    {
        onActive = true;
        // The column is copied here, so a later StartSpell(int) call during the sweep cannot move
        // the running spell.
        int tileX = attackTileX;
        Vector3 tilePositionOffset = new Vector3(0.0f, 0.5f, 0.0f);
        listFireball.Clear();

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_FIRE);
        for (int tileZ = 10; tileZ >= 0; tileZ--)
        {
            GameObject newObject = LsObjectPool.Static.Take("CFXM_Spell_Fire");
            // For tileX 2 and tileZ 10 the offset from leftTop is (2 * constTileWidth + 2, 0, -10
            // * constTileDepth + 2), lifted 0.5 upward.
            Vector3 localPosition = new Vector3(tileX * N5EnemyForce.constTileWidth + 2.0f, 0, -tileZ * N5EnemyForce.constTileDepth + 2.0f);
            newObject.transform.position = enemyForce.leftTop.position + localPosition + tilePositionOffset;
            newObject.SetActive(true);
            listFireball.Add(newObject);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(delayDamage);

        for (int tileZ = 9; tileZ >= 0; tileZ--)
        {
            N5UnitBlock monsterBlock = enemyForce.GetMonster(tileX, tileZ);
            // A monster covering several rows is returned more than once, and the Contains check
            // limits it to a single hit.
            if (monsterBlock && !listMonsterTemp.Contains(monsterBlock))
            {
                listMonsterTemp.Add(monsterBlock);
            }
        }

        foreach (N5UnitBlock child in listMonsterTemp)
        {
            child.Damage(999999999, N5UnitBlock.DamagedBy.FIREBALL);
            yield return new WaitForSeconds(0.1f);
        }
        listMonsterTemp.Clear();

        float timeAccum = 0.0f;
        while( m_State == SpellState.ACTIVE )
        {
            if (timeAccum > duration)
            {
                SetNextState(SpellState.END);
                break;
            }
            timeAccum += Time.deltaTime;
            yield return null;
        }
        foreach (GameObject child in listFireball)
        {
            LsObjectPool.Static.Return(child);
        }

        NextState();
    }

    IEnumerator END_STATE()
    {
        Goto(SpellState.DEACTIVE);
        yield return null;
    }
}
