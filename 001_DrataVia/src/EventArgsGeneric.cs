using System;

/// <summary>
/// It's a generic event args class.
/// </summary>
/// <typeparam name="T1">The user defined event args type.</typeparam>
/// <remarks>This class help user to create the event args for different scenarios.</remarks>
public class EventArgsGeneric<T1> : EventArgs
{
    /// <summary>
    /// Returns the actual object of T1 and could be null.
    /// </summary>
    public T1 Object1
    {
        // Set only through Initialize, so one instance can be refilled and reused.
        get;
        private set;
    }

    /// <summary>
    /// Constructor for EventArgsGeneric object initialization.
    /// </summary>
    /// <param name="obj1">The object of T1.</param>
    public EventArgsGeneric(T1 obj1)
    {
        Initialize(obj1);
    }

    /// <summary>
    /// This method initializes a new object.
    /// </summary>
    /// <param name="obj1">The initialized object.</param>
    public void Initialize(T1 obj1)
    {
        this.Object1 = obj1;
    }
}

/// <summary>
/// It's a generic event args class.
/// </summary>
/// <typeparam name="T1">The user defined event args type 1.</typeparam>
/// <typeparam name="T2">The user defined event args type 2.</typeparam>
/// <remarks>This class help user to create the event args for different scenarios.</remarks>
public class EventArgsGeneric<T1, T2> : EventArgs
{
    /// <summary>
    /// Returns the first object of T1 and could be null.
    /// </summary>
    public T1 Object1
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns the second object of T2 and could be null.
    /// </summary>
    public T2 Object2
    {
        get;
        private set;
    }

    /// <summary>
    /// Constructor for EventArgsGeneric object initialization.
    /// </summary>
    /// <param name="obj1">The object of T1.</param>
    /// <param name="obj2">The object of T2.</param>
    public EventArgsGeneric(T1 obj1, T2 obj2)
    {
        Initialize(obj1, obj2);
    }

    /// <summary>
    /// This method initializes a new object.
    /// </summary>
    /// <param name="obj1">The object of T1.</param>
    /// <param name="obj2">The object of T2.</param>
    public void Initialize(T1 obj1, T2 obj2)
    {
        this.Object1 = obj1;
        this.Object2 = obj2;
    }
}

/// <summary>
/// It's a generic event args class.
/// </summary>
/// <typeparam name="T1">The user defined event args type 1.</typeparam>
/// <typeparam name="T2">The user defined event args type 2.</typeparam>
/// <typeparam name="T3">The user defined event args type 3.</typeparam>
/// <remarks>This class help user to create the event args for different scenarios.</remarks>
public class EventArgsGeneric<T1, T2, T3> : EventArgs
{
    /// <summary>
    /// Returns the first object of T1 and could be null.
    /// </summary>
    public T1 Object1
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns the second object of T2 and could be null.
    /// </summary>
    public T2 Object2
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns the third object of T3 and could be null.
    /// </summary>
    public T3 Object3
    {
        get;
        private set;
    }

    /// <summary>
    /// Constructor for EventArgsGeneric object initialization.
    /// </summary>
    /// <param name="obj1">The object of T1.</param>
    /// <param name="obj2">The object of T2.</param>
    /// <param name="obj3">The object of T3.</param>
    public EventArgsGeneric(T1 obj1, T2 obj2, T3 obj3)
    {
        Initialize(obj1, obj2, obj3);
    }

    /// <summary>
    /// This method initializes a new object.
    /// </summary>
    /// <param name="obj1">The object of T1.</param>
    /// <param name="obj2">The object of T2.</param>
    /// <param name="obj3">The object of T3.</param>
    public void Initialize(T1 obj1, T2 obj2, T3 obj3)
    {
        this.Object1 = obj1;
        this.Object2 = obj2;
        this.Object3 = obj3;
    }
}
