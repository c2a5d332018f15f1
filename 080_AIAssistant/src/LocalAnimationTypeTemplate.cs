/*
 * Reads one AnimationTypeTemplate record, an int ID and then a length-prefixed name, into Table by
 * ID; read errors and repeated IDs are logged.
 */
using System;
using DataMaker;
using UnityEngine;

public sealed class LocalAnimationTypeTemplate:LocalDataBase<AnimationTypeTemplate>
{
	public static string NAME = "AnimationTypeTemplate";
	public LocalAnimationTypeTemplate(){}

	protected override void ParseData(ByteArray stream)
	{
		try{
			AnimationTypeTemplate st = new AnimationTypeTemplate();
			st.ID = stream.readInt();
			st.Name = stream.readString();
			Table.Add(st.ID,st);
		}
		catch(System.Exception exp)
		{
			Debug.LogError(exp.ToString());
		}
	}
}
