// Music and effect sounds by index into N5SoundManager.arrayBGM / arrayFx; END is the count.
public enum SOUND_BGM
{
    BGM_1,
    END
}

public enum SOUND_FX
{
    ATTACK,
    BLOCK,
    CANNON_FIRE,
    COIN_GET,
    COIN_REWARD,
    CRITICAL,
    GACHA_COUNT,
    GACHA_FAIL,
    GACHA_SUCCESS,
    GET_KNIGHT,
    HIT,
    MOB_DEATH,
    MOB_MOVE,
    RECALL,
    SPELL_FIRE,
    SPELL_HEAL,
    SPELL_METEO,
    SPELL_START,
    SPELL_TRAP,
    STAGE_CLEAR,
    END
}
