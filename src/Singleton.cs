/// <summary>
/// 非MonoBehavier单例: the first GetInstance (or instance) creates the one T.
/// </summary>
public class Singleton<T> where T : new()
{
    protected static T mInst;

    public static T GetInstance()
    {
        if (mInst == null)
        {
            mInst = new T();
        }
        return mInst;
    }

    public static T instance
    {
        get
        {
            return GetInstance();
        }
    }
}
