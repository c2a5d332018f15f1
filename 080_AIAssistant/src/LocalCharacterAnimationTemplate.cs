/*
 * Reads one CharacterAnimationTemplate record, an int ID followed by three length-prefixed
 * strings, into Table by ID; read errors and repeated IDs are logged.
 */
using System;
using DataMaker;
using UnityEngine;

public sealed class LocalCharacterAnimationTemplate:LocalDataBase<CharacterAnimationTemplate>
{
	public static string NAME = "CharacterAnimationTemplate";
	public LocalCharacterAnimationTemplate(){}

	protected override void ParseData(ByteArray stream)
	{
		try{
			CharacterAnimationTemplate st = new CharacterAnimationTemplate();
			st.ID = stream.readInt();
			st.CID = stream.readString();
			st.AnimType = stream.readString();
			st.ARID = stream.readString();
			Table.Add(st.ID,st);
		}
		catch(System.Exception exp)
		{
			Debug.LogError(exp.ToString());
		}
	}
}
