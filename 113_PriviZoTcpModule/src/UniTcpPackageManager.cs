/*
 * Rebuilds packages from reads of a byte stream. ParsePackage joins leftover bytes to new ones,
 * hands each complete package to a callback and keeps an incomplete one until more bytes come. One
 * shared instance, created on first use of Instance, holds the leftover bytes across calls.
 */
using PriviZo.MobileControl;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.TcpModule
{    
    public class UniTcpPackageManager
    {
        private static UniTcpPackageManager _instance;    

        public UniTcpPackageManager()
        {}
        public static UniTcpPackageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UniTcpPackageManager();
                }
                return _instance;
            }
        }

        private List<UniTcpPackage> _socketPackageSet = new List<UniTcpPackage>();
        public List<UniTcpPackage> SocketPackageSet
        {
            get { return _socketPackageSet; }
        }

        /// <summary>
        /// Bytes of a package that was incomplete at the end of the last call, set to null once
        /// they are used.
        /// </summary>
        private byte[] _pendingPackage;
        public void ParsePackage(int len, byte[] data, Action<UniTcpPackage> callback)
        {
            if(_pendingPackage != null && _pendingPackage.Length != 0)
            {
                // Pending bytes go first and len grows by their count, so the package still starts
                // at offset 0.
                data = BitHelper.ApendBytes(_pendingPackage, data, len);                
                len += _pendingPackage.Length;
                _pendingPackage = null;
            }      

            UniTcpPackage package = new UniTcpPackage();
            package.Parse(data, len);


            // An invalid package is dropped along with any pending bytes it was joined with, since
            // _pendingPackage is already cleared.
            if(!package.isPackageValid)
            {
                return;
            }

            // When there are too few bytes, exactly len bytes are kept and wait for the next call.
            if(len < package.PackageSize)
            {
                data = BitHelper.GetBytes(0, len, data);
                Debug.Log($"## Uni ## data size {data.Length} ");
                _pendingPackage = data;
                return;
            }    

            if(callback != null)
            {               
                callback(package);
            }
            
            // Extra bytes start the next package. Example: len 150 with PackageSize 100 cuts out
            // bytes 100 to 150 and parses them again with len 50.
            if(len > package.PackageSize)
            {
                int nextPackageSize = len - package.PackageSize;
                Debug.Log($"## Uni ## PackageSize {package.PackageSize} ");
                Debug.Log($"## Uni ## msg size {len} ");
                if(nextPackageSize > data.Length)
                {                    
                    _pendingPackage = data;                             
                }else
                {                    
                    data = BitHelper.GetBytes(package.PackageSize, len, data);                    
                    Debug.Log($"## Uni ## bytes size {data.Length} ");
                    ParsePackage(nextPackageSize, data, callback);
                }
            }

        }

        
    }

    
}
