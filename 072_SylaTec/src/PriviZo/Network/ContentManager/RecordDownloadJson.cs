/*
 * Thin Newtonsoft.Json helpers that read or write one object as a whole file, logging any
 * exception and reporting success as a bool instead of throwing.
 */
namespace PriviZo.Network.ContentManager
{
  using System;
  using System.IO;
  using Newtonsoft.Json;
  using UnityEngine;

  public class RecordDownloadJson
  {
    public static bool LoadJson<T>(string jsonPath, out T jsonObj)
    {
      // jsonObj stays default(T) when the file is missing or parsing fails.
      jsonObj = default (T);
      if (File.Exists(jsonPath))
      {
        try
        {
          jsonObj = JsonConvert.DeserializeObject<T>(File.ReadAllText(jsonPath));
          return true;
        }
        catch (Exception exception)
        {
          Debug.LogError(exception);
        }
      }

      return false;
    }

    public static bool WriteJson<T>(string jsonPath, T jsonObj)
    {
      try
      {
        var jsonStr = JsonConvert.SerializeObject(jsonObj);
        File.WriteAllText(jsonPath, jsonStr);
        return true;
      }
      catch (Exception exception)
      {
        Debug.LogError(exception);
      }

      return false;
    }
  }
}
