namespace Obrotro.Settings.Library
{
    /// <summary>
    /// Result codes of the CCMSDK calls; any value other than CCM_OK is a failure.
    /// </summary>
    internal enum CCMResult
    {
        CCM_OK = 0,
    }
}
