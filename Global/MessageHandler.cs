/// <summary>
/// A listener of a message without arguments (MessageHelper).
/// </summary>
public delegate void MessageHandler();

/// <summary>
/// A listener of a message with two arguments (MessageHelper).
/// </summary>
public delegate void MessageHandler<T1, T2>(T1 arg1, T2 arg2);
