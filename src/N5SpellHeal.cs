/*
 * Heal spell. ACTIVE restarts the heal particles, plays the heal sound, waits two seconds and then
 * broadcasts EVENT_RECOVER_HP. END moves to DEACTIVE and broadcasts EVENT_SPELL_END with HEAL,
 * which N5SpellManager uses to clear its onSpell flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class N5SpellHeal : N5Spell
{
    public ParticleSystem particleHeal;

    N5EnemyForce enemyForce = null;

    void Awake()
    {
        enemyForce = GetComponent<N5EnemyForce>();
    }
    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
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

        particleHeal.gameObject.SetActive(true);
        // Clearing before Play drops particles left from an earlier cast, so each heal starts
        // fresh.
        particleHeal.Clear();
        particleHeal.Play(true);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_HEAL);
        yield return new WaitForSeconds(2.0f);

        LsEventListener.Broadcast("EVENT_RECOVER_HP");

        SetNextState(SpellState.END);
        NextState();
    }

    IEnumerator END_STATE()
    {
        Goto(SpellState.DEACTIVE);
        LsEventListener.Broadcast("EVENT_SPELL_END", Type.HEAL);
        yield return null;
    }
}
