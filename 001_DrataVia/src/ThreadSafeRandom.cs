/*
 * Gives each thread its own lazily created System.Random, seeded from the tick count and the
 * thread id so that threads starting together get different seeds.
 */
using System;
using System.Threading;

public static class ThreadSafeRandom
{
    [ThreadStatic]
    private static System.Random Local;

    public static System.Random ThisThreadsRandom
    {
        get { return Local ?? (Local = new System.Random(Environment.TickCount * 31 + Thread.CurrentThread.ManagedThreadId)); }
    }
}
