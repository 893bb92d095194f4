/*
 * Declares three location-awareness modes as a plain enum with default integer values.
 */
using ZalleNex;
using UnityEngine;

public enum MoPubLocationAwareness
{
    TRUNCATED,
    DISABLED,
    NORMAL
}
