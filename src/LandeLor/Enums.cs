/*
 * Defines event scope, save target and save format options; LOCAL is the sole save target.
 */
using UnityEngine;

namespace LandeLor {
    public enum EventType {
        SceneEvent,
        GlobalEvent
    }

    public enum SaveTarget {
        LOCAL,
    }

    public enum SaveFormat {
        JSON,
        JSON_ZIPPED,
        BINARY,
    }
}
