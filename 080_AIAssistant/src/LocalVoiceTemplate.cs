/*
 * Reads one VoiceTemplate record, two ints and then a length-prefixed string, into Table by ID;
 * read errors and repeated IDs are logged.
 */
using System;
using DataMaker;
using UnityEngine;

public sealed class LocalVoiceTemplate:LocalDataBase<VoiceTemplate>
{
	public static string NAME = "VoiceTemplate";
	public LocalVoiceTemplate(){}

	protected override void ParseData(ByteArray stream)
	{
		try{
			VoiceTemplate st = new VoiceTemplate();
			st.ID = stream.readInt();
			st.VoiceType = stream.readInt();
			st.Describe = stream.readString();
			Table.Add(st.ID,st);
		}
		catch(System.Exception exp)
		{
			Debug.LogError(exp.ToString());
		}
	}
}
