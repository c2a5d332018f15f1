/*
 * Describes one HTTP call and its callbacks for NetworkModule to send. Callers set host, url,
 * method, scheme, body and headers, then call Connect, which wraps NetworkModule.CHttp in a
 * NetworkTask and hands the stored args back to each callback. NetworkModule reads the same object
 * again when the reply arrives, so its callbacks and errorActionHasCalled decide what runs.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using PriviZo.Network.UC;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.Network 
{
    public class NetworkRequest
    {
        public UnityAction<HTTPRequest,object[]> onRequestFinished;
        public UnityAction<HTTPRequest,object[]> onRequestFinishedError;
        public UnityAction<HTTPRequest,object[]> onRequestFinishedFinal;
        public string host;
        public string url;
        private Dictionary<string, string> headers;

        public HTTPMethods method;
        public string data;
        public string scheme = "http://";
        private NetworkTask task;

        /// <summary>
        /// NetworkModule sets this after running the error callback, so that callback fires at most
        /// once.
        /// </summary>
        public bool errorActionHasCalled = false;

        public NetworkRequest()
        {
        }

        public NetworkRequest(string host,string url,UnityAction<HTTPRequest, object[]> callback, HTTPMethods method = HTTPMethods.Get)
        {
            this.host = host;
            this.url = url;
            this.onRequestFinished = callback;
            this.method = method;
        }

        private string authorization;
        public string Authorization
        {
            get
            {
                return authorization;
            }
        }

        /// <summary>
        /// Created on first read, so callers can Add to Headers without a null check.
        /// </summary>
        public Dictionary<string, string> Headers
        {
            get
            {
                if (null==headers)
                {
                    headers = new Dictionary<string, string>();
                }
                return headers;
            }

            set
            {
                headers = value;
            }
        }

        /// <summary>
        /// Stores args so the parameterless Connect or a later call can reuse them.
        /// </summary>
        public NetworkTask Connect(params object[] args)
        {
            this.args = args;
            task= NetworkTask.CreateTask(NetworkModule.Instance.CHttp(this, args), true);
            return task;
        }

        /// <summary>
        /// A bare Connect() binds to this overload, which reuses args from an earlier Connect or
        /// AddArgs and passes null if none were set.
        /// </summary>
        public NetworkTask Connect()
        {
            task = NetworkTask.CreateTask(NetworkModule.Instance.CHttp(this, args), true);
            return task;
        }

        public void AddArgs(params object[] args)
        {
            this.args = args;
        }

        /// <summary>
        /// task is set only by Connect, so Stop before Connect throws NullReferenceException.
        /// </summary>
        public void Stop()
        {
            task.Stop();
        }

        Action onGetIdentifyCode;

        HTTPMethods get;

        internal object[] args;

        /// <summary>
        /// Clears the success and final callbacks while storing the value, so afterwards only
        /// onRequestFinishedError can fire.
        /// </summary>
        internal void SetAuthorization(string str)
        {
            onRequestFinished = null;
            onRequestFinishedFinal = null;
            authorization = str;
        }
    }
}
