/*
 * Reads one CharacterTemplate record in a fixed field order and adds it to Table by ID. The order
 * and types must match the writer, since fields carry no tags; errors are logged.
 */
using System;
using DataMaker;
using UnityEngine;

public sealed class LocalCharacterTemplate:LocalDataBase<CharacterTemplate>
{
	public static string NAME = "CharacterTemplate";
	public LocalCharacterTemplate(){}

	protected override void ParseData(ByteArray stream)
	{
		try{
			CharacterTemplate st = new CharacterTemplate();
			st.ID = stream.readInt();
			st.Name = stream.readString();
			st.MultiLan = stream.readString();
			st.Url = stream.readString();
			st.Sex = stream.readInt();
			// readBoolean takes one byte here, unlike the four-byte int fields around it.
			st.LoadFromAB = stream.readBoolean();
			st.VoiceID = stream.readInt();
			st.characterPluginType = stream.readInt();
			st.AnimatorName = stream.readString();
			st.ColiderCenter = stream.readString();
			st.ColiderSize = stream.readString();
			st.InitialTransform = stream.readString();
			Table.Add(st.ID,st);
		}
		catch(System.Exception exp)
		{
			Debug.LogError(exp.ToString());
		}
	}
}
