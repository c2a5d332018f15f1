/*
 * Event data for loading a scene: three strings, ResID, SceneID and BuildParam.
 */
using System;

namespace GalroRo
{
    public class LoadSceneEventArgs : EventArgs
    {
        /// <summary>
        /// These fields have no initializers, so all three start null rather than the empty string
        /// used in the file event classes.
        /// </summary>
        private string _resID;
        private string _sceneID;
        private string _buildParam;
        public string ResID
        {
            get { return _resID; }
            set { _resID = value; }
        }
        public string SceneID
        {
            get { return _sceneID; }
            set { _sceneID = value; }
        }

        public string BuildParam
        {
            get { return _buildParam; }
            set { _buildParam = value; }
        }
    }
}
