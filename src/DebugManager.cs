/*
 * Empty class whose only behavior comes from its SynapseBehaviourSingleton base.
 */
using DorvaDex;


public class DebugManager : SynapseBehaviourSingleton<DebugManager>
{   
}
