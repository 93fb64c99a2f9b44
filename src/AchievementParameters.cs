/*
 * Counters that feed the achievements. NONE is the "no counter" value (Alien_5 has none).
 */
public enum AchievementParameters
{
    NONE = 0,
    ALIEN_1_COUNT_PASSED,
    ALIEN_2_COUNT_PASSED,
    ALIEN_3_COUNT_PASSED,
    ALIEN_4_COUNT_PASSED,
    AP_MULTI_LINE_COMBO,
    BLOCKER,
    BOMB_COUNT_PASSED,
    BurnNumber,
    DESTROYED_ON_CLEANER,
    DESTROYED_ON_EATER,
    ENTERS_TO_PORTALS,
    EVERGY_BONUSES,
    HURT_GHOSTS,
    JOKERS_USE,
    JUMP_OF_OBSTACLES,
    LongBurn,
    PAINTS_ON_PAINTER,
    REACTION_OF_FILLER,
    Stars,
    ThickLongBurn,
    USES_SHIFTER,
    USE_SWAPER,
    USE_TILER
}
