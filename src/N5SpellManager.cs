/*
 * Registers every N5Spell component on this object by its typeSpell and starts them in response to
 * EVENT_SPELL_EFFECT broadcasts. Its onSpell flag is set when a thunder, spear-trap or heal spell
 * begins and is cleared by any EVENT_SPELL_END. CanSpell refuses while that flag is set, when the
 * type is unknown, or when that spell is still active.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5SpellManager : MonoBehaviour
{
	Dictionary<N5Spell.Type, N5Spell> dicSpell = new Dictionary<N5Spell.Type, N5Spell>();

    private bool onSpell = false;

	void Awake()
	{
		LsEventListener.AddListener("EVENT_SPELL_EFFECT", this);
		LsEventListener.AddListener("EVENT_SPELL_END", this);

		foreach (N5Spell child in gameObject.GetComponents<N5Spell>())
		{
			// Dictionary.Add throws if two components share a typeSpell, so each type needs
			// exactly one component.
			dicSpell.Add(child.typeSpell, child);
		}
	}
	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}
	void EVENT_SPELL_EFFECT(N5Spell.Type inType)
	{
		if (dicSpell.ContainsKey(inType))
		{
			dicSpell[inType].StartSpell();
		}
	}

    void EVENT_SPELL_END(N5Spell.Type inType)
    {
        onSpell = false;
    }

    public void Spell_Thunder()
    {
        LsEventListener.Broadcast("EVENT_SPELL_START", N5Spell.Type.METHO);
        LsEventListener.Broadcast("EVENT_UI_PRINCESS_SPELL", N5Spell.Type.METHO);
        onSpell = true;
    }
    public void Spell_SpearTrap()
    {
        LsEventListener.Broadcast("EVENT_SPELL_START", N5Spell.Type.SPEAR_TRAP);
        LsEventListener.Broadcast("EVENT_UI_PRINCESS_SPELL", N5Spell.Type.SPEAR_TRAP);
        onSpell = true;
    }
    public void Spell_Heal()
    {
        LsEventListener.Broadcast("EVENT_SPELL_EFFECT", N5Spell.Type.HEAL);
        LsEventListener.Broadcast("EVENT_SPELL_START", N5Spell.Type.HEAL);
        onSpell = true;
    }
    public void Spell_Fireball(int startTileX)
    {
        // Fireball is started directly with its column and does not set onSpell.
        if (dicSpell.ContainsKey(N5Spell.Type.FIREBALL))
        {
            (dicSpell[N5Spell.Type.FIREBALL] as N5SpellFireball).StartSpell(startTileX);
        }
    }

    public bool CanSpell(N5Spell.Type inType)
    {
        if (onSpell == true)
        {
            return false;
        }

        if (dicSpell.ContainsKey(inType) == false)
        {
            return false;
        }
        return dicSpell[inType].onActive == false;
    }

    public bool OnSpell()
    {
        return onSpell;
    }
}
