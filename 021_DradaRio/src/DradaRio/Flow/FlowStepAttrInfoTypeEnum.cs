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

        // Members the other parts use, appended so the earlier numbers stay
        EntityValue,
    }
}
