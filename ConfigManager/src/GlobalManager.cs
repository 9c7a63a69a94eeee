/*
 * Holds one shared GlobalManagerData instance, which stays null until code assigns it.
 */
namespace ConfigManager
{
    public static class GlobalManager
    {
        public static GlobalManagerData ConfigData = null;
    }
}
