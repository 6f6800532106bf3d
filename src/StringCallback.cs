/// <summary>
/// A call that receives the text the player entered.
/// </summary>
public delegate void StringCallback(string s);
