// Local and network play: creates and removes objects for either, and starts, joins and stops a network game.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Its object also carries the NetworkView, so Unity's network messages (OnPlayerConnected,
    /// OnFailedToConnect, OnDisconnectedFromServer) and the RPC reach this component.
    /// </summary>
    public class PlayHelper : MonoBehaviour
    {
        private const string ServerAddressPrefs = "Network.ServerAddress";
        private const string PortPrefs = "Network.Port";

        private static PlayHelper instance;

        /// <summary>
        /// In network play, delayed destroys wait here with the Time.time at which they are due,
        /// and Update performs them through Network.Destroy.
        /// </summary>
        private readonly List<KeyValuePair<GameObject, float>> delayedNetworkDestroys = new List<KeyValuePair<GameObject, float>>();
        /// <summary>
        /// The scene both machines load once the other player connects; it is set by
        /// CreateNetworkGame.
        /// </summary>
        private string levelScene;

        /// <summary>
        /// Raised only when Network.Connect reports an error at once; later failures arrive in
        /// OnFailedToConnect.
        /// </summary>
        public event EventHandler BluetoothConnectionFailed;

        /// <summary>
        /// Made on first use and kept across level loads.
        /// </summary>
        public static PlayHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject gameObject = new GameObject("PlayHelper");
                    DontDestroyOnLoad(gameObject);
                    // The NetworkView lets OnPlayerConnected send its RPC through this object.
                    gameObject.AddComponent<NetworkView>();
                    instance = gameObject.AddComponent<PlayHelper>();
                }

                return instance;
            }
        }

        public bool IsNetworkPlay
        {
            get
            {
                // True only while hosting or connected, so after Disconnect every Unified call
                // falls back to local behaviour.
                return Network.isServer || Network.isClient;
            }
        }

        public GameObject UnifiedInstantiate(GameObject parent, GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (prefab == null)
            {
                return null;
            }

            // In network play the copy is created on every connected machine, in group 0;
            // otherwise only here.
            GameObject copy = (GameObject)(this.IsNetworkPlay ? Network.Instantiate(prefab, position, rotation, 0) : Instantiate(prefab, position, rotation));
            if (parent != null)
            {
                // The parent is only set on this machine, so copies on the other machine keep no
                // parent.
                copy.transform.parent = parent.transform;
            }

            return copy;
        }

        public void UnifiedDestroy(GameObject gameObject)
        {
            if (this.IsNetworkPlay)
            {
                Network.Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void UnifiedDestroy(GameObject gameObject, float delay)
        {
            if (this.IsNetworkPlay)
            {
                // The due time is absolute: a delay of 2 requested at time 10 destroys in the
                // first Update at or after 12.
                this.delayedNetworkDestroys.Add(new KeyValuePair<GameObject, float>(gameObject, Time.time + delay));
            }
            else
            {
                Destroy(gameObject, delay);
            }
        }

        /// <summary>
        /// Whether the object belongs to the other player of a network game.
        /// </summary>
        public bool IsRemote(DestroyableObjectScript destroyableObject)
        {
            // In a local game nothing is remote. In network play, an object whose NetworkView
            // isn't this machine's belongs to the other player.
            return this.IsNetworkPlay && !destroyableObject.GetComponent<NetworkView>().isMine;
        }

        /// <summary>
        /// Waits for one other player; when it connects, both load the level.
        /// </summary>
        public void CreateNetworkGame(string levelScene)
        {
            this.levelScene = levelScene;
            // Allows one connection, so exactly one other player can join; the last argument turns
            // NAT punchthrough off.
            Network.InitializeServer(1, PlayerPrefs.GetInt(PortPrefs, 25000), false);
        }

        public void StopNetworkGame()
        {
            Network.Disconnect();
        }

        public void ConnectToServer()
        {
            // The address and port come from PlayerPrefs; an error reported here is passed on
            // through BluetoothConnectionFailed.
            NetworkConnectionError error = Network.Connect(PlayerPrefs.GetString(ServerAddressPrefs, "127.0.0.1"), PlayerPrefs.GetInt(PortPrefs, 25000));
            if (error != NetworkConnectionError.NoError && this.BluetoothConnectionFailed != null)
            {
                this.BluetoothConnectionFailed(this, EventArgs.Empty);
            }
        }

        public void OnFailedToConnect(NetworkConnectionError error)
        {
            // A failed connect and a lost server both end in a plain disconnect.
            this.StopNetworkGame();
        }

        public void OnDisconnectedFromServer(NetworkDisconnection info)
        {
            this.StopNetworkGame();
        }

        private void OnPlayerConnected(NetworkPlayer player)
        {
            // Runs on the server when the client connects; RPCMode.All runs LoadNetworkLevel on
            // the server too, so both machines load the same scene.
            this.GetComponent<NetworkView>().RPC("LoadNetworkLevel", RPCMode.All, this.levelScene);
        }

        [RPC]
        private void LoadNetworkLevel(string levelScene)
        {
            Application.LoadLevel(levelScene);
        }

        private void Update()
        {
            // Walking backward lets RemoveAt drop an entry without skipping the next one.
            for (int i = this.delayedNetworkDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.time >= this.delayedNetworkDestroys[i].Value)
                {
                    // An object destroyed some other way in the meantime compares equal to null
                    // and is just dropped from the list.
                    if (this.delayedNetworkDestroys[i].Key != null)
                    {
                        Network.Destroy(this.delayedNetworkDestroys[i].Key);
                    }

                    this.delayedNetworkDestroys.RemoveAt(i);
                }
            }
        }
    }
}
