// Stand-in for the obfuscator's runtime: its string table (StringTable) and its virtualized code
// (DynamicInvoker). Neither their data nor their program is in these sources, and they are not rebuilt:
// these stand-ins hold nothing, and every call that would read a hidden string or run hidden code
// throws a NotSupportedException naming the id or the token.
using System;

public static class StringTable
{
    public static string Get(int id)
    {
        throw new NotSupportedException("Hidden string " + id + " is not in these sources.");
    }
}

public sealed class DynamicInvoker
{
    static readonly DynamicInvoker machine = new DynamicInvoker();

    DynamicInvoker()
    {
    }

    /// <summary>
    /// A handle on the virtual machine, which holds nothing.
    /// </summary>
    public static DynamicInvoker GetMachine()
    {
        return machine;
    }

    /// <summary>
    /// A handle on the hidden program, which holds nothing.
    /// </summary>
    public static object GetProgram()
    {
        return null;
    }

    public void Run(object program, string token, object[] args)
    {
        Evaluate(program, token, args);
    }

    public object Evaluate(object program, string token, object[] args)
    {
        throw new NotSupportedException("Hidden code \"" + token + "\" is not in these sources.");
    }
}
