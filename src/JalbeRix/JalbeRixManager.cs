namespace JalbeRix
{
    /// <summary>
    /// Base of the framework's managers, which JalbeRixEntry makes and ticks.
    /// </summary>
    public abstract class JalbeRixManager
    {
        internal abstract void Update(float elapseSeconds, float realElapseSeconds);

        internal abstract void Shutdown();
    }
}
