/*
 * Looks up named instances in the "viewModule" module; the name is matched case-sensitively, so
 * the configuration must use that exact spelling.
 */
using SyreTia.Utility;
using SyreTia.Reflex;
using SyreTia.Log;

namespace LORVETRO.APP.IocFactory
{
    public static class ViewIocFactory
    {
        #region getInstance

        public static object GetInstance(string instanceName, bool isNew = false)
        {
            return BuildFactory.Instance.GetInstance("viewModule", instanceName, isNew);
        }

        #endregion
    }
}
