/*
 * Converts an integer to a Roman numeral by greedy subtraction over a fixed table of values and
 * symbols, including the subtractive pairs such as CM and IV.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class ArabicToRomanConverter
{
    private static readonly Dictionary<int, string> _romanDictionary = new Dictionary<int, string>
    {
        { 1000, "M" },
        { 900, "CM" },
        { 500, "D" },
        { 400, "CD" },
        { 100, "C" },
        { 90, "XC" },
        { 50, "L" },
        { 40, "XL" },
        { 10, "X" },
        { 9, "IX" },
        { 5, "V" },
        { 4, "IV" },
        { 1, "I" }
    };

    public ArabicToRomanConverter()
    {
    }

    public string Convert(int arabicNumber)
    {
        var romanBuilder = new StringBuilder();

        // Keeps only keys not larger than the input, so zero or negative input returns an empty
        // string; the loop relies on these keys coming out largest first.
        var romanNumbers = _romanDictionary.Keys.Where(k => arabicNumber >= k).ToList();
        for (var i = 0; i < romanNumbers.Count && arabicNumber > 0; i++)
        {
            var keyAsInteger = romanNumbers[i];
            // For example, 1994 takes 1000 once, 900 once, 90 once and 4 once, giving MCMXCIV.
            var times = (int)(arabicNumber / keyAsInteger);
            if (times == 0) continue;
            for (var j = 0; j < times; j++)
            {
                romanBuilder.Append(_romanDictionary[keyAsInteger]);
                arabicNumber -= keyAsInteger;
            }
        }

        return romanBuilder.ToString();
    }
}
