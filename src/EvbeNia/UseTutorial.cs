/*
 * Global flag, on by default, for whether play includes the tutorial.
 */
namespace EvbeNia {
    public static class UseTutorial {
        public static bool withTutorial = true;
    }
}
