/*
 * Static hooks for purchase and level-start notifications; each raise method checks for
 * subscribers first, so raising with none attached does nothing.
 */
using System;

class GameEvents {
    public static event Action onPurchase;
    public static event Action onPurchasesInitialized;
    public static event Action<int, int> onLevelStart;

    public static void Purchase() {
        if(onPurchase != null) onPurchase();
    }

    public static void LevelStart(int world, int level) {
        if(onLevelStart != null) onLevelStart(world, level);
    }

    public static void PurchasesInitialized() {
        if(onPurchasesInitialized != null) onPurchasesInitialized();
    }
}
