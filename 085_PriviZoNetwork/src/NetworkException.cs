/*
 * Keeps the state of the last completed HTTP request in a process-wide singleton and reacts to
 * failures. NetworkModule passes each finished request to CatchException, which records its state
 * in Result, logs aborts and timeouts, and on the Error state fires ONetworkError so a subscriber
 * can respond. Every call overwrites Result, so it reflects only the most recent request.
 */
using System;
using BestHTTP;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.Network
{
    internal class NetworkException
    {
        static readonly object locker = new object();

        static NetworkException _instance = null;

        HTTPRequestStates _result;

        public UnityAction ONetworkError;

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner one stops two threads that both saw null from each creating one.
        /// </summary>
        public static NetworkException Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (locker)
                    {
                        if (null == _instance)
                        {
                            _instance = new NetworkException();
                        }
                    }
                }
                return _instance;
            }
        }

        public HTTPRequestStates Result
        {
            get { return _result; }            
        }

        public void CatchException(HTTPRequest orgRequest, HTTPResponse response)
        {
            // States not listed, such as Initial or Processing, leave Result unchanged.
            switch (orgRequest.State)
            {
                case HTTPRequestStates.Finished:
                    _result = orgRequest.State;
                    break;
                case HTTPRequestStates.Error:
                    // exception should not be null on HTTPRequestStates.Error
                    string str = "## Unity Output DevTrace ## Request Finished with Error! ";

                    _result = orgRequest.State;
                    if (orgRequest.Exception != null)
                    {
                        str += (orgRequest.Exception.Message + "\n" + orgRequest.Exception.StackTrace);
                    }

                    // ONetworkError is a public field, so subscribers assign or combine delegates
                    // directly; it is invoked only for the Error state.
                    if (ONetworkError != null)
                    {
                        ONetworkError();
                    }
                    break;
                case HTTPRequestStates.Aborted:
                    _result = orgRequest.State;
                    Debug.Log("## Unity Output DevTrace ## CatchException Request Aborted!");
                    break;
                case HTTPRequestStates.ConnectionTimedOut:
                    _result = orgRequest.State;
                    Debug.Log("## Unity Output DevTrace ## CatchException Connection Timed Out!");
                    break;
                case HTTPRequestStates.TimedOut:
                    _result = orgRequest.State;
                    Debug.Log("## Unity Output DevTrace ## CatchException Processing the request Timed Out!");
                    break;
            }
        }        
    }
}
