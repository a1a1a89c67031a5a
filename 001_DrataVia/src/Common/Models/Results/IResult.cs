/*
 * A result held as a dictionary from string keys to values.
 */
using System.Collections.Generic;

namespace Common.Models.Results
{
    public interface IResult: IDictionary<string, object> { }
}
