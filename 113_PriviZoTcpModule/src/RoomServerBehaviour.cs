/*
 * Drives one RoomServerManager, shared through a static property, from Unity's lifecycle. Awake
 * creates the manager if absent, initializes it and requests server verification info. Update
 * polls received messages each frame, and OnDestroy disposes the manager.
 */
using UnityEngine;
namespace PriviZo.TcpModule
{
    public class RoomServerBehaviour : MonoBehaviour
    {
        private static RoomServerManager _roomServerManager;

        public static RoomServerManager RoomServerManager
        {
            get { return _roomServerManager; }
            set { _roomServerManager = value; }
        }

        private void Awake()
        {
            // A manager set through the property beforehand, or left by an earlier instance, is
            // reused and initialized again.
            if (_roomServerManager == null)
            {
                _roomServerManager = new RoomServerManager();
            }
            if (_roomServerManager != null) _roomServerManager.Init();
            _roomServerManager.GetServerVerificationInfo();
        }

        private void Update()
        {
            if (_roomServerManager != null) _roomServerManager.UpdateReceiveMessage();
        }

        private void OnDestroy()
        {
            if (_roomServerManager != null) _roomServerManager.Dispose();
        }
    }
}
