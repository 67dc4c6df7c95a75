/*
 * Tells daily quests (0) from repeat quests (1); nAchivement records this value.
 */
namespace TorbeLor
{
    public enum eContentType
    {
        DailyQuest = 0,
        RepeatQuest = 1,
    }
}
