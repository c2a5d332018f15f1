/*
 * Parses one AnimationResTemplate record: an int ID, two length-prefixed strings and two ints, in
 * that order, then adds it to Table by ID; errors are logged.
 */
using System;
using DataMaker;
using UnityEngine;

public sealed class LocalAnimationResTemplate:LocalDataBase<AnimationResTemplate>
{
	public static string NAME = "AnimationResTemplate";
	public LocalAnimationResTemplate(){}

	protected override void ParseData(ByteArray stream)
	{
		try{
			AnimationResTemplate st = new AnimationResTemplate();
			st.ID = stream.readInt();
			st.Name = stream.readString();
			st.Intro = stream.readString();
			st.AnimIndex = stream.readInt();
			st.Transition = stream.readInt();
			Table.Add(st.ID,st);
		}
		catch(System.Exception exp)
		{
			Debug.LogError(exp.ToString());
		}
	}
}
