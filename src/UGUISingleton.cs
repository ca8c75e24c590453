/// <summary>
/// A uGUI screen with one instance, set when it wakes in its scene; null when the scene has none.
/// </summary>
public class UGUISingleton<T> : UGUIContainer where T : UGUISingleton<T>
{
    private static T mInstance;

    public static T Instance
    {
        get { return mInstance; }
    }

    protected override void Awake()
    {
        base.Awake();
        mInstance = (T)this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
}
