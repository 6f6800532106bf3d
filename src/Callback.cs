/// <summary>
/// A call with no arguments, run when something finishes (a fade, a tween, a frame).
/// </summary>
public delegate void Callback();
