// Stand-in for the Unity engine (UnityEngine): namespace AOT (ahead-of-time compilation hints).
namespace AOT
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : System.Attribute
    {
        public MonoPInvokeCallbackAttribute(System.Type type) { }
    }
}
