/// <summary>
/// Where a LocalDataBase table's load stands: not begun (the table is cleared on the first load), being read, read to
/// the end (an asynchronous load is done).
/// </summary>
public enum LocalDataState
{
    eDSTATE_BEGIN,
    eDSTATE_MIDDLE,
    eDSTATE_END
}
