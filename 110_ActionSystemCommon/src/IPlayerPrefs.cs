/*
 * Saves and reads string, int and float values by key. Each Save method pairs with the Read method
 * of the same type.
 */
namespace ActionSystemCommon
{
    public interface IPlayerPrefs
    {
        void SaveStringToPrefs(string key, string data);

        string ReadStringToPrefs(string key);

        void SaveIntToPrefs(string key, int data);

        int ReadIntToPrefs(string key);

        void SaveFloatToPrefs(string key, float data);

        float ReadFloatToPrefs(string key);


    }
}
