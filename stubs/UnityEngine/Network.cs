// Stand-in for Unity's legacy networking (Network, NetworkView, RPCMode): an RPC to the server
// goes over the program's link (Socket) to the same server stand-in, and its answers come back
// through Socket and Client like any other message.
namespace UnityEngine
{
    public enum RPCMode { Server, Others, All }

    public static class Network
    {
        public static bool isClient;
        public static void Disconnect() { isClient = false; }
    }

    public class NetworkView : Behaviour
    {
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Socket.WriteSocket(name, args);
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute
    {
        public readonly System.Type Type;
        public RequireComponent(System.Type type) { Type = type; }
    }
}
