/*
 * Three draw operations: NONE, the zero default, then INSERT and DELETE.
 */
using UnityEngine;

namespace Match3Framework
{
    public enum DrawOperation
    {
        NONE,
        INSERT,
        DELETE
    }
}
