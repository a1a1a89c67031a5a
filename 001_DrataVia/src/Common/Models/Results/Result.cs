using System.Collections.Generic;

namespace Common.Models.Results
{
    /// <summary>
    /// A string-keyed dictionary of objects that also implements IResult.
    /// </summary>
    public class Result: Dictionary<string, object>, IResult { }
}
