/*
 * Defines a startup step as an ordering key, a description and the work to run.
 */
namespace EVMETOR.Core
{
    /// <summary>
    /// 启动时执行的初始化任务，按Order从小到大执行
    /// </summary>
    public interface IStartupTask
    {
        int Order { get; }

        string Description { get; }

        void Execute();
    }
}
