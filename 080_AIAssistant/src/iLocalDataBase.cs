/// <summary>
/// ConfigManager calls LoadData with the shared stream and this block's byte size.
/// </summary>
public interface iLocalDataBase
{
    bool LoadData(DataMaker.ByteArray Stream, int readSize, bool bAsyn = false);
}
