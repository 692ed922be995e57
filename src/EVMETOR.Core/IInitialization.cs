namespace EVMETOR.Core
{
    /// <summary>
    /// 程序初始化
    /// </summary>
    public interface IInitialization
    {
        void Initialize();
    }
}
