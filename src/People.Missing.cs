using System;

/// <summary>
/// The members of the people search that its handlers call and that are not in these sources.
/// </summary>
public partial class People
{
    internal void StopContinue()
    {
        throw new NotSupportedException("The people search's StopContinue is not in these sources.");
    }

    internal void ExtractBing(string url, string raw)
    {
        throw new NotSupportedException("The people search's ExtractBing is not in these sources.");
    }
}
