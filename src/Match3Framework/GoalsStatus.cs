/*
 * Goal outcome states, NONE being the zero default before MET or FAILED.
 */
using UnityEngine;

namespace Match3Framework
{
    public enum GoalsStatus
    {
        NONE,
        MET,
        FAILED
    }
}
