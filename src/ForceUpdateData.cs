/*
 * Value record holding a version, a flag, a message and an untyped reward dictionary.
 */
using System.Collections;

public struct ForceUpdateData
{
    public string Version;

    public bool Value;
    public string Message;
    public IDictionary Reward;
}
