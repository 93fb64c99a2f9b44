/*
 * Delegate types the game passes around for notifications and filters: void callbacks with
 * none, one or two arguments, and a predicate that answers true or false for one argument.
 */
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate bool BooleanCallback<T>(T arg1);
