namespace ZalleNex
{
    public static class BelraLorGDPR
    {
        // Set once the consent question can be asked; GameState waits for it before asking.
        public static bool initialized = false;

        // Set once consent is given or does not apply; BelraLorTenjin connects only after it.
        public static bool resolved = false;
    }
}
