/*
 * Enumerates six value kinds, from strings and integers to entity values.
 */
using System;

namespace DradaRio.Flow
{
    public enum FlowStepAttrInfoTypeEnum
    {
        String,
        Object,
        Uint,
        Int,
        UShort,

        EntityValue,
    }
}
