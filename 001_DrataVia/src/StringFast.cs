using System.Text;

/// <summary>
/// A reusable text builder for texts that change every frame: S starts the text anew, A appends.
/// </summary>
public class StringFast
{
    private readonly StringBuilder builder;

    public StringFast(int capacity)
    {
        builder = new StringBuilder(capacity);
    }

    public StringFast S(string value)
    {
        builder.Clear();
        return A(value);
    }

    public StringFast S(int value)
    {
        builder.Clear();
        return A(value);
    }

    public StringFast A(string value)
    {
        builder.Append(value);
        return this;
    }

    public StringFast A(int value)
    {
        builder.Append(value);
        return this;
    }

    public override string ToString()
    {
        return builder.ToString();
    }
}
