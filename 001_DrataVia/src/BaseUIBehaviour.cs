/// <summary>
/// Base of the UI parts that stay in their screen (not pooled).
/// </summary>
public class BaseUIBehaviour : BaseBehaviour
{
}
