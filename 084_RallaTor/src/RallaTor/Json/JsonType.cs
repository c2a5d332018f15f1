/*
 * Lists JSON value kinds, plus None, with numbers split into Int, Long and Double.
 */
using System;

namespace RallaTor.Json
{
    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }
}
