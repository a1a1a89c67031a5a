/*
 * Abstract base for saved data; the callback is marked non-serialized, so it is never written into
 * a save file.
 */
using System;

[Serializable]
public abstract class SaveData
{
    [NonSerialized] Action OnSaveRequested;

    public void SetSaveRequestedListener(Action listener)
    {
        OnSaveRequested = listener;
    }

    public void SaveRequest()
    {
        OnSaveRequested();
    }
}
