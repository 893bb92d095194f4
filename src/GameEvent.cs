/*
 * Builds analytics event records stamped with device, build, segment and world progress, and
 * queues them in a shared static pool for batch upload. BackgroundTask runs as an endless
 * coroutine that adds a ping about every 30 seconds, serializes the pool to newline-separated
 * JSON, clears it and posts the batch to the given endpoint. Init should run before events are
 * created so that they carry the device id, and the advertising id appears only once its async
 * callback returns.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using System.Text;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class GameEvent {
    static float lastPing = 0.0f;

    /// <summary>
    /// Next event id, shared by all events and reset to 1 at each launch.
    /// </summary>
    static ulong _id = 1;
    static string _advertisingId = string.Empty;
    static string _deviceId = string.Empty;

    public ulong id;
    public string client_time;
    public string device_id;
    public string advertising_id;
    public string device_os;
    public string device_name;
    public string version;
    public int segment;
    public string eventName;
    public string extra;
    public int world;
    public string score = "0";
    public string goal = "0";
    public int level;
    public int ball;

    public GameEvent(string name) {
        id = _id++;
        eventName = name;

        client_time = System.DateTime.Now.ToString(GameConstants.timeFormat);
        device_id = _deviceId;
        advertising_id = _advertisingId;

        device_os = SystemInfo.operatingSystem;
        device_name = SystemInfo.deviceModel;
        version = Application.version;

        // Segment and world fields keep their defaults when settings or a world are not loaded
        // yet.
        if(GameSettings.instance != null) {
            segment = GameSettings.instance.runtime_settings.segment;
        }

        if(GameState.instance.world != null) {
            world = GameState.instance.world.id;
            score = GameState.instance.world.Score().ToString();
            level = GameState.instance.world.Level();
        }
    }

    public static void Init() {
        Debug.Log ("advertisingId loading");

        // Reuses the device id kept in storage so it stays the same across launches; the first
        // launch copies the Unity identifier into storage.
        if (GameState.instance.storage.device_id != string.Empty) {
            _deviceId = GameState.instance.storage.device_id;
        } else {
            _deviceId = SystemInfo.deviceUniqueIdentifier;
            GameState.instance.storage.device_id = _deviceId;
        }

        Application.RequestAdvertisingIdentifierAsync(
            delegate(string advertisingId, bool trackingEnabled, string error) {
                Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);

                _advertisingId = advertisingId;
            }
        );
    }

    public static void DefaultCommit(string name, string extra = "") {
        var myEvent = new GameEvent(name);
        myEvent.extra = extra;
        myEvent.Commit();
    }

    public void Commit() {
        GameEventsPool.Add(this);
    }

    public static IEnumerator BackgroundTask(string endpoint) {
        while(true) {
            yield return new WaitForSeconds(1);

            // lastPing starts at 0, so the first ping is queued once game time reaches 30 seconds.
            if(Time.time - lastPing >= 30.0f) {
                GameEvent.DefaultCommit("ping");
                lastPing = Time.time;
            }

            if(GameEventsPool.pool.Count == 0) {
                continue;
            }

            Debug.Log("Sending events to " + endpoint);

            string data = string.Empty;

            foreach (var ev in GameEventsPool.pool) {
                data += JsonUtility.ToJson(ev) + "\n";
            }

            // The pool is cleared before sending, so events added while the request is in flight
            // go into the next batch.
            GameEventsPool.pool.Clear();

            if(data == string.Empty) {
                Debug.Log("Empty events buffer");
                
                continue;
            }

            WWW www = new WWW(endpoint, System.Text.Encoding.UTF8.GetBytes(data));
            
            yield return www;

            // The backend is expected to answer with the exact text ok, and any other reply is
            // only logged.
            if(www.text != "ok") {
                Debug.Log("Bad response from analytics backend");
            }
            www.Dispose();
        }
    }
}

public class GameEventsPool {
    // In-order list of current analytics events
    public static List<GameEvent> pool = new List<GameEvent>();

    public static void Add(GameEvent ev) {
        pool.Add(ev);
    }
}
