/*
 * Base class for spells run as an LsState state machine. StartSpell stops running coroutines and
 * enters READY unless the spell is already active. Subclasses supply the READY, ACTIVE and END
 * state coroutines, and DEACTIVE clears onActive so the spell can be started again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary> base spell object </summary>
public class N5Spell : LsState<N5Spell.SpellState>
{
    public enum SpellState
    {
        READY,
        ACTIVE,
        END,
        DEACTIVE
    }

    public enum Type
    {
        METHO = 0,
        SPEAR_TRAP,
        HEAL,
        FIREBALL,
        SPELL_HISSYS_ACTIVE,
        END
    }

    public float duration = 2.0f;
    public Type typeSpell;
    [HideInInspector] public bool onActive = false;

    public void StartSpell()
    {
        if (onActive == true)
        {
            return;
        }

        StopAllCoroutines();
        Goto(SpellState.READY);
    }

    public void Cancel()
    {
        SetNextState(SpellState.DEACTIVE);
    }

    IEnumerator DEACTIVE_STATE()
    {
        onActive = false;
        yield return null;
    }
}
