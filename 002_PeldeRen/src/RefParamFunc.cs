/// <summary>
/// Delegate like Func with four arguments, the last passed by ref.
/// </summary>
internal delegate TResult RefParamFunc<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, ref T4 arg4);
