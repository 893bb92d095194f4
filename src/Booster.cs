using UnityEngine;

/// <summary>
/// One booster from GameSettings.boosts. Its times live in GameStorage under the booster id, so a
/// boost runs on and stays held across a restart: it runs for settings.duration after StartBoost,
/// then is held for settings.hold before it can start again.
/// </summary>
public class Booster {
    public BoostSettings settings;
    public int value;

    public Booster(BoostSettings settings) {
        this.settings = settings;
        this.value = settings.value;
    }

    public void StartBoost() {
        GameStorage storage = GameState.instance.storage;
        int now = GameStorage.getTimestamp();

        storage.SetBoostEndAt(settings.id, now + settings.duration);
        storage.SetBoostAvailableAt(settings.id, now + settings.duration + settings.hold);
        storage.Save();

        GameEvent.DefaultCommit("boost_start", settings.code);
    }

    public bool Boosted() {
        return EndsIn() > 0;
    }

    /// <summary>
    /// Seconds until the booster can be started again; 0 when it is available now.
    /// </summary>
    public int AvaliableIn() {
        return Mathf.Max(0, GameState.instance.storage.BoostAvailableAt(settings.id) - GameStorage.getTimestamp());
    }

    /// <summary>
    /// Seconds the running boost has left; 0 when it is not running.
    /// </summary>
    public int EndsIn() {
        return Mathf.Max(0, GameState.instance.storage.BoostEndAt(settings.id) - GameStorage.getTimestamp());
    }
}
