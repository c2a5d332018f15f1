/*
 * Builds unique PNG paths for formula images under a Math20 folder in the user's roaming
 * application data, inside a folder named after the product. The MathDirectoryPath getter creates
 * that folder if it is missing, and GetMathFile joins it with a new GUID, so each call yields a
 * different file name.
 */
using GalroRo;
using System;
using UnityEngine;
using System.IO;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// 公式管理数据
    /// </summary>
    public class MathDataMgr
    {

        
        public static string RoamingPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName);

        private static readonly string _mathPath =Path.Combine(RoamingPath, "Math20");

        private static string MathDirectoryPath
        {
            get
            {
                // The existence check and the creation run together under one lock, so two callers
                // cannot interleave between them.
                lock (_mathPath)
                {
                    if (!Directory.Exists(_mathPath))
                    {
                        Directory.CreateDirectory(_mathPath);
                    }
                    return _mathPath;
                }
                
            }
        }

        public static string GetMathFile()
        {
            string guid = Guid.NewGuid().ToString();
            // Joined with a backslash, giving a path such as ...\Math20\<guid>.png.
            string filePath = MathDirectoryPath +"\\"+ guid + ".png";
            return filePath;
        }
    }
}
