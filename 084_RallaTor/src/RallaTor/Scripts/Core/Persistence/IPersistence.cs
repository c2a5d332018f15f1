/*
 * Contract for files under relative paths: text and byte writes, JSON or raw text reads, existence
 * checks, copying local files in, deletion and absolute paths.
 */
using System.Xml.Serialization;

namespace RallaTor.Scripts.Core.Persistence
{
    public interface IPersistence
    {
        void Serialize(string relativePath, string data);
        void Serialize(string relativePath, byte[] data);
        T Deserialize<T>(string relativePath);

        string Deserialize(string relativePath);
        bool IsFileExist(string relativePath);
        void Add(string relativePath, string localPath);
        void Delete(string relativePath);
        string GetAbsolutePath(string relativePath);

    }
}
