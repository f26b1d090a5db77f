namespace SyreTia.DataDefine
{
    /// <summary>
    /// Declares a paired close and open call; having no modifier, it is internal to this assembly.
    /// </summary>
    interface IDormancyDeal
    {
        void DormancyClose();
        void DormancyOpen();
    }
}
