/*
 * Keeps int-keyed struct records, which LoadData fills by calling the subclass's ParseData for
 * each record until readSize bytes past the starting Position are used. Synchronous mode reads the
 * whole block in one call. Asynchronous mode parses at most 60 records per call and returns true
 * only after a call finds the block used up.
 */
using System.Collections.Generic;
using DataMaker;
public abstract class LocalDataBase<T>:iLocalDataBase where T:struct
{
	private Dictionary<int,T> m_data = new Dictionary<int, T>();
	protected abstract void ParseData(ByteArray baStream);
	private int state = (int)LocalDataState.eDSTATE_BEGIN;
	private bool mAsyn = false;

	private static readonly object synObj = new object();

	public Dictionary<int,T> Table
	{
		get
		{
			lock (synObj)
			{
				return m_data;
			}
		}
		set
		{
			m_data = value;
		}
	}

	public T Find(int id)
	{
		lock (synObj)
		{
			T tmp;
			if(Table.TryGetValue(id,out tmp))
			{
				return tmp;
			}
			return new T();
		}
	}

	private void LoadBegin(ByteArray Stream)
	{
		if(state == (int)LocalDataState.eDSTATE_BEGIN)
		{
			// Only the first LoadData call on an instance clears the table; later calls add to it.
			Table.Clear();
			state = (int)LocalDataState.eDSTATE_MIDDLE;
		}
	}

	private bool LoadEnd()
	{
		if(mAsyn)
		{
			if(state == (int)LocalDataState.eDSTATE_END)
			{
				return true;
			}
			else{
				return false;
			}
		}
		return true;
	}

	public bool LoadData(ByteArray Stream,int readSize,bool bAsyn = false)
	{
		lock (synObj)
		{
			mAsyn = bAsyn;
			LoadBegin(Stream);

			if(!bAsyn)
			{
				int cpOffset = (int)Stream.Position;
				while(((int)Stream.Position - cpOffset) < readSize)
				{
					int before = (int)Stream.Position;
					ParseData(Stream);
					if((int)Stream.Position == before)
					{
						// ParseData consumed nothing, e.g. its first read threw and was logged, so
						// skip to the end of the block rather than loop forever.
						Stream.Position = cpOffset + readSize;
						break;
					}
				}
			}else{
				int cpOffset = (int)Stream.Position;
				for(int i=0;i<60;i++)
				{
					if(((int)Stream.Position - cpOffset) < readSize)
					{
						ParseData(Stream);
					}
					else{
						state = (int)LocalDataState.eDSTATE_END;
						break;
					}
				}
			}
			return LoadEnd();
		}
	}
}
