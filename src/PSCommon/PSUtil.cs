namespace PSCommon
{
    /// <summary>
    /// The common helpers under their PSCommon name; everything is the global PSUtil's.
    /// </summary>
    public class PSUtil : global::PSUtil
    {
    }
}
