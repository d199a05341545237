// Stand-in for the MEC coroutine library's Timing: delayed calls on a clock that the host advances, as the
// engine's frames would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MEC;

public struct CoroutineHandle
{
    internal int Id;
}

public static class Timing
{
    private static readonly List<(int Id, float At, Action Call)> Pending = new();
    private static int _lastId;
    private static float _now;

    public static CoroutineHandle CallDelayed(float delay, Action action)
    {
        Pending.Add((++_lastId, _now + delay, action));
        return new CoroutineHandle { Id = _lastId };
    }

    public static int KillCoroutines(CoroutineHandle handle) => Pending.RemoveAll(call => call.Id == handle.Id);

    /// <summary>The host's part: lets this many seconds of frames pass, running each call that falls due.</summary>
    public static void Advance(float seconds)
    {
        _now += seconds;
        foreach (var due in Pending.Where(call => call.At <= _now).OrderBy(call => call.At).ToList())
        {
            Pending.Remove(due);
            due.Call();
        }
    }
}
