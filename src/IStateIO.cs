/// <summary>
/// Equipment whose IO tiles depend on a state. GetState gives the state index.
/// </summary>
public interface IStateIO {
	int GetState();
}
