namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
  public class CommsParams
  {
    #region "Members"
    public int Timeout;
    public int Attempts;
    #endregion

    #region "Constructors"
    /// <summary>
    /// Established new comms parameters for this request
    /// </summary>
    /// <param name="timeout">Number of milliseconds to wait before we consider a response resend required</param>
    /// <param name="attempts">Total number of attempts (i.e. 1 = original request only, 2 = original request plus one resend, etc.)</param>
    public CommsParams(int timeout, int attempts)
    {
      Timeout = timeout;
      Attempts = attempts;
    }
    #endregion

    #region "Related Queries"
    #endregion
  }

}
