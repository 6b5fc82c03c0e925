/*
 * Treats a list of startables as one, calling Start or Stop on each element in list order.
 */
using System.Collections.Generic;
using Alrora.Core;

internal sealed class StartableList : List<IStartable>, IStartable
{
    public void Start()
    {
        foreach (IStartable t in this)
        {
            t.Start();
        }
    }

    public void Stop()
    {
        foreach (IStartable t in this)
        {
            t.Stop();
        }
    }
}
