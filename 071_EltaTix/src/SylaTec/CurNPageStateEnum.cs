namespace SylaTec{
  public enum CurNPageStateEnum{
	/// <summary>
	/// None is zero, so a fresh state means no action has been taken yet.
	/// </summary>
	None, //默认什么都没有做
	PreRevertAction, //前置回退命令状态
	NextPlayAction, //后置播放动作状态
	EnterPage, //进入某一页的执行动作
  }
}
