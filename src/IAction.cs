/// <summary>
/// Command contract with a single parameterless Execute method.
/// </summary>
public interface IAction
{
    void Execute();
}
