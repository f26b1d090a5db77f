namespace SyreTia.DataDefine
{
    /// <summary>
    /// Declares navigation to a control, optionally tagged with a business name, plus a settable
    /// parent navigator name.
    /// </summary>
    public interface INavigatorView
    {
        void NavigatorBusiness(object userControl, string businessName);

        void Navigator(object userControl);

        string ParentNavigatorName { get; set; }
    }
}
