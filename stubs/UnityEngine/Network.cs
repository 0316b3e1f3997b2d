// Stand-in for the Unity 4 engine (UnityEngine): networking. No other player can be reached here:
// a server waits, a connection attempt fails, RPCs to others reach nobody.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Network
    {
        private static int lastViewId;

        public static bool isServer { get; private set; }

        /// <summary>Never: no server can be reached here.</summary>
        public static bool isClient
        {
            get { return false; }
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (isServer || isClient)
            {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }

            isServer = true;
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (isServer || isClient)
            {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }

            Host.Later(1f, () => Host.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            if (isServer || isClient)
            {
                isServer = false;
                Host.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
            }
        }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            // The group argument is ignored, unlike Unity, which uses it to filter the network
            // messages of the instantiation.
            var copy = Object.Instantiate(prefab, position, rotation);
            foreach (var view in Object.GameObjectOf(copy).GetComponentsInChildren<NetworkView>(true))
            {
                view.viewID = new NetworkViewID(++lastViewId);
            }

            return copy;
        }

        public static void Destroy(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }
    }

    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID = NetworkViewID.unassigned;

        public bool isMine
        {
            // Always true, unlike Unity, where only the peer that instantiated the view gets true.
            get { return true; }
        }

        public static NetworkView Find(NetworkViewID viewID)
        {
            return Object.FindObjectsOfType<NetworkView>().FirstOrDefault(v => v.viewID == viewID);
        }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode != RPCMode.All)
            {
                return;
            }

            foreach (var component in this.gameObject.GetComponents<Component>())
            {
                var method = Host.Find(component.GetType(), name, args.Length);
                if (method != null && method.IsDefined(typeof(RPC)))
                {
                    Host.Send(component, name, args);
                }
            }
        }
    }

    public struct NetworkViewID
    {
        private readonly int id;

        internal NetworkViewID(int id)
        {
            this.id = id;
        }

        public static NetworkViewID unassigned
        {
            get { return new NetworkViewID(0); }
        }

        public static bool operator ==(NetworkViewID a, NetworkViewID b)
        {
            return a.id == b.id;
        }

        public static bool operator !=(NetworkViewID a, NetworkViewID b)
        {
            return a.id != b.id;
        }

        public override bool Equals(object other)
        {
            return other is NetworkViewID o && o.id == this.id;
        }

        public override int GetHashCode()
        {
            return this.id;
        }
    }

    public struct NetworkPlayer
    {
    }

    public struct NetworkMessageInfo
    {
    }

    public class BitStream
    {
        private readonly Queue<object> values = new Queue<object>();

        public bool isWriting { get; set; }

        /// <summary>
        /// Accepts any type and just queues the values in order, while Unity's BitStream has
        /// overloads for a fixed set of types only.
        /// </summary>
        public void Serialize<T>(ref T value)
        {
            if (this.isWriting)
            {
                this.values.Enqueue(value);
            }
            else
            {
                value = (T)this.values.Dequeue();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }

    public enum RPCMode
    {
        Others,
        All
    }

    public enum NetworkConnectionError
    {
        NoError,
        ConnectionFailed,
        AlreadyConnectedToAnotherServer
    }

    public enum NetworkDisconnection
    {
        LostConnection,
        Disconnected
    }
}
