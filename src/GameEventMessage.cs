/*
 * Queues log messages with their stack trace and type, plus device and build info, and uploads
 * them in batches the same way as the analytics events. Handle has the parameter shape of Unity's
 * log callback. BackgroundTask wakes every 5 seconds, turns the debug pool into newline-separated
 * JSON, clears it and posts it.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using System.Text;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class GameEventDebug {
    /// <summary>
    /// Numbered separately from analytics events, starting at 1 at each launch.
    /// </summary>
    static ulong _id = 1;

    public ulong id;
    public string client_time;
    public string device_id;
    public string device_os;
    public string device_name;
    public string version;
    public int segment;
    public string log_message;
    public string log_stack;
    public string log_type;

    public GameEventDebug(string logString, string stackTrace, LogType type) {
        id = _id++;

        client_time = System.DateTime.Now.ToString(GameConstants.timeFormat);
        // Uses the Unity identifier directly, not the device id that GameEvent.Init keeps in
        // storage.
        device_id = SystemInfo.deviceUniqueIdentifier;
        device_os = SystemInfo.operatingSystem;
        device_name = SystemInfo.deviceModel;
        version = Application.version;

        if(GameSettings.instance != null) {
            segment = GameSettings.instance.runtime_settings.segment;
        }

        log_message = logString;
        log_stack = stackTrace;
        log_type = type.ToString();
    }

    public static void Handle(string logString, string stackTrace, LogType type) {
        new GameEventDebug(logString, stackTrace, type).Commit();
    }

    public void Commit() {
        GameEventsDebugPool.Add(this);
    }

    public static IEnumerator BackgroundTask(string endpoint) {
        while(true) {
            yield return new WaitForSeconds(5);

            if(GameEventsDebugPool.pool.Count == 0) {
                continue;
            }

            string data = string.Empty;

            foreach (var ev in GameEventsDebugPool.pool) {
                data += JsonUtility.ToJson(ev) + "\n";
            }

            // The pool is cleared before the upload, so messages logged while waiting are sent in
            // the next batch.
            GameEventsDebugPool.pool.Clear();

            if(data == string.Empty) {
                Debug.Log("Empty debug events buffer");
                
                continue;
            }

            WWW www = new WWW(endpoint, System.Text.Encoding.UTF8.GetBytes(data));
            
            yield return www;

            if(www.text != "ok") {
                Debug.Log("Bad response from debug backend");
            }
            www.Dispose();
        }
    }
}

public class GameEventsDebugPool {
    // In-order list of current debug events
    public static List<GameEventDebug> pool = new List<GameEventDebug>();

    public static void Add(GameEventDebug ev) {
        pool.Add(ev);
    }
}
