namespace JalbeRix
{
    /// <summary>
    /// The result that goes with a response's text.
    /// </summary>
    public enum HTTP_RES
    {
        OK,
        ERROR,
        TIMEOUT,
    }
}
