namespace Sage.Environment.Verification
{
    /// <summary>
    /// Execution tier of the checks of one assembly: lower tiers run first.
    /// </summary>
    public enum ExecutionTier
    {
        Tier1 = 1,
        Tier2 = 2
    }
}
