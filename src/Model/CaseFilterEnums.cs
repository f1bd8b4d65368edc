using System;

namespace SharpF2.Model
{
    /// <summary>
    /// Flags that indicate the type of case filter to apply to a name.
    /// </summary>
    [Flags]
    public enum CaseFilterEnums
    {
        NoChange = 0,
        LowerCase = 1,
        UpperCase = 2,
        FirstLetterUpperCase = 3,
        CapitalizeWords = 4
    }
}
