// Kind of game being played (N5GameMaster.gameMode). STAGE, STORY and WAVE are older names of the
// normal mode that parts of the code still test, so they hold whenever NORMAL does.
public enum GameMode
{
    NORMAL = 0,
    STAGE = NORMAL,
    STORY = NORMAL,
    WAVE = NORMAL,
    CHALLENGE,
}
