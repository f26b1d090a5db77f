/*
 * Declares an interface with two int-returning methods and one void method.
 */
namespace LORVETRO.DALDADEX.Utility
{
    public interface IProcessMonitor
    {
        int AppIsRuning();
        int AppIsWorking();
        void SetAppClosed();
    }
}
